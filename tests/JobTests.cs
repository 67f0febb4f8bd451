/*
 * Drives the game through whole scenes with xUnit: each fact loads a scene with Play.Load,
 * advances it with Play.Frames, some calls with a key code, and then checks fields of the game's
 * scripts, sprites, sounds and UI. The text that Play.Frames returns is searched for lines such as
 * "[sound] walk" and "[label] 50". Play.Npcs, Play.Place, Play.Fire, Play.Player and
 * Play.Controller pick out or set up objects, and Engine.sceneName tells which scene is loaded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class JobTests
{
    [Fact]
    public void SpaceOnTheMenuFadesToBlackThenLoadsTheGame()
    {
        Play.Load("Menu");
        Image filter = Object.FindObjectsOfType<MenuScript>()[0].blackFilter;

        // Space for 1 frame, 49 frames without it, then 50 with it: 100 frames in all.
        Play.Frames(1, KeyCode.Space);
        Play.Frames(49);
        Play.Frames(50, KeyCode.Space);

        // After those 100 frames the menu is still loaded and the filter's alpha must be 100 ×
        // 0.02 / 3, about 0.667, within 0.01; 49 more frames must bring the Game scene.
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Equal(100 * 0.02f / 3f, filter.color.a, 0.01f);
        Play.Frames(49);
        Assert.Equal("Game", Engine.sceneName);
    }

    [Fact]
    public void TheGameFadesInAndSpawnsInitialisedWalkersAndPolice()
    {
        Play.Load("Game");

        // One frame must give the ambience sound, 40 walkers (Npcs(false)) and 10 police
        // (Npcs(true)), police at sprite index 0, walkers at 1 or 2, each walker with a waypoint.
        string output = Play.Frames(1);

        Assert.Contains("[sound] ambience", output);
        Assert.Equal(40, Play.Npcs(false).Length);
        Assert.Equal(10, Play.Npcs(true).Length);
        Assert.All(Play.Npcs(true), npc => Assert.Equal(0, npc.GetComponentInChildren<SpriteManager>().spriteIndex));
        Assert.All(Play.Npcs(false), npc => Assert.InRange(npc.GetComponentInChildren<SpriteManager>().spriteIndex, 1, 2));
        Assert.All(Play.Npcs(false), npc => Assert.NotNull(npc.currentWaypoint));
        // By frame 51 the black filter must have faded to an alpha of 0.01 or less.
        Play.Frames(50);
        Assert.True(Play.Controller<GUIScript>().blackFilter.color.a <= 0.01f);
    }

    [Fact]
    public void KeysPushThePlayerTurnItsSpriteAndLoopTheWalkSound()
    {
        Play.Load("Game");
        AudioSource walk = Play.Controller<SoundManager>().walk;

        // Holding D for 80 frames must move the player past x = -1, show "right0" and start the
        // walk sound; 60 frames without a key must stop it.
        string output = Play.Frames(80, KeyCode.D);

        Assert.True(Play.Player.transform.position.x > -1f);
        Assert.Equal("right0", Play.Player.GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.Contains("[sound] walk", output);
        Assert.True(walk.isPlaying);
        Play.Frames(60);
        Assert.False(walk.isPlaying);
    }

    [Fact]
    public void BloodDrainsAndTheHeartbeatDropsAndTotalFollowIt()
    {
        Play.Load("Game");
        PlayerScript ps = Play.Player;
        // A harvested total of 30 must show as "15", and a shield of 2 gives two shield sprites
        // and one empty one among the three drops.
        ps.totalBloodHarvested = 30f;
        ps.shield = 2f;

        Play.Frames(50);

        GUIScript gui = Play.Controller<GUIScript>();
        // After 50 frames blood has drained from 100 to 99; the heartbeat volume is checked
        // against (1 - (blood - 50)) / 50 with the live value.
        Assert.Equal(99f, ps.blood, 0.01f);
        Assert.Equal((1f - (ps.blood - 50f)) / 50f, Play.Controller<SoundManager>().heartbeat.volume, 0.01f);
        // Red channels: 99 / 25 = 3.96, then one less per drop.
        Assert.Equal(new[] { 3.96f, 2.96f, 1.96f, 0.96f }, gui.bloodDrops.Select(drop => (float)System.Math.Round(drop.color.r, 2)));
        Assert.Equal(new[] { gui.shieldDropSprite, gui.shieldDropSprite, gui.emptySprite }, gui.shieldDrops.Select(drop => drop.sprite));
        Assert.Equal("15", ps.totalBlood.text);
    }

    [Fact]
    public void TheNearestWalkerInRangeIsTargetedAndTinted()
    {
        Play.Load("Game");
        Play.Frames(1);
        // Of the walkers placed with 0.9 and 0.6, the second must become the target after one
        // frame, its green and blue lowered to 0.3921569.
        NPCScript far = Play.Place(Play.Npcs(false)[0], 0.9f, 0f);
        NPCScript near = Play.Place(Play.Npcs(false)[1], 0f, 0.6f);

        Play.Frames(1);

        Assert.Same(near.gameObject, Play.Player.currentTarget);
        Assert.Equal(new Color(1f, 0.3921569f, 0.3921569f), near.GetComponentInChildren<SpriteRenderer>().color);
        // Placed with 0.2, the first walker takes the target and the other's tint returns to
        // white.
        Play.Place(far, 0.2f, 0f);
        Play.Frames(1);
        Assert.Same(far.gameObject, Play.Player.currentTarget);
        Assert.Equal(Color.white, near.GetComponentInChildren<SpriteRenderer>().color);
    }

    [Fact]
    public void SpaceDrainsTheTargetAndADrainedWalkerDiesForTheBonus()
    {
        Play.Load("Game");
        Play.Frames(1);
        PlayerScript ps = Play.Player;
        ps.blood = 50f;
        NPCScript walker = Play.Place(Play.Npcs(false)[0], 0.5f, 0f);
        // The policeman placed with 10 is the one whose agent speed must read 2 once harvesting
        // runs.
        NPCScript nearPolice = Play.Place(Play.Npcs(true)[0], 0f, 10f);
        Play.Frames(1);
        ps.GetComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0f);

        // 51 frames of Space: harvesting state, velocity zeroed, walker at 75 blood and player
        // risen from 50 to 74, within 0.1.
        string output = Play.Frames(51, KeyCode.Space);

        Assert.Contains("[sound] harvesting", output);
        Assert.Equal(PlayerScript.PlayerState.Harvesting, ps.currentState);
        Assert.Equal(Vector3.zero, ps.GetComponent<Rigidbody>().velocity);
        Assert.Equal(2f, nearPolice.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(75f, walker.blood, 0.1f);
        Assert.Equal(74f, ps.blood, 0.1f);
        // At 0.2 blood the walker must die within two frames; expected blood + 2 × 0.5 − 2 × 0.02
        // + 15 = blood + 15.96, and the total rises by 16.
        walker.blood = 0.2f;
        float blood = ps.blood;
        float total = ps.totalBloodHarvested;
        Play.Frames(2);
        Assert.Null(walker.GetComponent<NavMeshAgent>());
        Assert.Equal(blood + 2 * 0.5f - 2 * 0.02f + 15f, ps.blood, 0.001f);
        Assert.Equal(total + 2 * 0.5f + 15f, ps.totalBloodHarvested, 0.001f);
        Assert.Equal(PlayerScript.PlayerState.Walking, ps.currentState);
        Assert.Null(ps.currentTarget);
    }

    [Fact]
    public void ADeadNPCStaysAsACorpseAndPoliceSpawnFarFromThePlayer()
    {
        Play.Load("Game");
        Play.Frames(1);
        NPCScript walker = Play.Place(Play.Npcs(false)[0], 0.5f, 0f);
        Play.Frames(1);
        Assert.Same(walker.gameObject, Play.Player.currentTarget);

        // Hit(200) must play the dying sound at once, before any frame; one frame later the body
        // is on "DeadNPC" without Rigidbody or CapsuleCollider.
        walker.Hit(200f);
        Assert.True(Play.Controller<SoundManager>().dying.isPlaying);
        Play.Frames(1);

        Assert.Equal("DeadNPC", walker.GetComponentInChildren<SpriteRenderer>().sortingLayerName);
        Assert.Null(walker.GetComponent<Rigidbody>());
        Assert.Null(walker.GetComponent<CapsuleCollider>());
        Assert.DoesNotContain(walker.gameObject, Play.Player.targetsInRange);
        // The death adds an eleventh policeman, last in the list, more than 20 units from the
        // player.
        Assert.Equal(11, Play.Npcs(true).Length);
        Assert.True(Vector3.Distance(Play.Npcs(true)[10].transform.position, Play.Player.transform.position) > 20f);
        // After 50 frames the corpse shows an "npc-dead" sprite and is still found.
        Play.Frames(50);
        Assert.StartsWith("npc-dead", walker.GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.Contains(walker, Object.FindObjectsOfType<NPCScript>());

        // Killing a policeman takes the police count from 11 to 13 and the death total to 1.
        Play.Npcs(true)[0].Hit(200f);
        Play.Frames(1);
        Assert.Equal(13, Play.Npcs(true).Length);
        Assert.Equal(1, GameControllerScript.Get().totalPoliceDeaths);
    }

    [Fact]
    public void WalkersGoRoundTheWaypointsWithoutTurningBack()
    {
        Play.Load("Game");
        Play.Frames(1);
        NPCScript walker = Play.Npcs(false)[0];
        walker.GetComponent<NavMeshAgent>().speed = 10f;
        var visited = new System.Collections.Generic.List<GameObject> { walker.currentWaypoint };

        for (int i = 0; i < 600; i++)
        {
            Play.Frames(1);
            if (walker.currentWaypoint != visited[visited.Count - 1])
            {
                visited.Add(walker.currentWaypoint);
            }
        }

        // visited records each waypoint change: at least six, never back to the one two steps
        // before, and four distinct waypoints.
        Assert.True(visited.Count >= 6);
        for (int i = 2; i < visited.Count; i++)
        {
            Assert.NotSame(visited[i - 2], visited[i]);
        }
        Assert.Equal(4, visited.Distinct().Count());
    }

    [Fact]
    public void AWarnedPolicemanChasesShootsAndGivesUpOutOfSight()
    {
        Play.Load("Game");
        Play.Frames(1);
        PlayerScript ps = Play.Player;
        ps.bloodLossSpeed = 0f;
        NPCScript police = Play.Npcs(true)[0];
        // The policeman is put 8 units along z from the player and warned of its position.
        police.transform.position = ps.transform.position + new Vector3(0f, 0f, 8f);
        police.WarnPoliceInSight(ps.transform.position);

        string output = Play.Frames(150);

        Assert.Contains("[sound] gunshot1", output);
        Assert.True(ps.blood < 100f);
        Assert.Equal(2f, police.GetComponent<NavMeshAgent>().speed);
        // After 600 frames with the player moved away, the policeman must be back at walkSpeed
        // heading for its waypoint.
        ps.transform.position = new Vector3(30f, 0.5f, 30f);
        Play.Frames(600);
        Assert.Equal(police.walkSpeed, police.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(police.currentWaypoint.transform.position, police.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void ProjectilesCostAShieldChargeThenBloodAndBuildingsStopThem()
    {
        Play.Load("Game");
        PlayerScript ps = Play.Player;
        ps.bloodLossSpeed = 0f;
        ps.shield = 1f;
        Play.Frames(1);
        NPCScript shooter = Play.Npcs(true)[0];

        string output = "";
        for (int shot = 0; shot < 2; shot++)
        {
            // Each shot starts 3 units left of the player moving along +x with 100 as last
            // argument; two must leave shield 0 and blood 90.
            Play.Fire(shooter, ps.transform.position + new Vector3(-3f, 0f, 0f), new Vector3(1f, 0f, 0f), 100f);
            output += Play.Frames(40);
        }

        Assert.Equal(0f, ps.shield);
        Assert.Equal(90f, ps.blood);
        Assert.Contains("[sound] bulletImpact1", output);
        Assert.Contains("[sound] bulletImpact2", output);
        Assert.Empty(Object.FindObjectsOfType<ProjectileScript>());

        // The z = 10 bullet must stop between x = -0.2 and 0, and the one at z = 30, moving along
        // -x with 2, between -5.2 and -4.9.
        GameObject wallBullet = Play.Fire(shooter, new Vector3(-3f, 0.5f, 10f), new Vector3(1f, 0f, 0f), 100f);
        GameObject farBullet = Play.Fire(shooter, new Vector3(-3f, 0.5f, 30f), new Vector3(-1f, 0f, 0f), 2f);
        Play.Frames(35);
        Assert.Empty(Object.FindObjectsOfType<ProjectileScript>());
        Assert.InRange(wallBullet.transform.position.x, -0.2f, 0f);
        Assert.InRange(farBullet.transform.position.x, -5.2f, -4.9f);
    }

    [Fact]
    public void TheShopOpensNearItsLocationAndSellsForBlood()
    {
        Play.Load("Game");
        PlayerScript ps = Play.Player;
        ps.bloodLossSpeed = 0f;
        Play.Frames(1);
        ShopScript shop = Play.Controller<ShopScript>();
        // On the first shop location the shop must be Active within a frame, with shopTalk, the
        // buy panel and its texts.
        ps.transform.position = shop.shopLocations[0].transform.position;

        string output = Play.Frames(1);

        Assert.Contains("[sound] shopTalk", output);
        Assert.Equal(ShopScript.ShopState.Active, shop.currentState);
        Assert.True(shop.buyPanel.activeSelf);
        Assert.Equal(new[] { "x10", "Lvl 0", "x10", "Lvl 0", "x2" }, new[] { shop.runCostText.text, shop.runLevelText.text, shop.harvestCostText.text, shop.harvestLevelText.text, shop.maxShieldText.text });
        // Keys 1, 2 and 3 buy once each: blood 100 − 20 − 20 − 4 = 56, the run cost then reads
        // "x15".
        Play.Frames(1, KeyCode.Alpha1);
        Play.Frames(1, KeyCode.Alpha2);
        Play.Frames(1, KeyCode.Alpha3);
        Assert.Equal(200f, ps.walkForce);
        Assert.Equal(35f, ps.harvestSpeed);
        Assert.Equal(1f, ps.shield);
        Assert.Equal(100f - 20f - 20f - 4f, ps.blood);
        Assert.Equal("x15", shop.runCostText.text);
        Assert.Equal("Lvl 1", shop.harvestLevelText.text);

        // 5 units along z must close the shop and hide the panel.
        ps.transform.position += new Vector3(0f, 0f, 5f);
        Play.Frames(1);
        Assert.Equal(ShopScript.ShopState.Inactive, shop.currentState);
        Assert.False(shop.buyPanel.activeSelf);
    }

    [Fact]
    public void DeathFadesOutToCreditsThenSpaceGoesBackToTheMenu()
    {
        Play.Load("Game");
        Play.Frames(60);
        Play.Npcs(true)[0].Hit(200f);
        Play.Npcs(true)[1].Hit(200f);
        PlayerScript ps = Play.Player;
        // Blood 0.5 must run out within 30 frames: state Dead, "dead0", dying sound, heartbeat off
        // and shop Stopped.
        ps.blood = 0.5f;

        string output = Play.Frames(30);

        Assert.Equal(PlayerScript.PlayerState.Dead, ps.currentState);
        Assert.Equal("dead0", ps.GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.Contains("[sound] dying", output);
        Assert.False(Play.Controller<SoundManager>().heartbeat.isPlaying);
        Assert.Equal(ShopScript.ShopState.Stopped, Play.Controller<ShopScript>().currentState);
        // After 150 more frames: full black, no NPCs, and credits with two lines starting with a
        // rank word for the two police killed.
        Play.Frames(150);
        GUIScript gui = Play.Controller<GUIScript>();
        Assert.Equal(1f, gui.blackFilter.color.a);
        Assert.Empty(Object.FindObjectsOfType<NPCScript>());
        Assert.Contains("In memory of the 2 policemen", gui.creditsText.text);
        Assert.Equal(2, gui.creditsText.text.Split('\n').Count(line => line.StartsWith("Officer") || line.StartsWith("Detective") || line.StartsWith("Captain") || line.StartsWith("Sergeant") || line.StartsWith("Corporal")));
        // 200 frames of Space leave the exit panel hidden; 60 more must show it and load Menu.
        Play.Frames(200, KeyCode.Space);
        Assert.False(gui.exitPanel.activeSelf);
        Play.Frames(60, KeyCode.Space);
        Assert.True(gui.exitPanel.activeSelf);
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void RReloadsTheLevel()
    {
        Play.Load("Game");
        Play.Frames(1);
        Play.Player.blood = 20f;

        // R must reload Game with blood at 100 and all 50 NPCs.
        Play.Frames(1, KeyCode.R);
        Play.Frames(1);

        Assert.Equal("Game", Engine.sceneName);
        Assert.Equal(100f, Play.Player.blood, 0.1f);
        Assert.Equal(50, Object.FindObjectsOfType<NPCScript>().Length);
    }

    [Fact]
    public void TheCameraFollowsThePlayerWithinTheLimits()
    {
        Play.Load("Game");
        Play.Player.bloodLossSpeed = 0f;
        Transform camera = Camera.main.transform;
        Play.Player.transform.position = new Vector3(10f, 0.5f, 8f);

        // After 400 frames the camera must be within 0.5 of x = 10 and z = 8, at height exactly
        // 10.
        Play.Frames(400);

        Assert.Equal(10f, camera.position.x, 0.5f);
        Assert.Equal(8f, camera.position.z, 0.5f);
        Assert.Equal(10f, camera.position.y);
        Play.Player.transform.position = new Vector3(-30f, 0.5f, -30f);
        Play.Frames(400);
        // In the far corner the camera stops at x = -12 + 5 × 1920 / 1080, about -3.111, and z =
        // -7.
        Assert.Equal(-12f + 5f * 1920f / 1080f, camera.position.x, 0.001f);
        Assert.Equal(-12f + 5f, camera.position.z, 0.001f);
    }

    [Fact]
    public void TheFPSCounterShowsFramesPerSecond()
    {
        Play.Load("Game");

        // One frame prints "[label] 50"; with showFPS off the next prints no label.
        Assert.Contains("[label] 50", Play.Frames(1));
        GameControllerScript.Get().showFPS = false;
        Assert.DoesNotContain("[label]", Play.Frames(1));
    }
}
