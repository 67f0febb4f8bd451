/*
 * Checks game rules through the Play helpers. Each test loads a scene with a fixed seed, steps
 * frames with keys held, and then reads the state of the player, NPCs, shop, projectiles or fade.
 * Sound cues are checked in the console text that Play.Frames captures.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Object = UnityEngine.Object;

public class RuleTests
{
    /// <summary>
    /// Zero blood loss keeps blood exactly at what a test sets, so purchase costs can be read off.
    /// The player is then moved onto the first shop location.
    /// </summary>
    private static ShopScript OpenShop(PlayerScript ps)
    {
        ps.bloodLossSpeed = 0f;
        Play.Frames(1);
        ShopScript shop = Play.Controller<ShopScript>();
        ps.transform.position = shop.shopLocations[0].transform.position;
        return shop;
    }

    [Fact]
    public void ShopGreetsOnlyOnOpeningAndRefusesWhatTheRulesForbid()
    {
        Play.Load("Game");
        PlayerScript ps = Play.Player;
        ShopScript shop = OpenShop(ps);

        // Six frames inside the shop print shopTalk only once, so the greeting plays on entering
        // and not on every frame.
        string output = Play.Frames(1) + Play.Frames(5);

        Assert.Single(Regex.Matches(output, @"\[sound\] shopTalk"));
        // With 15 blood, both the key 1 and key 2 purchases are refused, and blood, walkForce and
        // harvestSpeed keep their values.
        ps.blood = 15f;
        Play.Frames(1, KeyCode.Alpha1);
        Play.Frames(1, KeyCode.Alpha2);
        Assert.Equal(15f, ps.blood);
        Assert.Equal(150f, ps.walkForce);
        Assert.Equal(25f, ps.harvestSpeed);

        ps.blood = 7f;
        Play.Frames(1, KeyCode.Alpha3);
        Assert.Equal(0f, ps.shield);
        // A full shield refuses key 3 even with blood to spare, and nothing is charged.
        ps.blood = 100f;
        ps.shield = ps.maxShield;
        Play.Frames(1, KeyCode.Alpha3);
        Assert.Equal(ps.maxShield, ps.shield);
        Assert.Equal(100f, ps.blood);
    }

    [Fact]
    public void ShopShowsLvlMaxPastTheLastLevel()
    {
        Play.Load("Game");
        PlayerScript ps = Play.Player;
        ShopScript shop = OpenShop(ps);

        // Three purchases cost 20, 30 and 40, so blood goes 100 → 80 → 50 → 10 and walkForce
        // reaches 300. The fourth press changes nothing.
        for (int i = 0; i < 4; i++)
        {
            Play.Frames(1, KeyCode.Alpha1);
        }
        Play.Frames(1);

        Assert.Equal(300f, ps.walkForce);
        Assert.Equal(100f - 20f - 30f - 40f, ps.blood);
        Assert.Equal("Lvl max", shop.runLevelText.text);
        Assert.Equal("x?", shop.runCostText.text);
    }

    [Fact]
    public void SpaceStopsAHarvestEarlyLeavingAWalkerWalkingAndAPolicemanChasing()
    {
        Play.Load("Game");
        Play.Frames(1);
        PlayerScript ps = Play.Player;
        // The walker is half a unit from the player, so Space harvests it.
        NPCScript walker = Play.Place(Play.Npcs(false)[0], 0.5f, 0f);
        Play.Frames(1);
        Play.Frames(10, KeyCode.Space);

        Play.Frames(1, KeyCode.Space);

        NavMeshAgent agent = walker.GetComponent<NavMeshAgent>();
        Assert.Equal(PlayerScript.PlayerState.Walking, ps.currentState);
        Assert.False(Play.Controller<SoundManager>().harvesting.isPlaying);
        // Some blood is drained but not all, and the walker then resumes its waypoint route at
        // walkSpeed.
        Assert.InRange(walker.blood, 50f, 99f);
        Assert.Equal(walker.currentWaypoint.transform.position, agent.destination);
        Assert.Equal(walker.walkSpeed, agent.speed);

        // Moved 30 units away, the walker is no longer beside the player, leaving the policeman
        // there.
        walker.transform.position += new Vector3(0f, 0f, 30f);
        NPCScript police = Play.Place(Play.Npcs(true)[0], 0.5f, 0f);
        Play.Frames(2);
        Play.Frames(10, KeyCode.Space);
        Play.Frames(1, KeyCode.Space);
        Assert.Equal(2f, police.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(ps.transform.position, police.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void AFadeWhoseStepPassesTheToleranceStillEndsOnItsTarget()
    {
        Play.Load("Menu");
        // With a large 0.25 step, each fade must still finish exactly on its target.
        Object.FindObjectsOfType<MenuScript>()[0].fadeSpeed = 0.25f;
        Play.Frames(1, KeyCode.Space);
        Play.Frames(20);
        Assert.Equal("Game", Engine.sceneName);

        Play.Frames(60);
        GUIScript gui = Play.Controller<GUIScript>();
        gui.fadeOutSpeed = 0.25f;
        Play.Player.blood = 0.5f;
        Play.Frames(60);
        Assert.Equal(1f, gui.blackFilter.color.a);
        Assert.Empty(Object.FindObjectsOfType<NPCScript>());
    }

    [Fact]
    public void ADeadNPCStaysDead()
    {
        Play.Load("Game");
        Play.Frames(1);
        NPCScript walker = Play.Npcs(false)[0];
        // After the 200 damage, the later hit and StopHarvesting must leave the walker dead.
        walker.Hit(200f);
        Play.Frames(1);

        walker.Hit(10f);
        walker.StopHarvesting(Vector3.zero);
        Play.Frames(1);

        Assert.Equal(11, Play.Npcs(true).Length);
        Assert.True(walker.HarvestBlood(5f));
    }

    [Fact]
    public void AProjectilePassesItsShooterAndDamagesAnotherNPC()
    {
        Play.Load("Game");
        Play.Frames(1);
        // The bullet starts inside the shooter heading -z, so it must pass the shooter and then
        // hit the walker 2 units on, leaving it at 90.
        NPCScript shooter = Play.Place(Play.Npcs(true)[0], 0f, 10f);
        NPCScript other = Play.Place(Play.Npcs(false)[0], 0f, 8f);
        Play.Fire(shooter, shooter.transform.position, new Vector3(0f, 0f, -1f), 100f);

        Play.Frames(30);

        Assert.Equal(100f, shooter.blood);
        Assert.Equal(90f, other.blood);
        Assert.Empty(Object.FindObjectsOfType<ProjectileScript>());
    }

    [Fact]
    public void TheBuildingBlocksAPolicemansSight()
    {
        Play.Load("Game");
        Play.Frames(1);
        PlayerScript ps = Play.Player;
        ps.transform.position = new Vector3(3f, 0.5f, -1.5f);
        NPCScript police = Play.Npcs(true)[0];
        police.transform.position = new Vector3(-1f, 0.5f, 5f);
        Vector3 warned = new Vector3(-1f, 0.5f, 15f);
        // From here the building blocks the view of the player, so the warned point becomes the
        // destination. From (3, 0.5, -8) the policeman sees the player and chases.
        police.WarnPoliceInSight(warned);

        Play.Frames(1);

        Assert.Equal(warned, police.GetComponent<NavMeshAgent>().destination);
        police.transform.position = new Vector3(3f, 0.5f, -8f);
        Play.Frames(1);
        Assert.Equal(ps.transform.position, police.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void AWaypointWithOneEdgeLeadsBackAlongIt()
    {
        Play.Load("Game");
        WaypointScript waypoint = new GameObject("Waypoint").AddComponent<WaypointScript>();
        GameObject back = new GameObject("Back");
        waypoint.primaryEdges.Add(back);

        // With a single edge, the only way on is back along it.
        Assert.Same(back, waypoint.GetNextWaypoint(back));
    }
}
