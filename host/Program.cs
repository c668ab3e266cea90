// The host: in place of the Unity player, builds the Menu and Main scenes in code (blank placeholder
// art), loads Menu, and turns typed commands into frames of input on the Unity stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
    public static void Main(string[] args) {
        // A first argument seeds Random, so the same commands give the same run; without one the
        // generator stays unseeded.
        Host.Start(args.Length > 0 ? int.Parse(args[0]) : (int?)null);
        string line;
        while ((line = Console.ReadLine()) != null) {
            try {
                Host.Run(line);
            } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
                // A malformed command prints the command list and the loop goes on: "mouse 10"
                // lacks Y (IndexOutOfRangeException), "key Enter" names no KeyCode
                // (ArgumentException), "wait x" is no number (FormatException).
                Host.Run("help");
            }
        }
    }
}

/// <summary>
/// uiSizes is filled by UI while a scene is built and read by Covered on each click.
/// </summary>
public static class Host {
    // Sizes of UI images in pixels; a UI object's position is its centre on the screen.
    static readonly Dictionary<GameObject, Vector2> uiSizes = new Dictionary<GameObject, Vector2>();

    /// <summary>
    /// Layer names are set before any scene is built because ItemPrefab and the spawns look them up
    /// by name; Load then builds Menu at once.
    /// </summary>
    public static void Start(int? seed) {
        Engine.Reset();
        if (seed.HasValue) {
            UnityEngine.Random.InitState(seed.Value);
        }
        LayerMask.names[8] = "Item";
        LayerMask.names[9] = "Spawn";
        Engine.AddScene("Menu", BuildMenu);
        Engine.AddScene("Main", BuildMain);
        Engine.Load("Menu");
    }

