/*
 * Runs a game's scenes at the console. Main registers two scene builders by name and loads the one
 * named by the first argument, or Workshop when none is given. It then reads commands from
 * standard input until the input ends. Each accepted command drives frames through Engine.Frame:
 * it holds the Horizontal and Vertical axes for a number of fixed-length frames, acts on an
 * inventory slot, or presses the restart button. Show then prints a snapshot of time, score, task,
 * helper, tools and slots, or Ruby's health and pickups. Register has to run before Load, because
 * LoadScene looks the builder up in SceneManager.scenes; the tests drive the scenes through the
 * same public Register, Load, Hold, Slot and Restart.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It builds the scenes, plays them in frames from typed commands
/// and prints what the screen would show. The art is blank placeholders with names.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One frame of game time in seconds for Hold, so holding for one second runs 50 frames; the
    /// tests advance time in multiples of it.
    /// </summary>
    public const float FrameLength = 0.02f;

    /// <summary>In the order of SpawnManager.createDict.</summary>
    static readonly string[] ToolNames =
    {
        "apple", "bolts", "cat", "chisel", "clamps", "drill", "file", "glue", "hammer", "knife", "nail", "nuts",
        "oil", "pliers", "pocketcalculator", "saw", "screw", "screwdriver", "solderingiron", "tapemeasure", "wrench"
    };

    /// <summary>
    /// Builders are stored under their scene names, and assigning through the indexer overwrites,
    /// so calling this again (as each test instance does) is harmless. Loading a name not
    /// registered here fails at the dictionary lookup.
    /// </summary>
    public static void Register()
    {
        SceneManager.scenes["Workshop"] = Workshop;
        SceneManager.scenes["Ruby"] = Ruby;
    }

    /// <summary>Loads the scene and runs its first frame, in which every Start runs.</summary>
    public static void Load(string name)
    {
        SceneManager.LoadScene(name);
        // A zero-length frame: Start runs on each active behaviour not yet started, followed by
        // trigger messages and one Update with deltaTime 0. A load does not reset Time.time, so
        // game time keeps counting across loads.
        Engine.Frame(0);
    }

    static GameObject At(string name, float x, float y)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, 0);
        return gameObject;
    }

    static void Workshop()
    {
        GameObject manager = new GameObject("GameManager");
        GameManager gameManager = manager.AddComponent<GameManager>();
        // The score and game-over texts and the restart button are children of the manager's
        // object; Show and Restart read them through these fields.
        gameManager.textScore = new GameObject("Score", manager).AddComponent<TextMeshProUGUI>();
        gameManager.gameOver = new GameObject("GameOver", manager).AddComponent<TextMeshProUGUI>();
        // Both start hidden: Show reports their activeSelf, and Restart does nothing until the
        // button is shown.
        gameManager.gameOver.gameObject.SetActive(false);
        gameManager.restart = new GameObject("Restart", manager).AddComponent<Button>();
        gameManager.restart.gameObject.SetActive(false);

        // Prefabs lie under an inactive holder, so nothing of them acts or shows until instantiated.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // One prefab per entry of ToolNames, in that order, each with a sprite of the same name, a
        // collider of the default 0.5 radius and a ToolCollectible. The prefabs themselves are
        // active (only their holder is not), so a clone made by Instantiate as a root is active at
        // once.
        new GameObject("SpawnManager").AddComponent<SpawnManager>().toolsPrefabs = ToolNames.Select(name =>
        {
            GameObject tool = new GameObject(name, prefabs);
            tool.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
            tool.AddComponent<Collider2D>();
            tool.AddComponent<ToolCollectible>();
            return tool;
        }).ToArray();

        GameObject inventory = new GameObject("invCanvas");
        inventory.AddComponent<Canvas>();
        inventory.AddComponent<InventoryController>();
        GameObject panel = new GameObject("InventoryPanel", inventory);
        // Slot1 to Slot4, each with an Image child: Slot and Show find them by these exact names.
        for (int i = 1; i <= 4; i++)
        {
            GameObject slot = new GameObject("Slot" + i, panel);
            slot.AddComponent<ItemSlotController>();
            new GameObject("Image", slot).AddComponent<Image>();
        }

        // The machine stands left of the spawn area (x -2..11, y -5..5), so only the helper reaches it.
        GameObject master = At("Master", -11, 0);
        master.AddComponent<MasterController>().clips = new[]
        {
            new AudioClip("machineAlarm", 2), new AudioClip("machineHum", 2), new AudioClip("machineClank", 2)
        };
        master.AddComponent<SpriteRenderer>();
        master.AddComponent<AudioSource>();
        // A radius of 1 against the helper's 0.5 means contact begins when their centres are less
        // than 1.5 apart.
        master.AddComponent<Collider2D>().radius = 1;
        // The text sits on this child rather than on Master itself, which is why Show reads it
        // with GetComponentInChildren.
        GameObject message = new GameObject("MessageCanvas", master);
        message.AddComponent<Canvas>();
        message.AddComponent<TextMeshProUGUI>();

        GameObject helper = At("Helper", -6, 0);
        PlayerController player = helper.AddComponent<PlayerController>();
        // Fills each non-public instance field of PlayerController marked SerializeField. A Sprite
        // field gets a sprite named after the field; any other such field gets a 0.4 s AudioClip
        // named after it. The sprite and clip names printed and tested, such as
        // spriteHelperNormalRun, are therefore the field names.
        foreach (FieldInfo field in typeof(PlayerController).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                     .Where(f => f.IsDefined(typeof(SerializeField))))
        {
            field.SetValue(player, field.FieldType == typeof(Sprite) ? new Sprite(field.Name) : new AudioClip(field.Name, 0.4f));
        }
        helper.AddComponent<SpriteRenderer>();
        helper.AddComponent<AudioSource>();
        helper.AddComponent<Collider2D>();
    }

    static void Ruby()
    {
        // Ruby starts at the origin. With default radii of 0.5, contact needs centres less than 1
        // apart, so the spikes at x 3 and the pickups at (6, 0) and (0, -4) are reached only by
        // moving.
        GameObject ruby = new GameObject("Ruby");
        ruby.AddComponent<RubyController>();
        ruby.AddComponent<Rigidbody2D>();
        ruby.AddComponent<Collider2D>();
        At("Spikes", 3, 0).AddComponent<Spikes>().gameObject.AddComponent<Collider2D>();
        foreach ((string name, float x, float y) in new[] { ("Pickup1", 6f, 0f), ("Pickup2", 0f, -4f) })
        {
            GameObject pickup = At(name, x, y);
            pickup.AddComponent<HealthCollectible>();
            pickup.AddComponent<Collider2D>();
        }
    }

    /// <summary>Holds the axes for that many seconds in frames of FrameLength, then lets go.</summary>
    public static void Hold(float horizontal, float vertical, float seconds)
    {
        Input.axes["Horizontal"] = horizontal;
        Input.axes["Vertical"] = vertical;
        // The frame count is seconds / FrameLength rounded to the nearest integer: 0.98 s gives 49
        // frames, and 4/3 s gives 66.67, hence 67. Math.Round sends exact halves to the even
        // neighbour.
        for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
        {
            Engine.Frame(FrameLength);
        }
        // Both axes are released after the frames, so the next command starts from rest.
        Input.axes["Horizontal"] = Input.axes["Vertical"] = 0;
    }

    /// <summary>
    /// Works only in the Workshop scene, where InventoryPanel exists; Main checks the scene before
    /// calling it.
    /// </summary>
    public static ItemSlotController Slot(int number) =>
        GameObject.Find("InventoryPanel").transform.Find("Slot" + number).GetComponent<ItemSlotController>();

    /// <summary>The restart button: it calls restartGame, only while it is shown.</summary>
    public static void Restart()
    {
        // The Ruby scene has no GameManager, so the lookup gives null and the condition below is
        // false.
        GameManager gameManager = GameObject.Find("GameManager")?.GetComponent<GameManager>();
        if (gameManager && gameManager.restart.gameObject.activeSelf)
        {
            gameManager.restartGame();
            // A zero-length frame lets any behaviour not yet started run Start before Show prints,
            // without advancing game time.
            Engine.Frame(0);
        }
    }

    /// <summary>
    /// Invariant culture with two decimals, for example (-6.00, 0.00), whatever the machine's
    /// locale.
    /// </summary>
    static string Position(Component component) =>
        string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})",
            component.transform.position.x, component.transform.position.y);

    static void Show()
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00}", Time.time));
        if (SceneManager.GetActiveScene().name == "Ruby")
        {
            RubyController ruby = GameObject.Find("Ruby").GetComponent<RubyController>();
            // Find sees only active objects of the loaded scene, so a destroyed or hidden pickup
            // is not counted.
            Console.WriteLine($"Ruby at {Position(ruby)}, health {ruby.health}/{ruby.maxHealth}, pickups left: " +
                              new[] { "Pickup1", "Pickup2" }.Count(name => GameObject.Find(name)));
            return;
        }

        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Console.WriteLine($"{gameManager.textScore.text} | game over shown: {gameManager.gameOver.gameObject.activeSelf}" +
                          $" | restart shown: {gameManager.restart.gameObject.activeSelf}");
        GameObject master = GameObject.Find("Master");
        Color colour = master.GetComponent<SpriteRenderer>().color;
        Console.WriteLine($"task: {master.transform.GetComponentInChildren<TextMeshProUGUI>().text} | colour {colour.r} {colour.g} {colour.b}");
        GameObject helper = GameObject.Find("Helper");
        AudioSource audio = helper.GetComponent<AudioSource>();
        // Facing reads as left exactly when the Y Euler angle is 180, and the clip is named only
        // while the AudioSource is still playing.
        Console.WriteLine($"helper at {Position(helper.transform)}, sprite {helper.GetComponent<SpriteRenderer>().sprite.name}, " +
                          $"facing {(helper.transform.localRotation.eulerAngles.y == 180 ? "left" : "right")}, " +
                          $"clip {(audio.isPlaying ? audio.clip.name : "none")}");
        // Tools that are destroyed (false under the implicit bool) or hidden, such as picked-up
        // ones, are left out.
        Console.WriteLine("tools: " + string.Join(", ", GameObject.Find("SpawnManager").GetComponent<SpawnManager>()
            .currentTools.Where(tool => tool && tool.activeSelf).Select(tool => tool.name + " " + Position(tool.transform))));
        Console.WriteLine("slots: " + string.Join(", ", Enumerable.Range(1, 4)
            .Select(i => Slot(i).transform.Find("Image").GetComponent<Image>().sprite?.name ?? "empty")));
    }

    static void Main(string[] args)
    {
        Register();
        // With no argument the Workshop scene runs; an unknown name prints the usage and ends.
        string scene = args.Length > 0 ? args[0] : "Workshop";
        if (!SceneManager.scenes.ContainsKey(scene))
        {
            Console.WriteLine("usage: dotnet run --project example [-- Workshop|Ruby]");
            return;
        }
        Load(scene);
        Show();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The words after the first are parsed with the invariant culture, so a dot is the
            // decimal point. A word that is not a number becomes NaN, so "hold 1 x 2" fails the
            // hold check.
            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture,
                out float number) ? number : float.NaN).ToArray();
            // A slot command needs exactly one number equal to 1, 2, 3 or 4, and only in Workshop,
            // so 2.5 or 5 fall through to the usage. The length check comes first, so numbers[0]
            // exists when it is read. scene is the command-line name, which restart does not
            // change.
            bool slot = words.Length == 2 && numbers[0] is 1 or 2 or 3 or 4 && scene == "Workshop";
            // hold takes exactly three numbers: horizontal, vertical and seconds. For example,
            // "hold -1 0 0.5" holds left for 25 frames.
            if (words.Length == 4 && words[0] == "hold" && !numbers.Any(float.IsNaN))
            {
                Hold(numbers[0], numbers[1], numbers[2]);
            }
            else if (slot && words[0] == "return")
            {
                Slot((int)numbers[0]).ReturnItemToPlace();
            }
            else if (slot && words[0] == "remove")
            {
                Slot((int)numbers[0]).RemoveItem();
            }
            else if (line.Trim() == "restart")
            {
                Restart();
            }
            else
            {
                Console.WriteLine("usage: hold H V SECONDS | return N | remove N (slot 1-4) | restart (while shown)");
                // A rejected command skips Show, so only the usage is printed.
                continue;
            }
            Show();
        }
    }
}
