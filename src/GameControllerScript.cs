/*
 * Holds the scene's single controller, reached through Get. It spawns the starting civilians and
 * police at random waypoints, replaces NPCs reported dead through NPCDied, and counts police
 * deaths for the credits.
 */
using UnityEngine;

public class GameControllerScript : MonoBehaviour 
{
    public int npcSpawnCount = 40;
    public int policeSpawnCount = 10;
    public float spawnDistance = 20f;
    public bool showFPS;
    public int totalPoliceDeaths;

    public GameObject NPCPrefab;
    public GameObject player;

    private GameObject[] waypoints;

    private static GameControllerScript instance;
    /// <summary>
    /// instance is set in Awake, so Get returns null before that; with several controllers, it
    /// returns the last one to wake.
    /// </summary>
    public static GameControllerScript Get()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }
    void Start () 
    {
        // Spawning runs before player is looked up because only the far-from-player path reads
        // player, so NPCDied must not run before Start.
        StartSpawn();
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    void StartSpawn()
    {
        waypoints = GameObject.FindGameObjectsWithTag("Waypoint");

        for (int i = 0; i < npcSpawnCount; i++)
        {
            SpawnNPC(false, false, Vector3.zero);
        }

        for (int i = 0; i < policeSpawnCount; i++)
        {
            SpawnNPC(true, false, Vector3.zero);
        }
    }

    /// <summary>
    /// Every death spawns one police NPC away from the player, and a police death spawns a second
    /// one and adds to totalPoliceDeaths.
    /// </summary>
    public void NPCDied(bool wasPolice, Vector3 deathPos)
    {
        SpawnNPC(true, true, deathPos);
        if (wasPolice)
        {
            SpawnNPC(true, true, deathPos);
            totalPoliceDeaths++;
        }
    }

    void SpawnNPC(bool isPolice, bool farFromPlayer, Vector3 deathPos)
    {
        GameObject newWaypoint = null;
        GameObject initialWaypoint = null;
        if (farFromPlayer)
        {
            // Tries up to 1000 random waypoints for one farther than spawnDistance from the
            // player; if none qualifies, the last one drawn is used anyway.
            for (int i = 0; i < 1000; i++)
            {
                newWaypoint = waypoints[Random.Range(0, waypoints.Length)];
                if (Vector3.Distance(newWaypoint.transform.position, player.transform.position) > spawnDistance)
                {
                    break;
                }
            }

            float distance = float.MaxValue;
            initialWaypoint = null;
            // Finds the waypoint nearest deathPos and hands it to the new NPC as its starting
            // waypoint; squared distance ranks the waypoints the same as true distance without a
            // square root.
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (distance > (deathPos - waypoints[i].transform.position).sqrMagnitude)
                {
                    distance = (deathPos - waypoints[i].transform.position).sqrMagnitude;
                    initialWaypoint = waypoints[i];
                }
            }

            Debug.Log(initialWaypoint);
        }
        else
        {
            newWaypoint = waypoints[Random.Range(0, waypoints.Length)];
            initialWaypoint = newWaypoint;
        }

        GameObject newNPC = Instantiate(NPCPrefab, newWaypoint.transform.position, Quaternion.identity);
        newNPC.GetComponent<NPCScript>().Initialise(isPolice, initialWaypoint);
    }

    void OnGUI()
    {
        if(showFPS)
        {
            // Shows the instantaneous frame rate from the last frame's duration: a 0.02 s frame
            // shows 50.
            GUI.Label(new Rect(10,10,150,100), (1f/Time.deltaTime).ToString());
        }
    }
}
