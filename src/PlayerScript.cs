/*
 * Controls the player character: physics-driven movement from the input axes, a blood meter that
 * drains every second, and harvesting blood from the nearest NPC inside a trigger range. Update
 * checks for death first and then runs the work for the current state; FixedUpdate applies
 * movement only while Walking. Space toggles harvesting, which works through
 * NPCScript.HarvestBlood and StopHarvesting. NPCs, projectiles and the shop call RemoveTarget and
 * Hit from outside. Dead is terminal and starts the fade-out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour
{
    public float walkForce = 150f;

    public float blood = 100f;
    public float bloodLossSpeed = 1f;
    public float harvestDistance = 1f;
    public float harvestSpeed = 25f;
    public float harvestKillBonus = 15f;

    /// <summary>
    /// Counts whole bullets it can absorb, not damage points.
    /// </summary>
    public float shield = 0f;
    public float maxShield;

    public GameObject currentTarget;
    private NPCScript currentTargetScript;

    /// <summary>
    /// Running total of harvested blood; the UI shows it halved.
    /// </summary>
    public float totalBloodHarvested = 0f;

    public Text totalBlood;

    public enum PlayerState
    {
        Walking,
        Harvesting,
        Dead
    }

    public PlayerState currentState;

    private Rigidbody body;
    private SpriteManager spriteManager;

    /// <summary>
    /// Slot of lastPos that is written next; it wraps around the ten-entry ring.
    /// </summary>
    private int lastPosIndex;

    [SerializeField]
    private Vector3[] lastPos = new Vector3[10];

    public List<GameObject> targetsInRange = new List<GameObject>();

    private SoundManager soundMgr;
    

    void Start()
    {
        body = GetComponent<Rigidbody>();
        spriteManager = GetComponentInChildren<SpriteManager>();
        soundMgr = GameControllerScript.Get().GetComponent<SoundManager>();
        
        for (int i=0;i<lastPos.Length;i++) {
            lastPos[i] = Vector3.zero;
        }
    }
    
    void Update()
    {
        // Blood at or below 0.01 kills the player; ChangeState ignores this once the state is
        // already Dead.
        if (blood <= 0.01f)
        {
            ChangeState(PlayerState.Dead);
        }

        switch (currentState)
        {
            case PlayerState.Walking:
                UpdateSounds();
                UpdateBlood();
                UpdateTarget();
                HarvestTarget();
                UpdateSprite();
                break;
            // While harvesting, target selection and sprite updates pause, so the selected NPC
            // cannot change mid-harvest.
            case PlayerState.Harvesting:
                UpdateSounds();
                UpdateBlood();
                HarvestTarget();
               
                break;
            case PlayerState.Dead:
                break;
        }
    }

    private void FixedUpdate()
    {
        switch (currentState)
        {
            case PlayerState.Walking:
                Walk();          
               
                break;
            case PlayerState.Harvesting:
                break;
            case PlayerState.Dead:
                break;
        }
    }



    /// <summary>
    /// Facing compares the current position with the one stored ten calls earlier, in the slot
    /// about to be overwritten, so brief jitter does not flip the sprite. During the first ten
    /// calls that slot still holds the zero vector.
    /// </summary>
    private void UpdateSprite()
    {
        Vector3 direction = transform.position - lastPos[lastPosIndex];
       
        lastPos[lastPosIndex] = transform.position;
        spriteManager.UpdateSpriteOrientation(direction);

        lastPosIndex = (lastPosIndex + 1) % lastPos.Length;
    }

    /// <summary>
    /// Leaving Harvesting always stops the harvest sound before the new state's sound starts. Dead
    /// is terminal.
    /// </summary>
    private void ChangeState(PlayerState newState)
    {
        if (currentState == PlayerState.Dead)
            return;

        if(currentState == PlayerState.Harvesting)
        {
            soundMgr.StopHarvesting();
        }

        switch (newState)
        {
            case PlayerState.Walking:
                break;
            case PlayerState.Harvesting:
                soundMgr.StartHarvesting();
                break;
            case PlayerState.Dead:
                Die();
                break;
        }

        currentState = newState;
    }

    private void Walk()
    {
        Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        // Normalising keeps diagonal input from pushing harder than straight input. With walkForce
        // 150 and a 0.02 fixed step, the force is 3 per physics step.
        body.AddForce(input.normalized * walkForce * Time.fixedDeltaTime);
    }

    private void UpdateBlood()
    {
        // The display halves and rounds the total, so 50 harvested shows as 25.
        totalBlood.text = Mathf.RoundToInt(totalBloodHarvested / 2f).ToString();

        blood -= bloodLossSpeed * Time.deltaTime;
    }

    private void UpdateSounds()
    {
        soundMgr.SetHeartbeatVolume((1f - (blood - 50f)) / 50f);

        // The footstep sound plays above a speed of the square root of 5, about 2.24 units per
        // second.
        if (body.velocity.sqrMagnitude > 5f)
        {
            soundMgr.Walk(true);
        }
        else
        {
            soundMgr.Walk(false);
        }
    }

    private void UpdateTarget()
    {
        // An empty list clears the target. Otherwise the nearest candidate by squared distance is
        // chosen, which avoids square roots.
        if (targetsInRange.Count == 0)
        {
            ChangeTarget(null);
            return;
        }
        else if (targetsInRange.Count == 1)
        {
            ChangeTarget(targetsInRange[0]);
        }
        else
        {
            float minSqrDistance = float.MaxValue;
            GameObject tempTarget = null;

            for(int i=0;i< targetsInRange.Count; i++)
            {
                float sqrDistance = Vector3.SqrMagnitude(targetsInRange[i].transform.position - transform.position);
                if (sqrDistance < minSqrDistance)
                {
                    minSqrDistance = sqrDistance;
                    tempTarget = targetsInRange[i];
                }
            }

            ChangeTarget(tempTarget);
        }
    }

    private void ChangeTarget(GameObject newTarget)
    {
        // The early return means tinting happens only when the target actually changes. The old
        // target is set back to white and the new one gets a reddish tint.
        if (currentTarget == newTarget)
            return;

        if (currentTarget!=null)
        {
            currentTarget.GetComponentInChildren<SpriteRenderer>().color = Color.white;
        }

        currentTarget = newTarget;  

        if(currentTarget != null)
        {
            currentTarget.GetComponentInChildren<SpriteRenderer>().color = new Color(1f,0.3921569f,0.3921569f);
        }
    }

    private void HarvestTarget()
    {
        if (currentState == PlayerState.Walking)
        {
            if(currentTarget!=null)
            {
                if(Input.GetKeyDown(KeyCode.Space))
                {
                    // NPCScript is cached so each harvesting frame avoids a component lookup.
                    currentTargetScript = currentTarget.GetComponent<NPCScript>();
                    ChangeState(PlayerState.Harvesting);

                    // Starting a harvest stops the player dead and alerts nearby police.
                    body.velocity = Vector3.zero;
                    WarnPoliceInSight();
                }
            }
        }
        else if(currentState == PlayerState.Harvesting)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Pressing Space again ends the harvest and returns at once, so no blood moves on
                // that frame.
                ChangeState(PlayerState.Walking);
                currentTargetScript.StopHarvesting(transform.position);
                return;
            }

            // With harvestSpeed 25 and a 0.02 second frame, 0.5 blood moves per frame. The
            // player's blood is capped at 100.
            float amount = Time.deltaTime * harvestSpeed;

            totalBloodHarvested += amount;
            
            blood = Mathf.Min(blood + amount, 100f);

            // HarvestBlood returns true once the NPC had already run dry, and that is taken as the
            // kill. The kill adds the bonus, clears the target and resumes walking.
            if (currentTargetScript.HarvestBlood(amount))
            {
                //killed
                blood = Mathf.Min(blood + harvestKillBonus, 100f);
                totalBloodHarvested += harvestKillBonus;
                ChangeTarget(null);
                ChangeState(PlayerState.Walking);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag=="NPC")
        {
            // Colliders tagged NPC that enter the trigger become harvest candidates.
            targetsInRange.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(targetsInRange.Contains(other.gameObject))
        {
            targetsInRange.Remove(other.gameObject);
        }
    }

    /// <summary>
    /// Called by a dying NPC to drop itself from the candidates.
    /// </summary>
    public void RemoveTarget(GameObject other)
    {
        targetsInRange.Remove(other);
    }
    
    private void WarnPoliceInSight()
    {
        // Every police NPC whose collider lies within 20 units is warned with the player's
        // position. This relies on each NPC-tagged collider carrying an NPCScript.
        Collider[] cols = Physics.OverlapSphere(transform.position, 20f);
        for(int i=0;i<cols.Length;i++)
        {
            if(cols[i].tag =="NPC")
            {
                NPCScript npc = cols[i].GetComponent<NPCScript>();
                if(npc.isPolice)
                {
                    npc.WarnPoliceInSight(transform.position);
                }
            }
        }
    }

    /// <summary>
    /// shieldDamage is true for bullets and false for shop costs. Bullets play an impact sound
    /// while the player is alive. If any shield remains, a bullet uses one shield point instead of
    /// blood, whatever its damage; shield 2 and three 10-damage bullets leave shield 0 and blood
    /// down 10.
    /// </summary>
    public void Hit(float damage, bool shieldDamage)
    {
        if (shieldDamage && currentState != PlayerState.Dead)
        {
            soundMgr.BulletImpactHuman();
        }

        if (shield > 0f && shieldDamage)
        {
            shield--;
        }
        else
            blood -= damage;
    }

    /// <summary>
    /// Plays the death sprite and sounds, silences the heartbeat and footsteps, and starts the
    /// GUIScript fade coroutine.
    /// </summary>
    private void Die()
    {
        spriteManager.Die();
        soundMgr.Die();

        soundMgr.StopHeartbeat();
        soundMgr.Walk(false);

        Debug.Log("DEAD!");
        GUIScript gui = GameControllerScript.Get().GetComponent<GUIScript>();
        StartCoroutine(gui.FadeTo(1f, gui.fadeOutSpeed, true));
    }

}
