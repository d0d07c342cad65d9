// The engine's part, and no more: the scenes in build order (0 intro, 1 menu, 2 test), built as the
// editor's scenes hold them, the frame loop, and a player's input, one command a line:
//   Type.Method [argument]  a button: that public method of the loaded scene's component of that type
//   toggle NAME on|off      sets that Toggle
//   swipe LIST ITEM         the scroll snap holding list LIST selects its child ITEM
//   wait SECONDS            runs the frame loop in steps of 0.02 s
//   touch NAME [OTHER]      NAME touches OTHER (default: the Player), as the physics engine reports it
// After each command it prints the screen. End of input ends the program.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Drives the game without Unity. Main feeds each input line to Run, and Run passes it to one
/// command method. Each scene builder makes the objects and sets the serialized fields of the
/// game's scripts by reflection. Scenes are built only when SceneManager.LoadScene names them.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Console.Write(Boot());
        // ReadLine gives null only at end of input, so an empty line still counts as a command.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // When a command throws, the error is printed with its line and the screen is not
            // drawn for it. Because Click invokes with DoNotWrapExceptions, the game's own
            // exception message appears rather than a reflection wrapper's. The loop then reads
            // the next line.
            try { Console.Write(Run(line)); }
            catch (Exception e) { Console.WriteLine(line + ": " + e.Message); }
        }
    }

    /// <summary>Loads scene 0, enters the intro's animator state, and runs the first frame.</summary>
    public static string Boot()
    {
        // The array's order is the build index that Application.loadedLevel refers to, and Show
        // uses it to name the scene; LoadScene looks the scene up by its name.
        Engine.scenes = new (string, Action)[] { ("intro", Intro), ("menu", MenuScene), ("test", Level) };
        SceneManager.LoadScene("intro");
        // Find searches only the loaded scene, so this must follow LoadScene. The animator here
        // plays nothing, so OnStateEnter of its behaviours is raised by hand, once.
        GameObject.Find("Intro").GetComponent<Animator>().EnterState();
        // A frame with no time passed runs Start on every behaviour. Show then prints whatever
        // scene is loaded by then.
        Engine.Step(0);
        return Show();
    }

    /// <summary>Carries out one command, then draws the next frame, with no time passed, and returns it.</summary>
    public static string Run(string line)
    {
        // Runs of spaces give no empty words. A blank line gives no words, so it only steps a
        // frame and redraws.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing argument, as in "toggle MusicToggle", throws an IndexOutOfRangeException, and
        // an unreadable number for wait throws a FormatException; Main reports both. Any toggle
        // state but "on" means off.
        string said = words.Length == 0 ? "" : words[0] switch
        {
            "toggle" => Toggle(words[1], words[2] == "on"),
            "swipe" => Swipe(words[1], words[2]),
            "wait" => Wait(float.Parse(words[1], CultureInfo.InvariantCulture)),
            "touch" => Touch(words[1], words.Length > 2 ? words[2] : "Player"),
            _ => Click(words[0], words.Length > 1 ? words[1] : null),
        };
        // With dt 0, behaviours made active by the command get Start, Update sees a zero
        // deltaTime, coroutines with no wait resume, and destroyed objects go before the screen is
        // drawn.
        Engine.Step(0);
        return said + Show();
    }

    static string Click(string button, string argument)
    {
        string[] parts = button.Split('.');
        // A type is looked up by full name in the assembly that holds GameManager. Only a global
        // type can be reached: "A.B.C" splits into three parts and gives no type.
        var type = parts.Length == 2 ? typeof(GameManager).Assembly.GetType(parts[0]) : null;
        // This is the first active component of that type in the scene, taking parents before
        // children.
        var target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        // GetMethod by name alone sees only public methods. A name with overloads throws an
        // AmbiguousMatchException, which Main prints.
        var method = target?.GetType().GetMethod(parts[1]);
        if (method == null) return "no button " + button + " here\n";
        // Every parameter gets the same single argument, converted to its type; a method with no
        // parameters ignores it. With no argument, a value-type parameter makes ChangeType throw,
        // while a string parameter gets null.
        var arguments = method.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture));
        method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments.ToArray(), null);
        return "";
    }

    static string Toggle(string name, bool on)
    {
        // Find skips inactive objects, so a toggle inside a hidden panel reports as absent. The
        // Toggle here has no change event, so game code sees the new state only where it reads
        // isOn.
        var toggle = GameObject.Find(name)?.GetComponent<Toggle>();
        if (toggle == null) return "no toggle " + name + " here\n";
        toggle.isOn = on;
        return "";
    }

    static string Swipe(string list, string item)
    {
        // LIST names the list object itself, and the snap sits on its parent, as MenuScene
        // arranges them.
        var snap = GameObject.Find(list)?.transform.parent?.GetComponent<HorizontalScrollSnap>();
        return snap != null && snap.Swipe(item) ? "" : "no item " + item + " in a list " + list + " here\n";
    }

    static string Wait(float seconds)
    {
        // The number of steps is seconds / 0.02 rounded: "wait 1" runs 50 frames and "wait 0.5"
        // runs 25. A negative time runs none.
        for (int i = 0; i < Math.Round(seconds / 0.02); i++) Engine.Step(0.02f);
        return "";
    }

    static string Touch(string name, string other)
    {
        GameObject touching = GameObject.Find(name), touched = GameObject.Find(other);
        // When both names are missing, only the first is named.
        if (touching == null || touched == null) return "no " + (touching == null ? name : other) + " here\n";
        Engine.Touch(touching, touched);
        return "";
    }

    /// <summary>Each active object under its parent, with a Text's text, a Toggle's state, a Button's state and where a moving object is.</summary>
    static string Show()
    {
        // Roots print in the order they were made, each followed by its active children.
        var screen = new StringBuilder("== " + Engine.scenes[Application.loadedLevel].name + " ==\n");
        foreach (var root in Engine.roots) Show(root, "", screen);
        return screen.ToString();
    }

    static void Show(GameObject shown, string indent, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, just as GameObject.Find skips it.
        if (!shown.activeSelf) return;
        screen.Append(indent).Append(shown.name);
        if (shown.GetComponent<Text>() is Text text) screen.Append(" \"").Append(text.text?.Replace("\n", "\\n")).Append('"');
        if (shown.GetComponent<Toggle>() is Toggle toggle) screen.Append(toggle.isOn ? " [on]" : " [off]");
        if (shown.GetComponent<Button>() is Button button) screen.Append(button.interactable ? " [button]" : " [button, disabled]");
        // Pages is set only by the snap's Init, so it reads 0 until the game calls that.
        if (shown.GetComponent<HorizontalScrollSnap>() is HorizontalScrollSnap snap) screen.Append(" (").Append(snap.pages).Append(" pages)");
        // An object counts as moving when its first MonoBehaviour declares a non-public instance
        // FixedUpdate; a public one is not matched by these flags.
        if (shown.GetComponent<MonoBehaviour>()?.GetType().GetMethod("FixedUpdate", BindingFlags.Instance | BindingFlags.NonPublic) != null)
            screen.Append(" at ").Append(shown.transform.position);
        screen.AppendLine();
        foreach (Transform child in shown.transform) Show(child.gameObject, indent + "  ", screen);
    }

    static GameObject Make(string name, Transform parent = null, bool active = true, string tag = "Untagged")
    {
        // Tags are plain strings here, and the game's scripts compare them, for example "Coin" and
        // "Enemy" in Player.
        var made = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            made.transform.parent = parent;
            // The engine here keeps only world positions, so a child starts where its parent is at
            // the time it is made.
            made.transform.position = parent.position;
        }
        // The object is deactivated only after it is linked, so a hidden child still belongs to
        // its parent and appears once the child is activated.
        made.SetActive(active);
        return made;
    }

    static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component, new() =>
        Make(name, parent, active).AddComponent<T>();

    /// <summary>Sets a serialized field, a private one too, as Unity's serializer does.</summary>
    static T Set<T>(object script, string field, T value)
    {
        // GetField does not see a base class's private fields, so one of those gives null and a
        // NullReferenceException. A value of the wrong type throws an ArgumentException. The value
        // is returned so calls can chain.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        return value;
    }

    static void Intro() => Make<Animator>("Intro").behaviours.Add(new IntroChangeScene());

    static void MenuScene()
    {
        var canvas = Make("Canvas").transform;
        var menu = Make<Menu>("Menu", canvas);
        menu.gameObject.AddComponent<AudioSource>();
        menu.CasePrice = 100;
        Set(menu, "crateSoundBlue", new AudioClip { name = "crate_blue" });
        Set(menu, "crateSoundPurple", new AudioClip { name = "crate_purple" });
        Set(menu, "crateSoundRed", new AudioClip { name = "crate_red" });

        // The skin item prefab: an Image, and a Toggle whose graphic is its icon's Image.
        var item = Make<Image>("SkinItem").gameObject;
        item.AddComponent<Toggle>().targetGraphic = Make<Image>("Icon", item.transform);
        // Taking the item out of the roots keeps it out of Show and Find; each list gets a copy of
        // it.
        Engine.MakePrefab(item);
        Set(menu, "_skinListPrefab", item);
        // Each tuple gives Menu's list field, the list object's name, Menu's dropdown field and
        // the name of the list's one item.
        foreach (var (list, name, dropdown, defaultItem) in new[] {
            ("_framesList", "FramesList", "_frameDropdown", "bike.frame.default"),
            ("_wheelsList", "WheelsList", "_wheelDropdown", "bike.wheel.default"),
            ("_bracersList", "BracersList", "_bracersDropdown", "char.bracers.default") })
        {
            // "FramesList" gives a snap object "FramesSnap" and, below, a dropdown
            // "FramesDropdown".
            var snap = Make<HorizontalScrollSnap>(name.Replace("List", "Snap"), canvas);
            // The snap's Init and Swipe write the chosen item into the ScrollSnap on the same
            // object, so both components must be there.
            snap.gameObject.AddComponent<ScrollSnap>();
            // The list object is made a child of the snap object, which is the parent that Swipe
            // looks up.
            snap.content = Set(menu, list, Make(name, snap.transform)).transform;
            // The copy would be named "SkinItem(Clone)". It is renamed so that Swipe and the
            // snap's Init see the item's name, and its Toggle's targetGraphic points to the copy's
            // own Icon.
            UnityEngine.Object.Instantiate(item, snap.content, false).name = defaultItem;
            Set(menu, dropdown, Make<Dropdown>(name.Replace("List", "Dropdown"), canvas));
        }

        var settings = Make("Settings", canvas).transform;
        Set(menu, "MusicToggle", Make<Toggle>("MusicToggle", settings).gameObject);
        Set(menu, "ShadersToggle", Make<Toggle>("ShadersToggle", settings).gameObject);
        // Set returns the Text it stored, so its label can be set in the same line.
        Set(menu, "lowGraphicsButton", Make<Text>("LowGraphics", settings)).text = "LOW GRAPHICS";
        Set(menu, "medGraphicsButton", Make<Text>("MediumGraphics", settings)).text = "MEDIUM GRAPHICS";
        Set(menu, "highGraphicsButton", Make<Text>("HighGraphics", settings)).text = "HIGH GRAPHICS";

        var shop = Make("Shop", canvas).transform;
        Set(menu, "CoinCountLabel", Make<Text>("CoinCountLabel", shop));
        Set(menu, "OpenCrateButton", new[] { Make<Button>("OpenCrateButton", shop).gameObject });
        // The window starts hidden, so it and all of its children are missing from the screen and
        // from Find until it is activated.
        var window = Set(menu, "OpenCrateWindow", Make("OpenCrateWindow", shop, false)).transform;
        Set(menu, "_CrateFade", Make<RawImage>("CrateFade", window));
        Set(menu, "OpenCrateName", Make<Text>("OpenCrateName", window).gameObject);
        Set(menu, "OpenCrateIcon", Make<Image>("OpenCrateIcon", window).gameObject);
        Set(menu, "DupeIcon", Make<Image>("DupeIcon", window).gameObject);

        Set(menu, "RewardedButton", Make<Button>("RewardedButton", canvas, false).gameObject);
        Set(menu, "RewardedIcon", Make<Image>("RewardedIcon", canvas, false).gameObject);
        var notification = Set(menu, "_notificationPanel", Make("NotificationPanel", canvas, false)).transform;
        Set(menu, "_notificationImage", Make<Image>("NotificationImage", notification));
        Set(menu, "_notificationText", Make<Text>("NotificationText", notification));
    }

    static void Level()
    {
        var canvas = Make("Canvas").transform;
        // The object must be named GameManager, because Player finds it with GameObject.Find by
        // that name.
        var manager = Make<GameManager>("GameManager");
        Set(manager, "MetersScoreUiText", Make<Text>("Score", canvas));
        Set(manager, "ButtonMenu", Make<Button>("ButtonMenu", canvas).gameObject);
        var pause = Set(manager, "ButtonPause", Make<Button>("ButtonPause", canvas).gameObject).transform;
        Set(manager, "PauseImage", Make<Image>("PauseImage", pause).gameObject);
        Set(manager, "ResumeImage", Make<Image>("ResumeImage", pause).gameObject);
        Set(manager, "ShareTemp", Make<Button>("ButtonShare", canvas).gameObject);
        var coin = Set(manager, "CoinIcon", Make<Animator>("CoinIcon", canvas, false).gameObject).transform;
        Set(manager, "CoinText", Make<Text>("CoinText", coin).gameObject);
        var fail = Set(manager, "FailMenu", Make("FailMenu", canvas, false)).transform;
        Set(manager, "FailMenuText", Make<Text>("FailMenuText", fail));
        Set(manager, "DoubleCoinButton", Make<Button>("DoubleCoinButton", fail, false).gameObject);
        // The prefab itself stays out of the scene. GamePrefab receives the asset, not the copy
        // that is made next.
        var prefab = Set(manager, "GamePrefab", GamePrefab());
        // The copy is named "GamePrefab(Clone)". Its EnemyRemoveCollider._player points to the
        // copy's Player, because Instantiate maps references within the hierarchy.
        manager._Player = UnityEngine.Object.Instantiate(prefab).transform.Find("Player").gameObject;
    }

    /// <summary>The Player, the EnemyRemove trigger that follows it, and road pieces in a row.</summary>
    static GameObject GamePrefab()
    {
        var prefab = Make("GamePrefab");
        var player = Make("Player", prefab.transform);
        player.AddComponent<Player>();
        player.AddComponent<Collider>();
        var remove = Make("EnemyRemove", prefab.transform, tag: "EnemyRemove");
        // As a trigger, EnemyRemove makes a touch raise OnTriggerEnter rather than
        // OnCollisionEnter.
        remove.AddComponent<Collider>().isTrigger = true;
        Set(remove.AddComponent<EnemyRemoveCollider>(), "_player", player);
        // The eight pieces stand at z = 0, 20, and so on up to 140.
        for (int i = 0; i < 8; i++) RoadPiece(prefab.transform, i);
        Engine.MakePrefab(prefab);
        return prefab;
    }

    /// <summary>A road piece with every child that CoinSpawner reads, each hidden until a roll shows it.</summary>
    static void RoadPiece(Transform parent, int index)
    {
        var piece = Make<CoinSpawner>("Road" + index, parent);
        // This is set before any children are made, so Road3's children all start at z = 60.
        piece.transform.position = new Vector3(0, 0, 20 * index);
        // Road0 and Road1 get false, and Road2 through Road7 get true.
        piece.isSpawned = index >= 2;
        GameObject Hidden(string name, Transform under, string tag = "Untagged") => Make(name, under, false, tag);
        GameObject Obstacle(string name)
        {
            // The Enemy tag and a collider that is not a trigger make a touch with the Player
            // reach Player.OnCollisionEnter, which ends the run.
            var obstacle = Set(piece, name, Hidden(name, piece.transform, "Enemy"));
            obstacle.AddComponent<Collider>();
            return obstacle;
        }

        foreach (var name in new[] { "RoadMain", "RoadCross", "Fonar1", "Fonar2" }) Set(piece, name, Hidden(name, piece.transform));
        var rail = Set(piece, "RoadRail", Hidden("RoadRail", piece.transform));
        rail.AddComponent<Collider>();
        rail.AddComponent<EnemySetActiveAfterCollide>();
        Set(piece, "Signs", new[] { Hidden("Sign1", piece.transform), Hidden("Sign2", piece.transform) });
        Set(piece, "CoinSpawnPoints", Enumerable.Range(1, 3).Select(i =>
        {
            // All three coins share the name "Coin", so "touch Coin" reaches the first active one.
            // The Coin tag and trigger collider lead to Player.OnTriggerEnter.
            var coin = Hidden("Coin", piece.transform, "Coin");
            coin.AddComponent<Collider>().isTrigger = true;
            return coin.transform;
        }).ToArray());
        Obstacle("ShlagbaumLeft");
        Obstacle("ShlagbaumRight");
        foreach (var name in new[] { "EnemyRight", "EnemyLeft" }) Obstacle(name).AddComponent<Enemy>();
        foreach (var name in new[] { "BikerRight", "BikerLeft" })
        {
            var biker = Obstacle(name);
            var enemy = biker.AddComponent<Enemy>();
            Set(enemy, "isBicycle", true);
            foreach (var part in new[] { "WheelsFront", "WheelsBack", "Frame" })
                Set(enemy, part, new[] { Hidden(part + "1", biker.transform), Hidden(part + "2", biker.transform) });
        }
        foreach (var side in new[] { "HouseLeft", "HouseRight" })
        {
            // The group, for example HousesLeft, stays active, but the field receives only its
            // three hidden houses, HouseLeft1 to HouseLeft3.
            var houses = Make(side.Replace("House", "Houses"), piece.transform).transform;
            Set(piece, side, Enumerable.Range(1, 3).Select(i => Hidden(side + i, houses)).ToArray());
        }
    }
}
