using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the start's scenes and steps frames with held keys, as the start does.
/// </summary>
internal static class Play
{
    public static void Load(string scene)
    {
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        Input.SetKeys(new KeyCode[0]);
        Engine.LoadScene(scene);
    }

    /// <summary>
    /// Holds the keys for count frames and returns what was written meanwhile.
    /// </summary>
    public static string Frames(int count, params KeyCode[] keys)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Input.SetKeys(keys);
            for (int i = 0; i < count; i++)
            {
                Engine.RunFrame();
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static PlayerScript Player
    {
        get { return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerScript>(); }
    }

    public static T Controller<T>()
    {
        return GameControllerScript.Get().GetComponent<T>();
    }

    public static NPCScript[] Npcs(bool police)
    {
        return Object.FindObjectsOfType<NPCScript>().Where(npc => npc.isPolice == police).ToArray();
    }

    /// <summary>
    /// Puts the NPC this far from the player and holds its agent there.
    /// </summary>
    public static NPCScript Place(NPCScript npc, float x, float z)
    {
        npc.transform.position = Player.transform.position + new Vector3(x, 0f, z);
        npc.GetComponent<NavMeshAgent>().isStopped = true;
        return npc;
    }

    /// <summary>
    /// Fires the shooter's projectile, 10 damage at speed 5, as NPCScript.Shoot does.
    /// </summary>
    public static GameObject Fire(NPCScript shooter, Vector3 from, Vector3 direction, float maxDistance)
    {
        GameObject bullet = Object.Instantiate(shooter.projectile, from, Quaternion.identity);
        bullet.GetComponent<ProjectileScript>().Initialise(direction, 10f, 5f, maxDistance, shooter.gameObject);
        return bullet;
    }
}
