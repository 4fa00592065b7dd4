// The host: does Unity's part for the game's scripts. It builds the scenes and prefabs as the editor would
// (blank placeholders for art), runs players A and B in their own worlds, frame by frame in step, and reads
// one command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Pathfinding;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Owns the two worlds A and B, and builds the prefabs and every scene's objects for them.
/// </summary>
public class Host
{
    /// <summary>
    /// Layer of the ghost prefab. The arena's machine detectors get it as the mask 1 &lt;&lt; 7 =
    /// 128.
    /// </summary>
    public const int GhostLayer = 7;
    public readonly World A, B;
    /// <summary>
    /// Counter behind View's IDs. BuildScene resets it on every scene load, so both worlds number a
    /// scene's viewed objects 1, 2, 3… in the same order. A view ID therefore names the same object
    /// in each world, and the Photon stub relies on that to pair copies for RPCs and serialization.
    /// These IDs stay below 1000, where instantiated IDs start.
    /// </summary>
    int views;
    /// <summary>
    /// One instance of each material, shared by every robot and chest this Host builds, prefab and
    /// scene alike.
    /// </summary>
    readonly Material aiMaterial = new Material("AI"), captureMaterial = new Material("Capture"), chestMaterial = new Material("Chest");

    public Host()
    {
        // World's static state is cleared first, so a second Host starts without the worlds,
        // prefabs or current world of an earlier one.
        World.All.Clear();
        World.Prefabs.Clear();
        World.Current = null;
        // Prefabs are built while no world is current and before either world exists.
        BuildPrefabs();
        World.SceneBuilder = BuildScene;
        A = new World("A");
        B = new World("B");
        // Every world starts on scene 0, the lobby in BuildScene, and loads it with itself
        // current.
        foreach (var w in World.All) w.Do(() => SceneManager.LoadScene(0));
        World.Step();
        World.Step();
    }

    /// <summary>
    /// First throws InvalidOperationException when no world has the name. Nothing catches it, so a
    /// command whose first word is neither wait nor a world name ends the run.
    /// </summary>
    public World this[string name] => World.All.First(w => w.Name == name);

