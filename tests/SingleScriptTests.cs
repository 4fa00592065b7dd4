/*
 * Exercises single game scripts in a fresh world, stepping it frame by frame with World.Step
 * rather than through a host. NewWorld empties World.All and makes a new world current, and Make
 * places a named object. Prefab builds a template while World.Current is cleared, so the Single
 * checks count only spawned copies. Fifty steps make one second, as the rotation and fire-rate
 * tests show.
 */
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class SingleScriptTests
{
    static World NewWorld() { World.All.Clear(); var w = new World("T"); World.Current = w; return w; }
    static void Run(int frames) { for (int i = 0; i < frames; i++) World.Step(); }
    static GameObject Make(string name, float x = 0, float y = 0)
    { var go = new GameObject(name); go.transform.position = new Vector3(x, y); return go; }
    static GameObject Prefab(string name, params Type[] types)
    { var w = World.Current; World.Current = null; var p = new GameObject(name, types); World.Current = w; return p; }

    [Fact]
    public void CameraFollowFollowsTargetFasterToMachine()
    {
        NewWorld();
        var target = Make("player", 3, 4);
        var cam = Make("cam").AddComponent<CameraFollow>();
        cam.Target = target.transform; cam.offset = new Vector3(0, 0, -10);
        // The first frame puts the camera exactly on the target plus its offset.
        Run(1);
        Assert.Equal(new Vector3(3, 4, -10), cam.transform.position);
        // Once the target is tagged Machine and moved 2 units right, the camera covers 0.16 of
        // that gap in one frame. It ends within 0.1 of the target after 20 more frames.
        target.tag = "Machine"; target.transform.position = new Vector3(5, 4);
        Run(1);
        Assert.Equal(3.16f, cam.transform.position.x, 3);
        Run(20);
        Assert.True(Vector3.Distance(cam.transform.position, new Vector3(5, 4, -10)) <= 0.1f);
    }

    [Fact]
    public void BasicScriptHitOnLayer6LeavesDeathVfxAndDies()
    {
        var w = NewWorld();
        var ball = Make("ball", 2, 1);
        ball.AddComponent<Rigidbody2D>(); ball.AddComponent<Collider2D>();
        ball.AddComponent<BasicScript>().deathVfx = Prefab("Boom");
        // After one frame the ball touching the layer-6 wall is destroyed; Unity's overloaded ==
        // reports it as null. One Boom sits where the ball was.
        var wall = Make("wall", 2.5f, 1); wall.layer = 6; wall.AddComponent<Collider2D>();
        Run(1);
        Assert.True(ball == null);
        Assert.Equal(new Vector3(2, 1), Assert.Single(w.Objects, o => o.name == "Boom").transform.position);
    }

    [Fact]
    public void EnemyAIWalksPatrolPointsInOrderFlippingItsSprite()
    {
        NewWorld();
        var enemy = Make("enemy");
        var sprite = enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<EnemyAI>().patrolPoints = new[] { Make("p0", 1, 0).transform, Make("p1", -1, 0).transform };
        // Ten frames reach p0 at x 1, so the enemy moves 0.1 per frame; ten more bring it back to
        // 0, flipped toward p1. It reaches -1 ten frames after that and turns back, so two more
        // leave it near -0.8, unflipped.
        Run(10);
        Assert.Equal(1f, enemy.transform.position.x, 3); Assert.False(sprite.flipX);
        Run(10);
        Assert.Equal(0f, enemy.transform.position.x, 3); Assert.True(sprite.flipX);
        Run(12);
        Assert.InRange(enemy.transform.position.x, -0.9f, -0.3f); Assert.False(sprite.flipX);
    }

    [Fact]
    public void PlayerMovementMovesByAxesDiagonalNormalized()
    {
        var w = NewWorld();
        var player = Make("player");
        player.AddComponent<PlayerMovement>().rb = player.AddComponent<Rigidbody2D>();
        // Both axes at 1 are normalized to (0.7071, 0.7071). Ten moving frames of 0.02 s put the
        // player at 0.7071 on each axis, a speed of 5 units per second.
        w.H = 1; w.V = 1;
        Run(11); // Update reads the axes after frame 1's FixedUpdate
        Assert.Equal(0.7071f, player.transform.position.x, 3); Assert.Equal(0.7071f, player.transform.position.y, 3);
    }

    [Fact]
    public void PlayerAimWeaponHeldDownFiresOneBulletPerShootSpeed()
    {
        var w = NewWorld();
        Make("cam").AddComponent<Camera>().gameObject.tag = "MainCamera";
        var player = Make("player"); player.AddComponent<SpriteRenderer>();
        var pistol = Make("Pistol"); pistol.transform.parent = player.transform; pistol.AddComponent<SpriteRenderer>();
        var aim = player.AddComponent<PlayerAimWeapon>();
        aim.Pistol = pistol.transform; aim.shootSpeed = 0.2f; aim.bulletSpeed = 100;
        aim.shootPoint = Make("sp", 0.5f, 0).transform; aim.shootPointLeft = Make("spl", -0.5f, 0).transform;
        aim.bullet = Prefab("Bullet", typeof(Rigidbody2D));
        // Holding the button fires on the first frame and then every 0.2 s.
        w.Mouse = new Vector3(700, 300); w.MouseHeld = true;
        Run(1);
        Assert.Single(w.Objects, o => o.name == "Bullet");
        Run(49);
        Assert.Equal(5, w.Objects.Count(o => o.name == "Bullet")); // 1 s held, shootSpeed 0.2
    }

    [Fact]
    public void PowerUpIsPowerLightsOwnMaterialOnly()
    {
        NewWorld();
        // The shared material starts at intensity 3. sr.material is the renderer's own instance,
        // set to 0, then to 10 once isPower is on, while the shared one keeps 3.
        var shared = new Material("Glow"); shared.SetFloat("_Intensity", 3);
        var sr = Make("pickup").AddComponent<SpriteRenderer>(); sr.sharedMaterial = shared;
        var power = sr.gameObject.AddComponent<PowerUp>();
        Run(1);
        Assert.Equal(0f, sr.material.GetFloat("_Intensity"));
        power.isPower = true;
        Run(1);
        Assert.Equal(10f, sr.material.GetFloat("_Intensity"));
        Assert.Equal(3f, shared.GetFloat("_Intensity"));
    }

    [Fact]
    public void RotateRectTransformRotatesDegreesPerSecond()
    {
        NewWorld();
        // At 90 degrees per second, 50 frames turn it to 90 degrees about z.
        var r = new GameObject("r", typeof(RectTransform)); r.AddComponent<RotateRectTransform>().rotationSpeed = 90;
        Run(50);
        Assert.Equal(90f, r.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void DetectLogsNearbyCollidersOnItsLayerOncePerCooldown()
    {
        NewWorld();
        // The mask 1 << 8 selects layer 8. Near (x 3) is on that layer and close enough; far (x 9)
        // is on it but too distant; other is close but on layer 0. Each window logs near exactly
        // once.
        Make("detector").AddComponent<Detect>().prefabLayer = 1 << 8;
        foreach (var (name, x, layer) in new[] { ("near", 3f, 8), ("far", 9f, 8), ("other", 1f, 0) })
        {
            var c = Make(name, x, 0); c.layer = layer; c.AddComponent<Collider2D>();
        }
        Assert.Equal(new[] { "near" }, Found(Game.Output(() => Run(50))));
        Assert.Equal(new[] { "near" }, Found(Game.Output(() => Run(100))));
    }

    /// <summary>
    /// Keeps the log lines carrying the prefix and returns the trimmed text after ': ' on each.
    /// </summary>
    static string[] Found(string log) =>
        log.Split('\n').Where(l => l.Contains("Found nearby prefab: ")).Select(l => l.Split(": ")[1].Trim()).ToArray();

    [Fact]
    public void AddForceRoomViewFliesOffOnceHitLeavesVfx()
    {
        var w = NewWorld();
        var rock = Make("rock");
        rock.AddComponent<PhotonView>().ViewID = 0;
        var rb = rock.AddComponent<Rigidbody2D>(); rock.AddComponent<Collider2D>();
        // After the hit the rock's velocity is (2, 10), and one Spark appears at the wall's x
        // between y 0.5 and 0.7. Ten frames later the velocity is unchanged, so the push happens
        // once.
        rock.AddComponent<addForce>().vfx = Prefab("Spark");
        var wall = Make("wall", 0.04f, 1); wall.AddComponent<Collider2D>();
        Run(1); // rock at (0.04, 0.2) overlaps the wall
        Assert.Equal(new Vector2(2, 10), rb.velocity);
        var spark = Assert.Single(w.Objects, o => o.name == "Spark").transform.position;
        Assert.Equal(0.04f, spark.x, 3);
        Assert.InRange(spark.y, 0.5f, 0.7f);
        Run(10);
        Assert.Equal(new Vector2(2, 10), rb.velocity);
    }

    [Fact]
    public void CheckSuitableFindsAITaggedColliderInsideItsBox()
    {
        NewWorld();
        var check = Make("spot").AddComponent<CheckSuitable>();
        // The box is 2 by 2. The untagged crate inside it does not count, and the AI-tagged robot
        // is found only after moving from x 5 to x 1.2.
        check.pv = check.gameObject.AddComponent<PhotonView>(); check.size = new Vector2(2, 2);
        var ai = Make("robot", 5, 0); ai.tag = "AI"; ai.AddComponent<Collider2D>();
        Make("crate", 0.5f, 0).AddComponent<Collider2D>();
        Run(1);
        Assert.False(check.found);
        ai.transform.position = new Vector3(1.2f, 0);
        Run(1);
        Assert.True(check.found);
    }
}