    /// <summary>
    /// A well-formed mouse, click, key or wait command always advances frames; button does so only
    /// when the name matches, and look never does.
    /// </summary>
    public static void Run(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        // Invariant culture, so "1.5" parses the same under any locale.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0]) {
            case "mouse":
                var from = Input.mousePosition;
                // Five equal steps, one frame each: from (0, 0) to (100, 50) the mouse passes (20,
                // 10), (40, 20), (60, 30), (80, 40) and (100, 50), then rests one more frame.
                for (int i = 1; i <= 5; i++) {
                    Engine.SetMouse(from.x + (Number(1) - from.x) * i / 5, from.y + (Number(2) - from.y) * i / 5);
                    Engine.Frame();
                }
                Engine.Frame();
                break;
            case "click":
                Click(words.Length > 1 ? int.Parse(words[1]) : 0, null);
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                break;
            case "button":
                // The name is every later word joined by single spaces, so "button About Button"
                // finds "About Button".
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == string.Join(' ', words.Skip(1)));
                if (button == null) {
                    Console.WriteLine("no button " + string.Join(' ', words.Skip(1)));
                    break;
                }
                Engine.SetMouse(button.transform.position.x, button.transform.position.y);
                Click(0, button);
                break;
            case "wait":
                // Seconds become frames of 0.02 s, rounded up, at least one: wait 1 gives 50, wait
                // 0.05 gives 3, wait 0 gives 1; the 1e-3 keeps a quotient like 50.000004 from
                // making 51.
                for (int frames = Math.Max(1, (int)Math.Ceiling(Number(1) / Time.deltaTime - 1e-3)); frames > 0; frames--) {
                    Engine.Frame();
                }
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("commands: mouse X Y | click [B] | key NAME | button NAME | wait S | look");
                break;
        }
    }

    /// <summary>
    /// Listeners run before the press frame, and only if the button's image is enabled and
    /// uncovered; scripts then see the button go down in one frame and up in the next.
    /// </summary>
    static void Click(int mouseButton, Button button) {
        Engine.SetButton(mouseButton, true);
        if (button != null && button.image.enabled && !Covered(button.image)) {
            button.onClick.Invoke();
        }
        Engine.Frame();
        Engine.SetButton(mouseButton, false);
        Engine.Frame();
    }

    // An enabled image made after this one is drawn over it and takes the click where it covers its centre.
    static bool Covered(Image image) {
        var centre = image.transform.position;
        return Object.FindObjectsOfType<Image>().SkipWhile(i => i != image).Skip(1).Any(i => i.enabled
            && Math.Abs(i.transform.position.x - centre.x) <= uiSizes[i.gameObject].x / 2
            && Math.Abs(i.transform.position.y - centre.y) <= uiSizes[i.gameObject].y / 2);
    }

    static void Look() {
        foreach (var go in Object.FindObjectsOfType<GameObject>().Where(o => o.hideFlags != HideFlags.HideInHierarchy)) {
            var t = go.transform;
            var text = $"{go.name} | position {t.position} | rotation {t.rotation.eulerAngles}";
            // UI objects already sit at screen pixels, so adding forward gives z = 1 and passes
            // the test below; other objects go through the main camera, and z ≤ 0 or no camera
            // prints no screen position.
            var screen = go.GetComponent<Graphic>() != null ? t.position + Vector3.forward : Camera.main?.WorldToScreenPoint(t.position);
            if (screen.HasValue && screen.Value.z > 0) {
                text += $" | screen ({screen.Value.x:F0}, {screen.Value.y:F0})";
            }
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null) {
                text += $" | sprite {sprite.sprite?.name ?? "none"} alpha {sprite.color.a:F2}";
            }
            var image = go.GetComponent<Image>();
            if (image != null) {
                text += $" | image alpha {image.color.a:F2} {(image.enabled ? "enabled" : "disabled")}";
            }
            Console.WriteLine(text);
        }
        // Null after Reset, so default is shown until a script sets a cursor.
        Console.WriteLine("cursor: " + (Cursor.current?.name ?? "default"));
    }

    static Image UI(string name, float x, float y, float width, float height) {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        uiSizes[go] = new Vector2(width, height);
        return go.AddComponent<Image>();
    }

    static Button UIButton(string name, float x, float y, float width, float height) {
        var image = UI(name, x, y, width, height);
        var button = image.gameObject.AddComponent<Button>();
        button.image = image;
        return button;
    }

    /// <summary>
    /// Centre (640, 360), size 1280 by 720.
    /// </summary>
    static Image FullScreen(string name) => UI(name, Screen.width / 2, Screen.height / 2, Screen.width, Screen.height);

    /// <summary>
    /// Making order decides covering: About and Black come after both buttons, so either one, when
    /// enabled, blocks them; Candles and Title come before and never do.
    /// </summary>
    static void BuildMenu() {
        var menu = new GameObject("Menu").AddComponent<Menu>();
        menu.candles = FullScreen("Candles");
        menu.title = UI("Title", 640, 540, 800, 200);
        menu.start = UIButton("Start", 640, 320, 300, 80);
        menu.enterAbout = UIButton("About Button", 640, 200, 300, 80);
        menu.about = FullScreen("About");
        menu.black = FullScreen("Black");
        menu.start.onClick.AddListener(menu.StartGame);
        menu.enterAbout.onClick.AddListener(menu.EnterAbout);
    }

    /// <summary>
    /// Order matches the spawnAt rows: Lizard at (-3.2, -1), Salt (-3.2, 1), Poison (3.2, -1), Book
    /// (3.2, 1).
    /// </summary>
    static Item.Type[] basicTypes = { Item.Type.Lizard, Item.Type.Salt, Item.Type.Poison, Item.Type.Book };

    static BoxCollider Box(GameObject go, Vector3 position, Vector3 size) {
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// A prefab in the Item layer; the first type gives type and sound, so ("BookNewt", Book,
    /// Lizard) yields type Book, sound Book, types [Book, Lizard], and a single type leaves types
    /// empty.
    /// </summary>
    static Item ItemPrefab(string name, params Item.Type[] types) {
        var go = Engine.Prefab(name);
        go.layer = LayerMask.NameToLayer("Item");
        go.AddComponent<Rigidbody>();
        Box(go, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f));
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        var item = go.AddComponent<Item>();
        item.type = types[0];
        item.SoundEffect = types[0].ToString();
        // A combined item's prefab holds both types, so its Code is the pair's.
        item.types = types.Length > 1 ? types.ToList() : new List<Item.Type>();
        return item;
    }

    static ParticleSystem Effect(string name) => Engine.Prefab(name).AddComponent<ParticleSystem>();

    static void BuildMain() {
        var camera = new GameObject("Main Camera");
        // Euler(45, 0, 0) turns forward to (0, -0.71, 0.71), so from (0, 6, -6) the camera looks
        // at the table's centre.
        camera.transform.position = new Vector3(0, 6, -6);
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMovement>().viewAngle = 10;

        // Floor top at y = 0, table top at y = 1 to match tableHeight; the table spans -2 to 2 in
        // x and z.
        Box(new GameObject("Floor"), new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        var table = Box(new GameObject("Table"), new Vector3(0, 0.5f, 0), new Vector3(4, 1, 4));
        float[,] spawnAt = { { -3.2f, -1 }, { -3.2f, 1 }, { 3.2f, -1 }, { 3.2f, 1 } };
        for (int i = 0; i < 4; i++) {
            var spawn = new GameObject(basicTypes[i] + " Spawn") { layer = LayerMask.NameToLayer("Spawn") };
            Box(spawn, new Vector3(spawnAt[i, 0], 0.5f, spawnAt[i, 1]), Vector3.one);
            spawn.AddComponent<Spawn>().itemPrefab = ItemPrefab(basicTypes[i].ToString(), basicTypes[i]).gameObject;
        }

        // Ten fixed names and four type names: 14 clips of 1.5 s.
        var clipNames = new[] { "pickup", "Bell2", "Bell3", "Bell4", "Bell5", "GoodBell", "Exhale", "Cough",
            "Clear Throat", "Inhaling Loudly" }.Concat(basicTypes.Select(t => t.ToString()));
        var audio = Engine.Prefab("AudioManager");
        audio.AddComponent<AudioManager>().clips = clipNames.Select(n => new AudioClip(n, 1.5f)).ToArray();

        var monks = new GameObject("Monks").AddComponent<Monks>();
        monks.timeBetweenReactions = 2;
        // Five monks in a row at z = 4, 1.5 apart from x = -3 to 3, transparent at first and
        // children of Monks.
        var monkList = new[] { "Monk 1", "Monk 2", "Monk 3", "Extra Monk 1", "Extra Monk 2" }.Select((name, i) => {
            var go = new GameObject(name);
            go.transform.position = new Vector3(-3 + 1.5f * i, 1.5f, 4);
            go.transform.parent = monks.transform;
            go.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            var monk = go.AddComponent<Monk>();
            monk.transitionTime = 0.5f;
            monk.poseHoldTime = 1;
            (monk.neutral, monk.agony, monk.gasp, monk.sigh, monk.bow) = (new Sprite("Neutral"), new Sprite("Agony"),
                new Sprite("Gasp"), new Sprite("Sigh"), new Sprite("Bow"));
            return monk;
        }).ToArray();
        (monks.monk1, monks.monk2, monks.monk3, monks.extraMonk1, monks.extraMonk2) =
            (monkList[0], monkList[1], monkList[2], monkList[3], monkList[4]);

        // All five player scripts share this object, so SendMessage on it reaches each.
        var player = new GameObject("Player");
        var game = player.AddComponent<Game>();
        game.length = 5;
        game.monks = monks;
        game.openHand = new Texture2D(1, 1) { name = "Open Hand" };
        game.closedHand = new Texture2D(1, 1) { name = "Closed Hand" };
        game.audio = audio;
        var control = player.AddComponent<PlayerControl>();
        control.table = table;
        control.elevation = 0.5f;
        control.tableHeight = 1;
        control.depthLimit = 2.5f;
        control.maxVelocity = 60;
        var state = player.AddComponent<PlayerState>();
        state.combineEffect = Effect("Combine Effect");
        state.resetEffect = Effect("Reset Effect");
        var combiner = player.AddComponent<ItemCombiner>();
        combiner.BookNewt = ItemPrefab("BookNewt", Item.Type.Book, Item.Type.Lizard);
        combiner.BookPoison = ItemPrefab("BookPoison", Item.Type.Book, Item.Type.Poison);
        combiner.PoisonNewt = ItemPrefab("PoisonNewt", Item.Type.Poison, Item.Type.Lizard);
        combiner.SaltBook = ItemPrefab("SaltBook", Item.Type.Salt, Item.Type.Book);
        combiner.SaltNewt = ItemPrefab("SaltNewt", Item.Type.Salt, Item.Type.Lizard);
        combiner.SaltPoison = ItemPrefab("SaltPoison", Item.Type.Salt, Item.Type.Poison);
        player.AddComponent<Flare>();

        var spinner = new GameObject("Spinner");
        spinner.transform.position = new Vector3(0, 3, 5);
        spinner.AddComponent<SpriteRenderer>().sprite = new Sprite("Sigil");
        spinner.AddComponent<Spinner>().speed = 45;

        // Skip is made after Tutorial Black and the text images, so none of them counts as
        // covering it.
        var tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
        tutorial.black = FullScreen("Tutorial Black");
        tutorial.tutorial = new[] { UI("Tutorial 1", 640, 560, 900, 120), UI("Tutorial 2", 640, 400, 900, 120),
            UI("Tutorial 3", 640, 240, 900, 120) };
        tutorial.skip = UIButton("Skip", 1180, 60, 160, 60);
        tutorial.skip.onClick.AddListener(tutorial.Skip);
    }
}
