/*
 * Drives two linked worlds, A as the shooter and B as the ghost, through the arena scene and
 * checks that each action shows up in both. Most tests start from Game.Arena, where Alice creates
 * a uniquely named room and Bob joins it. Unless false is passed, A then presses start and a
 * second passes. Captured adds a ghost capture on top of that. Actions are either script lines run
 * through Do or direct calls wrapped in host.A.Do, which run inside A's world. A short wait
 * follows each action before the worlds are read by object name.
 */
using System.Linq;
using Pathfinding;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaTests
{
    /// <summary>
    /// Shared setup for the capture tests. The ghost walks down for half a second, stops and
    /// presses C, then gets a second to finish, so Robot 1 starts each of these tests under Bob's
    /// control.
    /// </summary>
    static Host Captured() => Game.Arena().Do("B keys 0 -1", "wait 0.5", "B keys 0 0", "B key C", "wait 1");

    [Fact]
    public void EachRoleSpawnsWithItsCamerasAndTheRoom()
    {
        // Not started, so both screens are read as they stand right after B joins.
        var host = Game.Arena(false);
        string a = host.A.Show(), b = host.B.Show();
        Assert.Contains("Player Camera", a);
        Assert.DoesNotContain("Ghost Camera", a);
        Assert.Contains("Ghost Camera", b);
        Assert.DoesNotContain("Player Camera", b);
        foreach (var screen in new[] { a, b })
        {
            Assert.Contains("Room Name: " + Game.Room, screen);
            Assert.Contains("Players Joined: 2", screen);
        }
        // Both worlds report the same AI count of four before the game starts.
        Assert.Equal(4, host.A.Get<Manager>().AiCount);
        Assert.Equal(4, host.B.Get<Manager>().AiCount);
        // The start button exists only on the creator's screen; B's screen does not list it at
        // all.
        Assert.True(host.A.Get<Manager>().startGame.interactable);
        Assert.DoesNotContain("[start]", b);
    }

    [Fact]
    public void TheStartButtonWaitsForTheSecondPlayer()
    {
        var host = new Host().Do("A type Alice", "A press connect", "A press create", "A type alone", "A press confirm", "wait 0.1");
        Assert.Contains("[start] (disabled)", host.A.Show());
    }

    [Fact]
    public void StartingTurnsTheSceneCameraOffAndFreesBothPlayers()
    {
        // Movement keys are pressed before start, yet after 0.2 s the shooter is still at x 0, so
        // input has no effect until the game starts.
        var host = Game.Arena(false).Do("A keys 1 0", "B keys 0 1", "wait 0.2");
        Assert.Equal(0, host.A.Get<Player>().transform.position.x);
        // The keys stay held through start, so within the half-second wait the shooter passes x 3
        // and the ghost passes y 4.
        host.Do("A press start", "wait 0.5");
        foreach (var world in new[] { host.A, host.B })
        {
            Assert.DoesNotContain("Scene Camera", world.Show());
            Assert.Contains("AI Count: 4", world.Show());
        }
        Assert.Contains("MiniMap Camera", host.A.Show());
        Assert.True(host.A.Get<Player>().transform.position.x > 3);
        Assert.True(host.B.Get<GhostMovement>().transform.position.y > 4);
    }

    [Fact]
    public void TheShooterMovesAndAimsAndTheOtherWorldFollows()
    {
        // Half a second of down input is followed by half a second at rest, so the readings are
        // taken after movement has stopped.
        var host = Game.Arena().Do("A keys 0 -1", "A mouse 700 300", "wait 0.5", "A keys 0 0", "wait 0.5");
        Transform mine = host.A.Get<Player>().transform, copy = host.B.Get<Player>().transform;
        // The shooter ends between y -6 and -5, and the mouse at (700, 300) turns it to 270
        // degrees.
        Assert.InRange(mine.position.y, -6, -5);
        Assert.Equal(270, mine.eulerAngles.z, 1);
        // xUnit's precision argument rounds to that many decimals. B's copy must sit within 0.05
        // of A's shooter, and its angle only has to round to 270 at whole degrees, a looser bound
        // than A's one-decimal check.
        Assert.Equal(0, Vector3.Distance(mine.position, copy.position), 1);
        Assert.Equal(270, copy.eulerAngles.z, 0);
        Assert.Equal(mine.position.y, host.A.Get<Camera>("Player Camera").transform.position.y, 1);
    }

    [Fact]
    public void TheShooterFires()
    {
        // One click from a started arena spends one round and creates one bullet, which is seen in
        // both worlds.
        var host = Game.Arena().Do("A mouse 400 600", "A click");
        Assert.Contains("Ammo: 29", host.A.Show());
        Assert.Equal(1, host.A.Count("Regular Bullet"));
        Assert.Equal(1, host.B.Count("Regular Bullet"));
    }

    [Fact]
    public void TheWeaponWaitsForItsCooldownAndItsAmmo()
    {
        // Two clicks in the same step fire only once, because the second falls inside the
        // cooldown.
        var host = Game.Arena().Do("A mouse 400 0", "A click", "A click");
        Assert.Contains("Ammo: 29", host.A.Show());
        // Ammo is emptied directly, so the click after the cooldown still adds no bullet.
        host.A.Get<Attack>().ammoCount = 0;
        host.Do("wait 0.2", "A click");
        Assert.Equal(1, host.A.Count("Regular Bullet"));
        // Five seconds later the first bullet is gone from both worlds.
        host.Do("wait 5");
        Assert.Equal(0, host.A.Count("Regular Bullet"));
        Assert.Equal(0, host.B.Count("Regular Bullet"));
    }

    [Fact]
    public void HitsDamageTheAiAndTwentyLevelTheWeapon()
    {
        // The shot aimed at (400, 600) reaches Robot 2 within two seconds.
        var host = Game.Arena().Do("A mouse 400 600", "A click", "wait 2");
        // One hit takes 0.1 from the AI's health, mirrored in B. It removes the bullet from both
        // worlds and adds 0.05 to the experience bar.
        Assert.Equal(0.9f, host.A.Get<AIHealthBar>("Robot 2").Health, 3);
        Assert.Equal(0.9f, host.B.Get<AIHealthBar>("Robot 2").Health, 3);
        Assert.Equal(0, host.A.Count("Regular Bullet") + host.B.Count("Regular Bullet"));
        var attack = host.A.Get<Attack>();
        Assert.Equal(0.05f, attack.ExpUI.value, 3);

        var health = host.A.Get<PlayerHealth>();
        // OnTakeDamage runs inside A's world and leaves the shooter at 0.5 health.
        host.A.Do(() => health.OnTakeDamage(0.5f));
        // Nineteen more increases on top of the first hit's 0.05 give 20 × 0.05 = 1.0, which fills
        // the bar and raises the level to 1.
        for (int hit = 1; hit < 20; hit++) attack.ExpIncrease();
        host.Do("wait 0.1");
        Assert.Equal(1, attack.level);
        // Once the level rises, health is expected back at 0.75 from 0.5, and a child of B's
        // Circle object is switched on.
        Assert.Equal(0.75f, health.Health, 3);
        Assert.True(host.B.Named("Circle").transform.GetChild(1).gameObject.activeSelf);
        // At level 1 a single click fires two Express Bullets, seen in both worlds.
        host.Do("A click");
        Assert.Equal(2, host.A.Count("Express Bullet"));
        Assert.Equal(2, host.B.Count("Express Bullet"));
    }

    [Fact]
    public void TheWeaponLevelsNoFurtherThanThree()
    {
        var host = Game.Arena();
        var attack = host.A.Get<Attack>();
        // Level 3 with a full bar: after a frame the level stays 3 and the bar is not emptied, so
        // three is the ceiling.
        attack.level = 3;
        attack.ExpUI.value = 1;
        host.Do("wait 0.1");
        Assert.Equal(3, attack.level);
        Assert.Equal(1, attack.ExpUI.value);
    }

    [Fact]
    public void DestroyingEveryAiWins()
    {
        var host = Game.Arena();
        var robot = host.A.Get<AIHealthBar>("Robot 1");
        // Full damage destroys Robot 1 in both worlds, and B's counter drops from 4 to 3.
        host.A.Do(() => robot.OnTakeDamage(1));
        host.Do("wait 0.1");
        Assert.Null(host.A.Named("Robot 1"));
        Assert.Null(host.B.Named("Robot 1"));
        Assert.Contains("AI Count: 3", host.B.Show());
        // ToList takes a snapshot of the remaining AI before damaging them, since each kill
        // removes an object from the collection being walked.
        host.A.Do(() => { foreach (var ai in host.A.Objects.Select(o => o.GetComponent<AIHealthBar>()).Where(ai => ai != null).ToList()) ai.OnTakeDamage(1); });
        host.Do("wait 0.1");
        // With every AI gone, both worlds move to scene 2.
        Assert.Equal(2, host.A.Scene);
        Assert.Equal(2, host.B.Scene);
    }

    [Fact]
    public void TheShooterRegeneratesBelowHalfHealthAndDeathLoses()
    {
        var host = Game.Arena();
        var health = host.A.Get<PlayerHealth>();
        Assert.Equal("Alice", health.Name.text);
        // A 0.6 hit leaves 0.4, below half. One second later health reads about 0.45 in both
        // worlds, a regeneration of roughly 0.05 per second.
        host.A.Do(() => health.OnTakeDamage(0.6f));
        host.Do("wait 1");
        Assert.InRange(health.Health, 0.44f, 0.46f);
        Assert.InRange(host.B.Get<PlayerHealth>().Health, 0.44f, 0.46f);
        // A lethal hit sends both worlds to scene 3.
        host.A.Do(() => health.OnTakeDamage(1));
        host.Do("wait 0.1");
        Assert.Equal(3, host.A.Scene);
        Assert.Equal(3, host.B.Scene);
    }

    [Fact]
    public void AChestHealsAndGivesAmmoThenComesBack()
    {
        var host = Game.Arena();
        var health = host.A.Get<PlayerHealth>();
        host.A.Do(() => health.OnTakeDamage(0.5f));
        // Walking right for half a second reaches Chest 1 from 0.5 health. Opening it adds 0.05
        // health and brings ammo to 35.
        host.Do("A keys 1 0", "wait 0.5", "A keys 0 0");
        Assert.Equal(0.55f, health.Health, 3);
        Assert.Contains("Ammo: 35", host.A.Show());
        // The opened chest is hidden (alpha 0) in both worlds with its Play flag set, and 30
        // seconds later it is visible again in B.
        Assert.Equal(0, host.A.Get<SpriteRenderer>("Chest 1").color.a);
        Assert.Equal(0, host.B.Get<SpriteRenderer>("Chest 1").color.a);
        Assert.True(host.A.Get<Animator>("Chest 1").GetBool("Play"));
        host.Do("wait 30");
        Assert.Equal(1, host.B.Get<SpriteRenderer>("Chest 1").color.a);
    }

    [Fact]
    public void AnAiPatrolsChasesShootsAndLosesTheShooter()
    {
        var host = Game.Arena();
        var ai = host.A.Get<AiMovement>("Robot 1");
        var y = ai.transform.position.y;
        // While the shooter walks right, Robot 1 leaves its starting height. A further 1.1 s later
        // it targets the shooter's Circle, is left of x 14 and has fired.
        host.Do("A keys 1 0", "wait 0.6", "A keys 0 0");
        Assert.NotEqual(y, ai.transform.position.y);
        host.Do("wait 1.1");
        Assert.Same(host.A.Named("Circle"), ai.player);
        Assert.True(ai.transform.position.x < 14);
        Assert.True(host.A.Count("AI Bullet") > 0);
        // Walking left for 1.5 s takes the shooter out of reach and clears the target.
        host.Do("A keys -1 0", "wait 1.5");
        Assert.True(ai.player == null);
    }

    [Fact]
    public void TheMasterSpawnsOneAiPerSpawnPoint()
    {
        var host = Game.Arena(false);
        // Each world holds two objects named AI, and B sees Alice, the room's creator, as owner of
        // each.
        Assert.Equal(2, host.A.Count("AI"));
        Assert.Equal(2, host.B.Count("AI"));
        Assert.All(host.B.Objects.Where(o => o.name == "AI"), ai => Assert.Equal("Alice", ai.GetComponent<PhotonView>().Owner.NickName));
    }

    [Fact]
    public void TheGhostCapturesAnAi()
    {
        var host = Captured();
        AiMovement inA = host.A.Get<AiMovement>("Robot 1"), inB = host.B.Get<AiMovement>("Robot 1");
        // A capture hides the ghost in both worlds and turns off B's pathfinding for the robot. It
        // swaps the robot's material to Capture on both sides, points B's ghost camera at it and
        // hands its PhotonView to Bob.
        Assert.False(host.A.Named("Ghost1").activeSelf);
        Assert.False(host.B.Named("Ghost1").activeSelf);
        Assert.False(inB.GetComponent<AIPath>().enabled);
        Assert.Equal("Capture", inA.sprite.sharedMaterial.name);
        Assert.Equal("Capture", inB.sprite.sharedMaterial.name);
        Assert.Same(inB.transform, host.B.Get<CameraFollow>("Ghost Camera").Target);
        Assert.Equal("Bob", inA.pv.Owner.NickName);
        Assert.True(inB.pv.IsMine);
    }

    [Fact]
    public void TheCaptureHoldsWhenTheGhostMovesAwayDuringIt()
    {
        // The ghost walks back up right after pressing C, and the capture still completes with
        // Robot 1 passing to Bob.
        var host = Game.Arena().Do("B keys 0 -1", "wait 0.5", "B keys 0 0", "B key C", "B keys 0 1", "wait 0.5", "B keys 0 0", "wait 0.5");
        Assert.False(host.B.Named("Ghost1").activeSelf);
        Assert.Equal("Bob", host.A.Get<AiMovement>("Robot 1").pv.Owner.NickName);
    }

    [Fact]
    public void TheGhostDrivesTheCapturedAiShootsTheShooterAndLeavesWithC()
    {
        var host = Captured();
        var robot = host.B.Get<AiMovement>("Robot 1").transform;
        var x = robot.position.x;
        // Half a second of left input moves the driven robot 1.3 to 1.7 units in B, and A's copy
        // follows by more than 1.
        host.Do("B keys -1 0", "wait 0.5", "B keys 0 0");
        Assert.InRange(robot.position.x, x - 1.7f, x - 1.3f);
        Assert.True(host.A.Get<AiMovement>("Robot 1").transform.position.x < x - 1);
        // The mouse offset from (400, 300) is the robot's position scaled by -60, pointing from
        // the robot back toward the world origin. The shot that follows must lower the shooter's
        // health.
        var aim = (Vector2)robot.position * -60;
        host.Do($"B mouse {400 + aim.x} {300 + aim.y}", "wait 0.3", "B click", "wait 2");
        Assert.True(host.A.Get<PlayerHealth>().Health < 1);
        // Pressing C again ends the capture. The ghost reappears in both worlds at the robot's
        // position, and B's camera follows it again.
        host.Do("B key C", "wait 0.2");
        Assert.True(host.A.Named("Ghost1").activeSelf);
        var ghost = host.B.Named("Ghost1");
        Assert.True(ghost.activeSelf);
        Assert.Equal(0, Vector2.Distance(ghost.transform.position, robot.position), 0);
        Assert.Same(ghost.transform, host.B.Get<CameraFollow>("Ghost Camera").Target);
    }

    [Fact]
    public void ACapturedAiUnderThirtyPercentHealthIsReleased()
    {
        var host = Captured();
        var robot = host.A.Get<AIHealthBar>("Robot 1");
        // A 0.75 hit leaves 0.25, under 0.3, so the robot is released: the ghost returns and isAi
        // is set again.
        host.A.Do(() => robot.OnTakeDamage(0.75f));
        host.Do("wait 0.3");
        Assert.True(host.B.Named("Ghost1").activeSelf);
        Assert.True(host.B.Get<AiMovement>("Robot 1").isAi);
    }

    [Fact]
    public void ACapturedAiThatDiesGivesTheGhostBack()
    {
        var host = Captured();
        var robot = host.A.Get<AIHealthBar>("Robot 1");
        // When the captured robot dies it vanishes from B, and the ghost returns with the ghost
        // camera following it.
        host.A.Do(() => robot.OnTakeDamage(1));
        host.Do("wait 0.3");
        Assert.Null(host.B.Named("Robot 1"));
        Assert.True(host.A.Named("Ghost1").activeSelf);
        var ghost = host.B.Named("Ghost1");
        Assert.True(ghost.activeSelf);
        Assert.Same(ghost.transform, host.B.Get<CameraFollow>("Ghost Camera").Target);
    }

    [Fact]
    public void AMachineDetectorWarnsTheShooterWhenTheGhostComesNear()
    {
        // The ghost moves up for two seconds and then 12 seconds pass. By then the shooter's
        // minimap camera targets Machine 1 and sits within 1 unit of it.
        var host = Game.Arena().Do("B keys 0 1", "wait 2", "B keys 0 0", "wait 12");
        var machine = host.A.Named("Machine 1").transform;
        var miniMapCamera = host.A.Get<CameraFollow>("MiniMap Camera");
        Assert.Same(machine, miniMapCamera.Target);
        Assert.True(Vector2.Distance(miniMapCamera.transform.position, machine.position) < 1);
        var label = host.A.Get<TMPro.TMP_Text>("Machine Warning");
        // The warning label is caught mid-fade. Over 100 waits of 0.02 s the minimap frame is seen
        // both red (green channel 0) and white (green 1), so it flashes.
        Assert.InRange(label.alpha, 0.1f, 0.9f);
        var frame = host.A.Get<RawImage>("MiniMap Frame");
        bool red = false, white = false;
        for (int i = 0; i < 100; i++)
        {
            host.Do("wait 0.02");
            red |= frame.color.g == 0;
            white |= frame.color.g == 1;
        }
        Assert.True(red && white);
    }

    [Fact]
    public void HomeLeadsBackToADisconnectedLobby()
    {
        // B leaving through home lands on scene 0 disconnected, and A's screen drops to one
        // player.
        var host = Game.Arena().Do("B press home", "wait 0.1");
        Assert.Equal(0, host.B.Scene);
        Assert.Contains("Players Joined: 1", host.A.Show());
        host.B.Do(() => Assert.False(PhotonNetwork.IsConnected));
        // A then loads scene 2 and presses home there, reaching the connect screen disconnected as
        // well.
        host.Do("A load 2", "wait 0.1", "A press home", "wait 0.1");
        Assert.Equal(0, host.A.Scene);
        Assert.Contains("[connect]", host.A.Show());
        host.A.Do(() => Assert.False(PhotonNetwork.IsConnected));
    }
}
