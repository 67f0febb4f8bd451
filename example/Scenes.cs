using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scenes Menu and Game: the objects that Unity would load, built in code
/// with the values a scene gives them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Menu", 0, BuildMenu);
        Engine.RegisterScene("Game", 1, BuildGame);
    }

    private static GameObject Create(string name, string tag, float x, float z)
    {
        GameObject created = new GameObject(name);
        created.tag = tag;
        created.transform.position = new Vector3(x, 0.5f, z);
        return created;
    }

    /// <summary>
    /// An inactive object, as a prefab is.
    /// </summary>
    private static GameObject Prefab(string name, string tag)
    {
        GameObject prefab = Create(name, tag, 0f, 0f);
        prefab.SetActive(false);
        return prefab;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    private static Image BlackFilter(GameObject canvas, float alpha)
    {
        Image filter = Child<Image>(canvas, "BlackFilter");
        filter.color = new Color(0f, 0f, 0f, alpha);
        return filter;
    }

    private static CapsuleCollider Capsule(GameObject owner, float radius, bool isTrigger)
    {
        CapsuleCollider capsule = owner.AddComponent<CapsuleCollider>();
        capsule.radius = radius;
        capsule.isTrigger = isTrigger;
        return capsule;
    }

    /// <summary>
    /// A child with the sprite and its manager; placeholder sprites named like right0.
    /// </summary>
    private static void Sprites(GameObject owner, string prefix, int sets)
    {
        SpriteManager manager = Child<SpriteRenderer>(owner, "Sprite").gameObject.AddComponent<SpriteManager>();
        Sprite[] Set(string way) => Enumerable.Range(0, sets).Select(i => new Sprite { name = prefix + way + i }).ToArray();
        manager.up = Set("up");
        manager.down = Set("down");
        manager.left = Set("left");
        manager.right = Set("right");
        manager.dead = Set("dead");
    }

    private static AudioSource Sound(GameObject owner, string name, bool loop = false)
    {
        AudioSource sound = Child<AudioSource>(owner, name);
        sound.loop = loop;
        return sound;
    }

    private static void BuildMenu()
    {
        Create("Main Camera", "MainCamera", 0f, 0f).AddComponent<Camera>();
        MenuScript menu = Create("Menu", "Untagged", 0f, 0f).AddComponent<MenuScript>();
        menu.blackFilter = BlackFilter(menu.gameObject, 0f);
    }

    private static void BuildGame()
    {
        // A block 20 units square; the walkers' waypoints ring it, half a unit out.
        GameObject waypoint = Prefab("Waypoint", "Waypoint");
        waypoint.AddComponent<WaypointScript>();
        GameObject building = Create("Building", "Building", 0f, 0f);
        building.transform.position = Vector3.zero;
        building.AddComponent<MeshFilter>();
        building.AddComponent<MeshRenderer>();
        building.AddComponent<MeshCollider>();
        MeshGenerator generator = building.AddComponent<MeshGenerator>();
        generator.points = new[] { new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20) };
        generator.waypointPrefab = waypoint;
        generator.GenerateMesh();
        generator.GenerateWaypoints();

        GameObject projectile = Prefab("Projectile", "Untagged");
        projectile.AddComponent<ProjectileScript>();
        projectile.AddComponent<Rigidbody>();
        Capsule(projectile, 0.1f, true).height = 0.2f;

        GameObject npc = Prefab("NPC", "NPC");
        NPCScript npcScript = npc.AddComponent<NPCScript>();
        npcScript.projectile = projectile;
        npcScript.shootingMask = ~0;
        npcScript.healthBarBackground = Child<Image>(npc, "HealthBarBackground");
        npcScript.healthBar = Child<Image>(npc, "HealthBar");
        npcScript.healthBarForeground = Child<Image>(npc, "HealthBarForeground");
        npc.AddComponent<Rigidbody>().drag = 5f;
        npc.AddComponent<NavMeshAgent>().speed = npcScript.walkSpeed;
        Capsule(npc, 0.3f, false);
        Sprites(npc, "npc-", 3);

        GameObject controller = Create("GameController", "GameController", 0f, 0f);
        GameControllerScript game = controller.AddComponent<GameControllerScript>();
        game.NPCPrefab = npc;
        game.showFPS = true;

        // The player stands west of the building, a few steps from the walkers' path and the shop.
        GameObject canvas = Create("Canvas", "Untagged", 0f, 0f);
        GameObject player = Create("Player", "Player", -2.5f, 2f);
        player.AddComponent<Rigidbody>().drag = 1f;
        Capsule(player, 0.3f, false);
        PlayerScript ps = player.AddComponent<PlayerScript>();
        ps.maxShield = 3f;
        ps.totalBlood = Child<Text>(canvas, "TotalBlood");
        Capsule(player, ps.harvestDistance, true);
        Sprites(player, "", 1);

        GameObject cameraObject = Create("Main Camera", "MainCamera", -2.5f, 2f);
        cameraObject.AddComponent<Camera>().orthographicSize = 5f;
        CameraScript cameraScript = cameraObject.AddComponent<CameraScript>();
        cameraScript.player = player;
        cameraScript.bottomLeftLimit = Create("BottomLeftLimit", "Untagged", -12f, -12f);
        cameraScript.topRightLimit = Create("TopRightLimit", "Untagged", 32f, 32f);
        cameraObject.transform.position = new Vector3(-2.5f, cameraScript.cameraY, 2f);

        SoundManager sounds = controller.AddComponent<SoundManager>();
        sounds.walk = Sound(controller, "walk");
        sounds.ambience = Sound(controller, "ambience", true);
        sounds.gunShots = new[] { Sound(controller, "gunshot1"), Sound(controller, "gunshot2"), Sound(controller, "gunshot3") };
        sounds.heartbeat = Sound(controller, "heartbeat", true);
        sounds.heartbeatVolume = 1f;
        sounds.harvesting = Sound(controller, "harvesting", true);
        sounds.dying = Sound(controller, "dying");
        sounds.bodyDrop = Sound(controller, "bodyDrop");
        sounds.bulletImpactHuman = new[] { Sound(controller, "bulletImpact1"), Sound(controller, "bulletImpact2") };
        sounds.takingDamage = Sound(controller, "takingDamage");
        sounds.shopTalk = new[] { Sound(controller, "shopTalk1"), Sound(controller, "shopTalk2") };
        sounds.heartbeat.Play();

        GUIScript gui = controller.AddComponent<GUIScript>();
        gui.ps = ps;
        gui.bloodDrops = Enumerable.Range(0, 4).Select(i => Child<Image>(canvas, "BloodDrop" + i)).ToArray();
        gui.shieldDrops = Enumerable.Range(0, 3).Select(i => Child<Image>(canvas, "ShieldDrop" + i)).ToArray();
        gui.emptySprite = new Sprite { name = "emptyDrop" };
        gui.shieldDropSprite = new Sprite { name = "shieldDrop" };
        gui.blackFilter = BlackFilter(canvas, 1f);
        gui.creditsText = Child<Text>(canvas, "Credits");
        gui.exitPanel = Child<Image>(canvas, "ExitPanel").gameObject;
        gui.exitPanel.SetActive(false);

        ShopScript shop = controller.AddComponent<ShopScript>();
        shop.shopLocations = new[] { Create("Shop", "Untagged", -2.5f, -0.5f) };
        shop.buyPanel = Child<Image>(canvas, "BuyPanel").gameObject;
        shop.buyPanel.SetActive(false);
        shop.runSpeed = new[] { 200, 250, 300 };
        shop.runSpeedCost = new[] { 20, 30, 40 };
        shop.runCostText = Child<Text>(shop.buyPanel, "RunCost");
        shop.runLevelText = Child<Text>(shop.buyPanel, "RunLevel");
        shop.harvestSpeed = new[] { 35, 45, 60 };
        shop.harvestSpeedCost = new[] { 20, 30, 40 };
        shop.harvestCostText = Child<Text>(shop.buyPanel, "HarvestCost");
        shop.harvestLevelText = Child<Text>(shop.buyPanel, "HarvestLevel");
        shop.maxShield = new[] { 3 };
        shop.maxShieldCost = new[] { 4 };
        shop.maxShieldText = Child<Text>(shop.buyPanel, "ShieldCost");
    }
}
