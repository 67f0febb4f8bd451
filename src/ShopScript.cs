/*
 * Runs the shop. Each frame until it is stopped, it checks whether the player stands within
 * shopDistance of any shop location, and while in range it shows the buy panel and reads the
 * number keys. Purchases are paid in player blood through PlayerScript.Hit with shieldDamage
 * false. Upgrades come from parallel arrays of values and costs, both indexed by the current
 * level. Stopped is terminal: Update does nothing in it and ChangeState ignores every later
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopScript : MonoBehaviour
{
    public enum ShopState
    {
        Inactive,
        Active,
        Stopped
    }

    public ShopState currentState;

    private PlayerScript ps;

    public float shopDistance = 2f;

    public GameObject[] shopLocations;
    public GameObject buyPanel;
    public GameObject shieldReplenishPanel;

    /// <summary>
    /// Each value array is read at the same index as its cost array, so a cost array needs at least
    /// as many entries as its value array.
    /// </summary>
    public int[] runSpeed;
    public int[] runSpeedCost;
    public int runLevel;
    public Text runCostText;
    public Text runLevelText;

    public int[] harvestSpeed;
    public int[] harvestSpeedCost;
    public int harvestLevel;
    public Text harvestCostText;
    public Text harvestLevelText;

    public int[] maxShield;
    public int[] maxShieldCost;
    public int maxShieldLevel;
    public Text maxShieldText;

    private SoundManager soundMgr;

    void Start()
    {
        ps = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerScript>();
        soundMgr = GameControllerScript.Get().GetComponent<SoundManager>();
    }

    void Update()
    {
        switch (currentState)
        {
            case ShopState.Inactive:
                UpdateLocation();
                break;
            case ShopState.Active:
                UpdateLocation();
                break;
        }
    }

    public void ChangeState(ShopState newState)
    {
        if (currentState == ShopState.Stopped)
            return;

        switch (newState)
        {
            case ShopState.Inactive:
                buyPanel.SetActive(false);
                break;
            case ShopState.Active:
                UpdateTexts();
                // ChangeState(Active) runs every frame while the player is in range; the talk
                // sound plays only on the transition into Active.
                if(currentState != ShopState.Active)
                {
                   soundMgr.OpenShop();
                }

                buyPanel.SetActive(true);
                break;
            case ShopState.Stopped:
                buyPanel.SetActive(false);
                break;
        }

        currentState = newState;
    }

    private void UpdateLocation()
    {
        bool isInRange = false;
        // The search stops at the first location in range.
        for(int i=0;i<shopLocations.Length; i++)
        {
            if (Vector3.Distance(ps.transform.position, shopLocations[i].transform.position) <= shopDistance)
            {
                isInRange = true;
                break;
            }
        }

        if (isInRange)
        {
            ChangeState(ShopState.Active);
            buyItem();
        }
        else
        {
            ChangeState(ShopState.Inactive);
        }
    }


    private void buyItem()
    { 
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Blood must strictly exceed the cost, so a cost of 20 with blood 20 fails. The bought
            // value replaces walkForce rather than adding to it.
            if(runLevel< runSpeed.Length && ps.blood>runSpeedCost[runLevel])
            {
                // shieldDamage false keeps a shield from absorbing the payment and plays no impact
                // sound.
                ps.Hit(runSpeedCost[runLevel],false);
                ps.walkForce = runSpeed[runLevel];
                runLevel++;
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if (harvestLevel < harvestSpeed.Length && ps.blood > harvestSpeedCost[harvestLevel])
            {
                ps.Hit(harvestSpeedCost[harvestLevel], false);
                ps.harvestSpeed = harvestSpeed[harvestLevel];
                harvestLevel++;
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            //shield
            if (ps.blood > 7f && ps.shield < ps.maxShield - 0.5f)
            {
                // A shield point costs 4 blood and needs more than 7 blood on hand. The 0.5 margin
                // lets whole points reach maxShield: with maxShield 3, a purchase is allowed at
                // shield 2 but not at 3.
                ps.shield++;
                ps.Hit(4,false);
            }
        }
    }

    private void UpdateTexts()
    {
        if (runLevel < runSpeed.Length)
        {
            // Integer division halves the cost to match the halved blood total the player sees, so
            // a cost of 15 shows as x7.
            runCostText.text = "x" + runSpeedCost[runLevel] / 2;
            runLevelText.text = "Lvl " + runLevel;
        }
        else
        {
            // Past the last level the texts show "x?" and "Lvl max".
            runCostText.text = "x?";
            runLevelText.text = "Lvl max";
        }

        if (harvestLevel < harvestSpeed.Length)
        {
            harvestCostText.text = "x" + harvestSpeedCost[harvestLevel] / 2;
            harvestLevelText.text = "Lvl " + harvestLevel;
        }
        else
        {
            harvestCostText.text = "x?";
            harvestLevelText.text = "Lvl max";
        }

        if (maxShieldLevel < maxShield.Length)
        {
            maxShieldText.text = "x" + maxShieldCost[maxShieldLevel] / 2;
        }
        else
        {
            maxShieldText.text = "x?";
        }

        maxShieldText.text = "x2";
    }
}
