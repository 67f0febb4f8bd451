/*
 * Drives one NPC as a state machine that Update dispatches each frame. Walking follows a chain of
 * waypoints through a NavMeshAgent. Police switch to Chasing when warned, stop to fire while the
 * player is in sight and in range, and go back to walking after losing sight of the player for
 * chaseTime seconds. The player drains blood through HarvestBlood and StopHarvesting, and bullets
 * call Hit. Blood below 0.01 routes through ChangeState into Die, and Dead is terminal. Initialise
 * must run before the first Update, because it is the only place the cached components are filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class NPCScript : MonoBehaviour
{
    public bool isPolice;
    public float walkSpeed = 1f;
    public float chaseSpeed = 1.5f;
    public float newWaypointDistance = 0.25f;

    public float blood = 100f;
    public float maxBlood = 100f;
    public float chasingDistance = 10f;
    public float shootingDistance = 5f;
    public float shootingCooldown = 1f;
    private float shootingCounter = 0f;
    public float shootingDamage = 10f;
    public float bulletSpeed = 5f;

    public float chaseTime = 10f;
    private float chaseTimeCounter = 0f;

    public LayerMask shootingMask;

    public GameObject projectile;

    public GameObject currentWaypoint;
    public GameObject lastWaypoint;

    private Rigidbody body;
    private NavMeshAgent navAgent;
    private PlayerScript ps;
    private SpriteManager spriteManager;

    private SoundManager soundMgr;

    public Image healthBar;
    public Image healthBarForeground;
    public Image healthBarBackground;

    public enum NPCState
    {
        Walking,
        Dead,
        Harvested,
        Chasing,
        Shooting
    }

    /// <summary>
    /// Defaults to Walking, the first enum value, so a freshly spawned NPC patrols as soon as
    /// Initialise has set its first destination.
    /// </summary>
    [SerializeField]
    private NPCState currentState;

    /// <summary>
    /// Position seen by the previous UpdateSprite call; the facing direction is derived from it.
    /// </summary>
    Vector3 lastPos = Vector3.zero;

    public void Initialise(bool isNewPolice, GameObject firstWaypoint)
    {
        isPolice = isNewPolice;
        currentWaypoint = firstWaypoint;

        ps = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerScript>();

        soundMgr = GameControllerScript.Get().GetComponent<SoundManager>();

        body = GetComponent<Rigidbody>();
        navAgent = GetComponent<NavMeshAgent>();
        navAgent.destination = currentWaypoint.transform.position;
        navAgent.updateRotation = false;
        spriteManager = GetComponentInChildren<SpriteManager>();
        // Police always use sprite set 0. Civilians pick from 1 up to up.Length minus one, since
        // the integer Random.Range excludes its upper bound; with five sets the index is 1 to 4.
        if(isPolice)
        {
            spriteManager.spriteIndex = 0;
        }
        else
        {
            spriteManager.spriteIndex = UnityEngine.Random.Range(1, spriteManager.up.Length);
        }
    }

    void Update()
    {
        switch (currentState)
        {
            case NPCState.Walking:
                Walk();
                UpdateSprite();
                break;
            case NPCState.Chasing:
                Chase();
                UpdateSprite();
                break;
            // Shooting skips UpdateSprite, so facing and the health bar keep their last values
            // while the NPC stands and fires.
            case NPCState.Shooting:
                Shoot();
                break;
            case NPCState.Dead:
                break;
            case NPCState.Harvested:
                UpdateSprite();
                break;
        }
    }

    /// <summary>
    /// Facing comes from the displacement since the last call. The health bar shows only while the
    /// NPC has lost some blood and is not dead; with blood 40 of 100 it fills to 0.4.
    /// </summary>
    private void UpdateSprite()
    {
        Vector3 previousPos = lastPos;
        lastPos = transform.position;
        spriteManager.UpdateSpriteOrientation(lastPos - previousPos);

        if (blood < maxBlood && currentState!=NPCState.Dead)
        {
            healthBar.fillAmount = blood / maxBlood;
            healthBarForeground.fillAmount = 1f;
            healthBarBackground.fillAmount = 1f;
        }
        else
        {
            healthBar.fillAmount = 0f;
            healthBarForeground.fillAmount = 0f;
            healthBarBackground.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Only ChangeState calls this, and its guard on Dead means it runs at most once per NPC.
    /// </summary>
    private void Die()
    {
        healthBar.fillAmount = 0f;
        healthBarForeground.fillAmount = 0f;
        healthBarBackground.fillAmount = 0f;

        // The dead sprite appears one second later through DelayDie, while the other effects start
        // at once.
        StartCoroutine(DelayDie());

        GameControllerScript.Get().NPCDied(isPolice, transform.position);

        soundMgr.Die();

        GetComponentInChildren<SpriteRenderer>().sortingLayerName = "DeadNPC";

        // The NPC drops itself from the player's target list explicitly so the corpse cannot be
        // selected, rather than relying on a trigger exit after the collider is destroyed below.
        ps.RemoveTarget(gameObject);

        // With the agent, rigidbody and capsule collider gone, the corpse no longer moves,
        // collides or shows up in physics queries such as the player's OverlapSphere.
        Destroy(navAgent);
        Destroy(body);

        Destroy(gameObject.GetComponent<CapsuleCollider>());
    }

    IEnumerator DelayDie()
    {
        yield return new WaitForSeconds(1f);
        spriteManager.Die();
    }

    private void Shoot()
    {
        // The agent halts while aiming; Chase un-stops it when the player is out of range or out
        // of sight.
        navAgent.isStopped = true;

        // shootingCounter is reset only after a shot, so time spent in earlier Shooting phases
        // counts toward the next one. With a cooldown of 1 at 60 frames per second, a fresh
        // counter fires on about the 61st frame.
        shootingCounter += Time.deltaTime;
        if(shootingCounter> shootingCooldown)
        {
            shootingCounter = 0f;

            GameObject bullet = Instantiate(projectile, transform.position, Quaternion.identity);
            // The bullet is aimed at the player's current position and given this NPC as its
            // owner, so it cannot hit its shooter.
            bullet.GetComponent<ProjectileScript>().Initialise(ps.transform.position - transform.position, shootingDamage, bulletSpeed, 100f, gameObject);

            soundMgr.FireGun();

            // Returning to Chasing after each shot resets the chase timer and lets the next Chase
            // call recheck sight and range.
            ChangeState(NPCState.Chasing);
        }
    }

    /// <summary>
    /// Dead is terminal. Once it is set, every later request is ignored, so repeated Hit or
    /// StopHarvesting calls cannot run Die again.
    /// </summary>
    private void ChangeState(NPCState newState)
    {
        if (currentState == NPCState.Dead)
            return;

        switch (newState)
        {
            case NPCState.Walking:
                break;
            case NPCState.Chasing:
                chaseTimeCounter = 0f;
                break;
            case NPCState.Shooting:
                break;
            case NPCState.Dead:
                Die();
                break;
        }

        currentState = newState;
    }

    private void Chase()
    {
        // The timer grows every frame and is cleared only while the player is seen, so it counts
        // the seconds since the player was last in sight.
        chaseTimeCounter += Time.deltaTime;

        if (currentState == NPCState.Chasing)
        {
            RaycastHit hit;
            // The ray runs toward the player, up to chasingDistance, against shootingMask. It
            // counts as sight only if the first thing hit is tagged Player. A wall in between, or
            // a player farther away than chasingDistance, keeps the agent heading to its last
            // destination.
            if (Physics.Raycast(transform.position, ps.transform.position - transform.position, out hit, chasingDistance, shootingMask))
            {
                if (hit.transform.tag.Equals("Player"))
                {
                    chaseTimeCounter = 0f;

                    navAgent.destination = ps.transform.position;

                    // With shootingDistance 5, a player seen 4 units away switches the NPC to
                    // Shooting, while one seen 7 units away keeps the agent moving toward him.
                    if (Vector3.Distance(ps.transform.position, transform.position) <= shootingDistance)
                    {
                        ChangeState(NPCState.Shooting);
                    }
                    else
                    {
                        navAgent.isStopped = false;
                    }
                }
                else
                {
                    navAgent.isStopped = false;
                }
            }
            else
            {
                navAgent.isStopped = false;
            }
        }

        // Giving up restores the walking speed, which WarnPoliceInSight raised to 2, and resumes
        // the waypoint that was current before the chase.
        if(chaseTimeCounter > chaseTime)
        {
            navAgent.speed = walkSpeed;
            navAgent.destination = currentWaypoint.transform.position;
            ChangeState(NPCState.Walking);
        }
    }

    private void Walk()
    {
        // Once within newWaypointDistance of its target, the NPC advances to the waypoint that
        // WaypointScript returns, passing it the previous waypoint for its choice.
        if (navAgent.remainingDistance < newWaypointDistance)
        {
            GameObject tempWaypoint = currentWaypoint.GetComponent<WaypointScript>().GetNextWaypoint(lastWaypoint);
            lastWaypoint = currentWaypoint;
            currentWaypoint = tempWaypoint;
            navAgent.destination = currentWaypoint.transform.position;
        }
    }

    /// <summary>
    /// Called by the player when harvesting ends. A drained NPC dies now; otherwise it resumes
    /// walking and, if it is police, starts chasing toward the given player position.
    /// </summary>
    public void StopHarvesting(Vector3 position)
    {
        if (blood < 0.01f)
            ChangeState(NPCState.Dead);
        else
        {
            // HarvestBlood set the destination to the NPC's own position, so the next Walk call
            // finds remainingDistance under the threshold and moves on to the following waypoint.
            ChangeState(NPCState.Walking);
            WarnPoliceInSight(position);
        }
    }

    /// <summary>
    /// Returns true only when the NPC was already drained before this call, and the player treats
    /// that as the kill. Example: with blood 0.3 and amount 0.5, Hit drops blood to -0.2 and Die
    /// runs, but this call returns false. The next frame's call returns true before touching the
    /// destroyed agent and rigidbody.
    /// </summary>
    public bool HarvestBlood(float amount)
    {
        if (blood < 0.01f)
            return true;

        // The NPC is held in place while harvested: its destination becomes its own position and
        // its velocity is zeroed.
        navAgent.destination = transform.position;
        body.velocity = Vector3.zero;
        ChangeState(NPCState.Harvested);
        Hit(amount);
        return false;
    }

    /// <summary>
    /// Only police react. They chase at a fixed speed of 2 toward the reported location, not toward
    /// the player, until Chase sees him.
    /// </summary>
    public void WarnPoliceInSight(Vector3 location)
    {
        if(isPolice)
        {
            ChangeState(NPCState.Chasing);
            navAgent.speed = 2f;
            navAgent.SetDestination(location);
        }
    }

    public void Hit(float damage)
    {
        // Blood can go negative; any value under 0.01 counts as drained.
        blood -= damage;
        if (blood < 0.01f)
        {
            ChangeState(NPCState.Dead);
            return;
        }
    }
}