    static void Main()
    {
        var host = new Host();
        bool quit = false;
        // The loop stops at end of input, or once Application.quitting has been raised, checked
        // before each read.
        Application.quitting += () => quit = true;
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Blank and # lines are skipped without an echo or a frame. Every other line is echoed
            // with "> ", so the output shows which command produced what follows.
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            var shown = host.Run(line);
            if (shown != null) Console.Write(shown);
        }
    }

    /// <summary>Runs one command and one frame of both worlds (wait: that many seconds of frames); returns what show prints.</summary>
    public string Run(string line)
    {
        // Splitting into at most three parts keeps the rest intact. "A type my room" gives A, type
        // and "my room", so typed text may hold spaces. A bare "wait 2" leaves rest empty.
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var rest = words.Length > 2 ? words[2] : "";
        // Reads the i-th space-separated number with the invariant culture. "keys 1 -0.5" gives 1
        // and -0.5 whatever the machine's locale.
        float Number(string text, int i) => float.Parse(text.Split(' ')[i], CultureInfo.InvariantCulture);
        if (words[0] == "wait")
        {
            // Seconds become frames by rounding seconds / Time.deltaTime, never fewer than one.
            // With a deltaTime of 0.02, "wait 1" steps 50 frames and "wait 0" still steps one.
            // wait returns before the single step that every other command takes.
            for (int i = 0; i < Math.Max(1, (int)Math.Round(Number(words[1], 0) / Time.deltaTime)); i++) World.Step();
            return null;
        }
        // Every other command runs inside w.Do with that world current. PhotonNetwork calls such
        // as load act for World.Current's client, so they must happen there.
        var w = this[words[0]];
        string shown = null;
        w.Do(() =>
        {
            switch (words[1])
            {
                // Only the first active input field in object order receives the text. With none
                // active, the command does nothing.
                case "type": var field = Live<TMP_InputField>(w).FirstOrDefault(); if (field) field.text = rest; break;
                case "press": Press(w, rest); break;
                // keys and mouse values persist from frame to frame until set again, unlike click
                // and key, which are cleared after this command's frame.
                case "keys": w.H = Number(rest, 0); w.V = Number(rest, 1); break;
                case "mouse": w.Mouse = new Vector3(Number(rest, 0), Number(rest, 1)); break;
                case "click": w.MouseDown = true; break;
                // Enum.Parse throws on a name that is not a KeyCode member.
                case "key": w.KeysDown.Add(Enum.Parse<KeyCode>(rest)); break;
                case "load": PhotonNetwork.LoadLevel(int.Parse(rest)); break;
                // show captures the screen before the step below, so it reports the state left by
                // earlier frames.
                case "show": shown = Show(w); break;
                // An unknown command is reported but still costs a frame.
                default: Console.WriteLine("unknown command: " + line); break;
            }
        });
        // Exactly one frame follows each command, so a click or key press is seen by that frame
        // alone and then reset.
        World.Step();
        w.MouseDown = false;
        w.KeysDown.Clear();
        return shown;
    }

    /// <summary>
    /// Only objects active in the hierarchy count, in the order of w.Objects. That order decides
    /// which component is "first" for type, submit and press.
    /// </summary>
    static IEnumerable<T> Live<T>(World w) => w.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);

    static void Press(World w, string name)
    {
        // submit goes to the first active input field, together with its current text. No active
        // field means nothing happens.
        if (name == "submit") { var f = Live<TMP_InputField>(w).FirstOrDefault(); f?.onSubmit?.Invoke(f.text); return; }
        var button = Live<Button>(w).FirstOrDefault(b => b.name == name);
        // A button that is disabled, inactive or missing is ignored without a message. Where names
        // repeat, such as confirm on the room and join screens, the first active one in object
        // order is pressed.
        if (button && button.interactable) button.onClick?.Invoke();
    }

    /// <summary>What the world's screen shows: scene, cameras on, visible texts and values, and the characters.</summary>
    public static string Show(World w)
    {
        // The first line gives the world name, the scene and the names of the enabled cameras on
        // active objects, separated by commas.
        var s = new StringBuilder($"{w.Name}: scene {w.Scene}, cameras on: ");
        s.AppendLine(string.Join(", ", Live<Camera>(w).Where(c => c.enabled).Select(c => c.name)));
        foreach (var o in w.Objects.Where(o => o.activeInHierarchy))
        {
            var text = o.GetComponent<TMP_Text>();
            // Texts with alpha 0 or no text are skipped. The warnings built hidden therefore
            // appear only once something raises their alpha.
            if (text && text.alpha > 0 && text.text.Length > 0) s.AppendLine($"  {o.name}: {text.text}");
            if (o.GetComponent<TMP_InputField>() is TMP_InputField f && f) s.AppendLine($"  {o.name} field: '{f.text}'");
            if (o.GetComponent<Slider>() is Slider slider && slider) s.AppendLine($"  {o.name}: {slider.value:F2}");
            // Buttons print in brackets, with (disabled) when not interactable, which is exactly
            // the case press refuses.
            if (o.GetComponent<Button>() is Button b && b) s.AppendLine($"  [{o.name}]" + (b.interactable ? "" : " (disabled)"));
            var view = o.GetComponent<PhotonView>();
            // A character line needs both a PhotonView and one of the five character behaviours.
            // Other networked objects, such as chests, machines and the manager, get none.
            if (!view || !(o.GetComponent<Player>() || o.GetComponent<GhostMovement>() || o.GetComponent<AiMovement>()
                || o.GetComponent<FightingPlayer>() || o.GetComponent<FightingEnemy>())) continue;
            // Health comes from PlayerHealth, else from AIHealthBar. Objects with neither print no
            // health part.
            var health = o.GetComponent<PlayerHealth>()?.Health ?? o.GetComponent<AIHealthBar>()?.Health;
            // The position is cut to x and y. A null Owner prints as room, the case the Photon
            // stub's IsMine gives to the room's master.
            s.AppendLine($"  {o.name} {view.ViewID} at {(Vector2)o.transform.position}" + (health is float h ? $" health {h:F2}" : "")
                + $" owner {view.Owner?.NickName ?? "room"}");
        }
        return s.ToString();
    }

    // Building blocks, as the editor would place them.
    static GameObject New(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// An alpha of 0 builds a text that show leaves out until its alpha is raised.
    /// </summary>
    static T Text<T>(string name, Transform parent, string text, float alpha = 1) where T : TMP_Text
    {
        var t = New(name, parent).AddComponent<T>();
        t.text = text;
        t.alpha = alpha;
        return t;
    }

    static Button Btn(string name, Transform parent, Action onClick, bool interactable = true)
    {
        var b = New(name, parent).AddComponent<Button>();
        b.onClick = onClick;
        b.interactable = interactable;
        return b;
    }

    /// <summary>
    /// The increment comes first, so the first view in a scene gets 1.
    /// </summary>
    PhotonView View(GameObject g)
    {
        var v = g.AddComponent<PhotonView>();
        v.ViewID = ++views;
        return v;
    }

    static Collider2D Collider(GameObject g, float radius, bool trigger = false)
    {
        var c = g.AddComponent<Collider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    static Slider Bar(string name, Transform parent)
    {
        var s = New(name, parent).AddComponent<Slider>();
        // Bars start full; the arena's experience bar is set back to 0 afterwards.
        s.value = 1;
        return s;
    }

    /// <summary>
    /// Each muzzle is turned 90 degrees about z. Muzzles built inactive are neither live nor shown
    /// until activated.
    /// </summary>
    static Transform Muzzle(string name, Transform parent, float x, float y, bool active = true)
    {
        var m = New(name, parent, x, y);
        m.transform.localRotation = Quaternion.Euler(0, 0, 90);
        m.SetActive(active);
        return m.transform;
    }

    /// <summary>
    /// The names given here are the ones other code loads prefabs by, as Arena's Resources.Load of
    /// AI and AI Bullet shows. Prefab views get no ID here; PhotonNetwork.Spawn sets one on each
    /// instance.
    /// </summary>
    void BuildPrefabs()
    {
        GameObject Bullet(string name, float damage)
        {
            var g = New(name);
            g.AddComponent<Rigidbody2D>();
            Collider(g, 0.1f, true);
            var b = g.AddComponent<Bullet>();
            b.pv = g.AddComponent<PhotonView>();
            b.damage = damage;
            return g;
        }
        GameObject regular = Bullet("Regular Bullet", 0.1f), express = Bullet("Express Bullet", 0.12f),
            slug = Bullet("Slug Bullet", 0.15f), heavy = Bullet("Heavy Bullet", 0.2f), aiBullet = Bullet("AI Bullet", 0.05f);

        var circle = New("Circle");
        circle.tag = "Player";
        var player = circle.AddComponent<Player>();
        player.pv = circle.AddComponent<PhotonView>();
        player.rb = circle.AddComponent<Rigidbody2D>();
        Collider(circle, 0.5f);
        circle.AddComponent<SpriteRenderer>();
        // Attack and PlayerHealth share the player's single PhotonView rather than adding their
        // own.
        var attack = circle.AddComponent<Attack>();
        attack.pv = player.pv;
        attack.FirePoints.Add(Muzzle("Fire Point", circle.transform, 0, 0.6f));
        attack.evol1 = Muzzle("Muzzle 1", circle.transform, -0.3f, 0.5f, false).gameObject;
        attack.evol2 = Muzzle("Muzzle 2", circle.transform, 0.3f, 0.5f, false).gameObject;
        attack.evol3 = Muzzle("Muzzle 3", circle.transform, 0, 0.8f, false).gameObject;
        (attack.RegularbulletPrefab, attack.ExpressbulletPrefab, attack.SlugbulletPrefab, attack.HeavyBulletPrefab) = (regular, express, slug, heavy);
        attack.ammoCount = 30;
        var health = circle.AddComponent<PlayerHealth>();
        health.pv = player.pv;
        health.Health = 1;
        health.regenSpeed = 0.05f;
        health.HealthBar = Bar("Health Bar", circle.transform).gameObject;
        health.Name = Text<TextMeshProUGUI>("Name", circle.transform, "");

        // On GhostLayer, which is what the machine detectors' mask of 128 selects.
        var ghost = New("Ghost1");
        ghost.layer = GhostLayer;
        var ghostMovement = ghost.AddComponent<GhostMovement>();
        ghostMovement.pv = ghost.AddComponent<PhotonView>();
        ghost.AddComponent<SpriteRenderer>();
        Collider(ghost, 0.5f);

        // The prefab robot's two patrol points are children of their own root object, at (-15, -2)
        // and (-15, 7), not of the robot.
        var points = New("AI Patrol Points");
        var patrol = new[] { New("Point 1", points.transform, -15, -2).transform, New("Point 2", points.transform, -15, 7).transform };
        Robot(New("AI"), aiBullet, patrol);

        // FightingPlayer and FightingEnemy are separate types with like-named fields, so the four
        // fields are set by reflection. Type.GetField finds only public fields; a missing one
        // returns null, and SetValue then throws a NullReferenceException.
        foreach (var (name, type) in new[] { ("Fighting Player", typeof(FightingPlayer)), ("Fighting Enemy", typeof(FightingEnemy)) })
        {
            var f = New(name);
            f.AddComponent<PhotonView>();
            f.AddComponent<Rigidbody2D>();
            f.AddComponent<Animator>();
            Collider(f, 0.5f);
            var fighter = f.AddComponent(type);
            foreach (var (field, value) in new (string, object)[] { ("pv", f.GetComponent<PhotonView>()), ("rb", f.GetComponent<Rigidbody2D>()), ("anim", f.GetComponent<Animator>()), ("moveSpeed", 5f) })
                type.GetField(field).SetValue(fighter, value);
        }

        // The arena's manager loads this as playerPrefabUI. Its two texts start empty.
        var entry = New("Player Entry");
        var item = entry.AddComponent<PlayerListItem>();
        item.text = Text<TextMeshProUGUI>("Nickname", entry.transform, "");
        item.PlayerType = Text<TextMeshProUGUI>("Role", entry.transform, "");
    }

    /// <summary>An AI robot, as the prefab and the scene's placed robots have it.</summary>
    GameObject Robot(GameObject g, GameObject bullet, Transform[] patrol)
    {
        g.tag = "AI";
        var ai = g.AddComponent<AiMovement>();
        // A placed robot already carries a numbered view from View and keeps it. The prefab gets a
        // new view without an ID.
        ai.pv = g.GetComponent<PhotonView>() ?? g.AddComponent<PhotonView>();
        g.AddComponent<Rigidbody2D>();
        Collider(g, 0.5f);
        ai.sprite = g.AddComponent<SpriteRenderer>();
        // The sprite starts with the same material that is handed over as ai.Ai; captureMaterial
        // is a separate instance.
        ai.sprite.sharedMaterial = aiMaterial;
        (ai.Ai, ai.captureMaterial, ai.BulletPrefab, ai.patrolPoints) = (aiMaterial, captureMaterial, bullet, patrol);
        ai.firePoint = Muzzle("Fire Point", g.transform, 0, 0.6f);
        g.AddComponent<AIPath>();
        g.AddComponent<AIDestinationSetter>();
        var health = g.AddComponent<AIHealthBar>();
        health.pv = ai.pv;
        health.Health = 1;
        health.HealthBar = Bar("Health Bar", g.transform).gameObject;
        return g;
    }

    /// <summary>
    /// Scene 0 is the lobby, 1 the arena and 4 the melee. Every other number builds a result screen
    /// that says YOU WIN only for 2, so 3 or any unknown number shows YOU LOSE.
    /// </summary>
    void BuildScene(int scene)
    {
        // Restarts at 0, so the first View in each newly loaded scene gets ID 1.
        views = 0;
        if (scene == 0) Lobby();
        else if (scene == 1) Arena();
        else if (scene == 4) Melee();
        else
        {
            // The result screen's objects sit at the root, and its home button calls LoadNew on
            // the GoBackToHome component.
            var home = New("Home").AddComponent<GoBackToHome>();
            Text<TextMeshProUGUI>("Result", null, scene == 2 ? "YOU WIN" : "YOU LOSE");
            Btn("home", null, home.LoadNew);
        }
    }

    void Lobby()
    {
        var g = New("Launcher");
        var launcher = g.AddComponent<Launcher>();
        var ui = g.AddComponent<UiHandler>();
        var canvas = New("Canvas").transform;
        // Each screen is a child of the canvas. A screen with a submit action also gets an input
        // named after the screen and a warning built hidden. Its buttons call the given actions
        // directly.
        GameObject Screen(string name, Action submit, params (string, Action)[] buttons)
        {
            var screen = New(name, canvas);
            if (submit != null)
            {
                // The submitted string is ignored: the action receives a call with no arguments.
                New(name + " Input", screen.transform).AddComponent<TMP_InputField>().onSubmit = _ => submit();
                Text<TextMeshProUGUI>("Warning Message", screen.transform, "At least 3 characters", 0);
            }
            foreach (var (button, click) in buttons) Btn(button, screen.transform, click);
            return screen;
        }
        // On the home screen, both submit and the connect button call OnClickConnet.
        launcher.homeScreen = Screen("Home Screen", launcher.OnClickConnet, ("connect", launcher.OnClickConnet), ("quit", launcher.Quit));
        launcher.connectedScreen = Screen("Connected Screen", null, ("create", launcher.CreateRoom), ("join", launcher.JoinRoom), ("home", launcher.HomeButton));
        launcher.RoomScreen = Screen("Room Screen", launcher.RoomNameEnter, ("back", launcher.OnClickBack));
        launcher.JoinScreen = Screen("Join Screen", launcher.JoinRoomNameEnter, ("back", launcher.OnClickBack));
        // Each confirm button also carries a text, Create or Join, so show prints it both as a
        // bracketed button and as a text line. The launcher keeps the texts, not the buttons.
        launcher.roomPress = Btn("confirm", launcher.RoomScreen.transform, launcher.RoomNameEnter).gameObject.AddComponent<TextMeshProUGUI>();
        launcher.roomPress.text = "Create";
        launcher.joinPress = Btn("confirm", launcher.JoinScreen.transform, launcher.JoinRoomNameEnter).gameObject.AddComponent<TextMeshProUGUI>();
        launcher.joinPress.text = "Join";
        // These are the input fields that Screen built under the room and join screens.
        ui.createRoom = launcher.RoomScreen.GetComponentInChildren<TMP_InputField>();
        ui.joinRoom = launcher.JoinScreen.GetComponentInChildren<TMP_InputField>();
    }

    void Arena()
    {
        // Every camera sits at z = -10. The following ones also get CameraFollow with that same
        // offset; the scene camera does not.
        Camera Cam(string name, bool follow)
        {
            var c = New(name, null, 0, 0, -10).AddComponent<Camera>();
            if (follow) c.gameObject.AddComponent<CameraFollow>().offset = new Vector3(0, 0, -10);
            return c;
        }
        var sceneCamera = Cam("Scene Camera", false);
        var playerCamera = Cam("Player Camera", true);
        var ghostCamera = Cam("Ghost Camera", true);
        var miniMapCam = Cam("MiniMap Camera", true);

        var canvas = New("Canvas").transform;
        var miniMap = New("MiniMap", canvas);
        Text<TextMeshProUGUI>("Ammo", miniMap.transform, "");
        Bar("Experience", miniMap.transform).value = 0;
        var frame = New("MiniMap Frame", miniMap.transform);
        frame.AddComponent<RawImage>();
        // Built hidden with alpha 0 under the minimap frame, so show omits it until it is raised.
        Text<TextMeshProUGUI>("Machine Warning", frame.transform, "GHOST NEARBY", 0);
        var counter = New("AI Counter", canvas);
        // The counter and its AI Count text start inactive, so show and the command helpers ignore
        // them until the counter is activated.
        counter.SetActive(false);

        // View order fixes the arena's IDs: spawner 1, Robot 1 2, Robot 2 3, Chest 1 4, Chest 2 5,
        // Machine 1 6, Machine 2 7, Manager 8. Adding or reordering viewed objects shifts them,
        // identically in both worlds.
        var spawner = New("AI Spawner");
        View(spawner);
        var aiSpawner = spawner.AddComponent<AiSpawner>();
        aiSpawner.Ai = Resources.Load<GameObject>("AI");
        aiSpawner.spawnPoints.Add(New("AI Spawn 1", null, -15, 0).transform);
        aiSpawner.spawnPoints.Add(New("AI Spawn 2", null, -15, 5).transform);
        var aiBullet = Resources.Load<GameObject>("AI Bullet");
        foreach (var (name, x, y) in new[] { ("Robot 1", 15f, 0f), ("Robot 2", 0f, 15f) })
        {
            var robot = New(name, null, x, y);
            View(robot);
            // Each placed robot patrols between points one unit above and below it, for example
            // (15, 1) and (15, -1) for Robot 1.
            Robot(robot, aiBullet, new[] { New(name + " Point 1", null, x, y + 1).transform, New(name + " Point 2", null, x, y - 1).transform });
        }
        foreach (var (name, x, y) in new[] { ("Chest 1", 4f, 0f), ("Chest 2", -4f, -4f) })
        {
            var g = New(name, null, x, y);
            View(g);
            Collider(g, 0.5f, true);
            var chest = g.AddComponent<Chest>();
            chest.sprite = g.AddComponent<SpriteRenderer>();
            chest.sprite.sharedMaterial = chestMaterial;
            chest.anim = g.AddComponent<Animator>();
        }
        foreach (var (name, x, y) in new[] { ("Machine 1", 20f, 15f), ("Machine 2", -10f, -10f) })
        {
            var g = New(name, null, x, y);
            g.tag = "Machine";
            View(g);
            // Each detector shares the minimap camera and frame, and masks only GhostLayer.
            var detector = g.AddComponent<MachineDetector>();
            (detector.miniMapCam, detector.miniMap, detector.prefabLayer) = (miniMapCam, frame, 1 << GhostLayer);
        }

        var m = New("Manager");
        var manager = m.AddComponent<Manager>();
        manager.pv = View(m);
        (manager.sceneCamera, manager.playerCamera, manager.ghostCamera, manager.miniMapCam) = (sceneCamera, playerCamera, ghostCamera, miniMapCam);
        manager.playerSpawnPoint = New("Player Spawn").transform;
        manager.ghostSpawnPoint = New("Ghost Spawn", null, 15, 3).transform;
        manager.roomName = Text<TextMeshProUGUI>("Room Name", canvas, "");
        manager.playersJoined = Text<TextMeshProUGUI>("Players Joined", canvas, "0");
        manager.text = Text<TextMeshProUGUI>("Waiting", canvas, "Waiting for the other player");
        // The start button is built disabled, so press start does nothing until something makes it
        // interactable.
        manager.startGame = Btn("start", canvas, manager.ResetTimeScale, false);
        Btn("home", canvas, manager.PressHome);
        manager.ManagerCanavas = counter;
        manager.managerAICount = Text<TextMeshProUGUI>("AI Count", counter.transform, "");
        manager.MiniMap = miniMap;
        manager.playerPrefabUI = Resources.Load<GameObject>("Player Entry");
        manager.playerListContent = New("Player List", canvas).transform;
    }

    void Melee()
    {
        // The melee scene has no views of its own. Its fighters come from the two reflection-built
        // prefabs, with spawn points at (-3, 0) and (3, 0).
        var fighting = New("Fighting Manager").AddComponent<FightingManager>();
        fighting.player = Resources.Load<GameObject>("Fighting Player");
        fighting.enemy = Resources.Load<GameObject>("Fighting Enemy");
        fighting.playerSpawnPoint = New("Player Spawn", null, -3, 0).transform;
        fighting.EnemySpawnPoint = New("Enemy Spawn", null, 3, 0).transform;
    }
}
