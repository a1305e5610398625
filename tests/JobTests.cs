/*
 * Tests the workshop and Ruby scenes end to end through the console start's own helpers. Each test
 * loads a scene with Scenes.Load, advances game time with Scenes.Hold in 0.02 s frames, and causes
 * trigger contacts by placing the helper on a target and running one frame. The static properties
 * look objects up anew with GameObject.Find on each use, since a load or restart replaces every
 * object. The tests share the engine's static scene, input axes and game time, and some swap the
 * console output or the working directory and restore them in finally, so they rely on xUnit
 * running the tests of one class one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, each through the start's own scenes, frames and trigger contacts.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the scenes are registered before every test's
    /// Load.
    /// </summary>
    public JobTests() => Scenes.Register();

    static GameManager Manager => GameObject.Find("GameManager").GetComponent<GameManager>();
    static SpawnManager Spawn => GameObject.Find("SpawnManager").GetComponent<SpawnManager>();
    static GameObject Helper => GameObject.Find("Helper");
    static GameObject Master => GameObject.Find("Master");
    /// <summary>
    /// Destroyed tools and hidden ones, such as those picked up, are left out.
    /// </summary>
    static List<GameObject> Tools => Spawn.currentTools.Where(tool => tool && tool.activeSelf).ToList();
    static string TaskText => Master.transform.GetComponentInChildren<TextMeshProUGUI>().text;
    /// <summary>
    /// The task text's index in descriptions picks the matching entry of toolMap; the result is the
    /// names of the tools that the current task lists.
    /// </summary>
    static List<string> Listed => Manager.toolMap[Manager.descriptions.IndexOf(TaskText)].Select(t => t.name).ToList();
    static string Name(GameObject tool) => tool.GetComponent<ToolCollectible>().CurrentTool;
    static string SlotSprite(int number) => Scenes.Slot(number).transform.Find("Image").GetComponent<Image>().sprite?.name;
    static string HelperSprite => Helper.GetComponent<SpriteRenderer>().sprite.name;

    static string HelperClip
    {
        get
        {
            AudioSource audio = Helper.GetComponent<AudioSource>();
            // Null when no clip is playing, so a clip that has run its length counts as none.
            return audio.isPlaying ? audio.clip.name : null;
        }
    }

    /// <summary>The helper steps onto the target, and a frame runs.</summary>
    static void Touch(GameObject target)
    {
        // At the same position the centres are 0 apart, below any sum of radii, so the single
        // frame that Hold runs for one FrameLength delivers OnTriggerEnter2D to both sides.
        Helper.transform.position = target.transform.position;
        Scenes.Hold(0, 0, Scenes.FrameLength);
    }

    /// <summary>A tool from the scene's prefabs that the task doesn't list, placed apart from the others.</summary>
    static GameObject UnlistedTool()
    {
        // The first prefab, in ToolNames order, whose name the current task does not list.
        GameObject prefab = Spawn.toolsPrefabs.First(p => !Listed.Contains(p.name));
        GameObject tool = UnityEngine.Object.Instantiate(prefab, new Vector3(0, -8, 0), prefab.transform.rotation);
        // Name() reads CurrentTool, so the clone's CurrentTool is set to the prefab's name by
        // hand.
        tool.GetComponent<ToolCollectible>().CurrentTool = prefab.name;
        return tool;
    }

    [Fact]
    public void StartShowsATaskFromTheListWithItsToolsSpawnedApart()
    {
        Scenes.Load("Workshop");

        Assert.Equal(6, Manager.descriptions.Count);
        Assert.Contains(TaskText, Manager.descriptions);
        Assert.Equal("Machine condition: 100", Manager.textScore.text);
        Assert.Equal(4, Tools.Count);
        Assert.All(Listed, name => Assert.Contains(name, Tools.Select(Name)));
        List<float> xs = Tools.Select(tool => tool.transform.position.x).OrderBy(x => x).ToList();
        // Sorted x positions are paired with their predecessors. For xs of -1, 2, 5, 9 the pairs
        // are (2, -1), (5, 2) and (9, 5), and each gap must be at least 2.
        Assert.All(xs.Skip(1).Zip(xs), pair => Assert.True(pair.First - pair.Second >= 2));
    }

    [Fact]
    public void ConditionDrainsAfterOneSecondEveryTickUntilGameOver()
    {
        Scenes.Load("Workshop");

        // Timed from the load's zero-length frame: after 49 frames (0.98 s) the score is still
        // 100, and the 50th frame, at 1.00 s, takes it to 99.
        Scenes.Hold(0, 0, 0.98f);
        Assert.Equal(100, Manager.Score);
        Scenes.Hold(0, 0, 0.02f);
        Assert.Equal(99, Manager.Score);
        // The next drop comes at 1.22 s, 0.22 s after the first, and the text in between still
        // shows 99.
        Scenes.Hold(0, 0, 0.2f);
        Assert.Equal("Machine condition: 99", Manager.textScore.text);
        Scenes.Hold(0, 0, 0.02f);
        Assert.Equal(98, Manager.Score);

        // 1077 more frames reach 22.76 s with the score at 1 and game over still hidden. The frame
        // at 22.78 s takes it to 0 and shows both game over and restart.
        Scenes.Hold(0, 0, 21.54f);
        Assert.Equal(1, Manager.Score);
        Assert.False(Manager.gameOver.gameObject.activeSelf);
        Scenes.Hold(0, 0, 0.02f);
        Assert.Equal(0, Manager.Score);
        Assert.True(Manager.isGameOver);
        Assert.True(Manager.gameOver.gameObject.activeSelf);
        Assert.True(Manager.restart.gameObject.activeSelf);
        // A further second leaves the text at 0, so the draining stops at game over.
        Scenes.Hold(0, 0, 1);
        Assert.Equal("Machine condition: 0", Manager.textScore.text);
    }

    [Fact]
    public void RestartReloadsAFreshScene()
    {
        Scenes.Load("Workshop");
        // 23 s passes the 22.78 s at which the previous test reaches game over, so the restart
        // button is shown and Restart acts.
        Scenes.Hold(0, 0, 23);
        GameManager old = Manager;

        Scenes.Restart();

        // The reload destroys the old manager, so it converts to false.
        Assert.False(old);
        Assert.Equal("Machine condition: 100", Manager.textScore.text);
        Assert.False(Manager.restart.gameObject.activeSelf);
        Assert.Equal(4, Tools.Count);
        Scenes.Hold(0, 0, 1);
        Assert.Equal(99, Manager.Score);
    }

    static void LoadWithTasks(string csv)
    {
        // A fresh temporary folder for each call, holding Doku/TextToolDescription.csv with the
        // given text.
        string folder = Directory.CreateTempSubdirectory().FullName, cwd = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(folder + "/Doku");
        File.WriteAllText(folder + "/Doku/TextToolDescription.csv", csv);
        // The working directory points at the folder only during the load. It is restored in
        // finally, also when Load throws, so later tests see the usual directory.
        Directory.SetCurrentDirectory(folder);
        try
        {
            Scenes.Load("Workshop");
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
        }
    }

    [Fact]
    public void ReadTextLowercasesNamesSkipsEmptyCellsAndThrowsOnAMissingScore()
    {
        // Tab-separated: a number, the description, then name and score pairs. The two empty cells
        // between 10 and Saw are skipped, and the names come out lowercased.
        LoadWithTasks("1\tFix it\tHammer\t10\t\t\tSaw\t5\n");

        Assert.Equal("Fix it", TaskText);
        Assert.Equal(new[] { "hammer", "saw" }, Listed);
        Assert.Equal(5, Manager.toolMap[0][1].score);
        Assert.Equal(2, Tools.Count(tool => Listed.Contains(Name(tool))));

        // Hammer without a score fails while the scene starts. The engine calls Start through
        // MethodInfo.Invoke, so the IndexOutOfRangeException arrives wrapped, as the inner
        // exception.
        Exception error = Assert.ThrowsAny<Exception>(() => LoadWithTasks("1\tFix it\tHammer\n"));
        Assert.IsType<IndexOutOfRangeException>(error.InnerException);
    }

    [Fact]
    public void HelperSpriteFollowsMoodAndMotionAndMovesInsideItsBounds()
    {
        Scenes.Load("Workshop");

        // One frame moving right shows the running sprite and plays the steps clip; one frame at
        // rest brings back the standing sprite and no clip.
        Scenes.Hold(1, 0, 0.02f);
        Assert.Equal(("spriteHelperNormalRun", "clipHelperSteps"), (HelperSprite, HelperClip));
        Scenes.Hold(0, 0, 0.02f);
        Assert.Equal(("spriteHelperNormal", null), (HelperSprite, HelperClip));
        // Score thresholds: 50 is still normal, 49 down to 30 is stressed, and 29 is terror, whose
        // sprite is the same standing and running. Each round also checks facing: a Y angle of 180
        // after a left frame and 0 after a right one.
        foreach ((int score, string standing, string running) in new[]
                 {
                     (50, "spriteHelperNormal", "spriteHelperNormalRun"),
                     (49, "spriteHelperStressed", "spriteHelperStressedRun"),
                     (30, "spriteHelperStressed", "spriteHelperStressedRun"),
                     (29, "spriteHelperTerror", "spriteHelperTerror")
                 })
        {
            Manager.Score = score;
            Scenes.Hold(0, 0, 0.02f);
            Assert.Equal(standing, HelperSprite);
            Scenes.Hold(-1, 0, 0.02f);
            Assert.Equal(running, HelperSprite);
            Assert.Equal(180, Helper.transform.localRotation.eulerAngles.y);
            Scenes.Hold(1, 0, 0.02f);
            Assert.Equal(0, Helper.transform.localRotation.eulerAngles.y);
        }
        Manager.Score = 100;

        // Picking up a tool plays clipToolPicked, which is 0.4 s long here, so it is still playing
        // 0.1 s later while walking.
        Touch(Tools[0]);
        Assert.Equal("clipToolPicked", HelperClip);
        Scenes.Hold(0, 1, 0.1f);
        Assert.Equal("clipToolPicked", HelperClip);

        // From (-6, 0) the helper walks up and left long enough to meet its bounds. The ranges
        // allow up to 0.201 past x -14 and y 6, and one frame of right and down brings it back
        // inside.
        Scenes.Hold(0, 1, 1.2f);
        Scenes.Hold(-1, 0, 3);
        Assert.InRange(Helper.transform.position.x, -14.201f, -14);
        Assert.InRange(Helper.transform.position.y, 6, 6.201f);
        Scenes.Hold(1, -1, 0.02f);
        Assert.InRange(Helper.transform.position.x, -14, -13.8f);
        Assert.InRange(Helper.transform.position.y, 5.8f, 6);
    }

    [Fact]
    public void PickingUpFillsASlotAndHidesTheToolAndAFifthIsNotHeld()
    {
        Scenes.Load("Workshop");
        List<GameObject> tools = Tools;

        // The four tools fill the four slots in touch order; the fifth, from UnlistedTool, is
        // hidden too but not held.
        tools.ForEach(Touch);
        GameObject fifth = UnlistedTool();
        Touch(fifth);

        Assert.All(tools.Append(fifth), tool => Assert.False(tool.activeSelf));
        Assert.Equal(tools.Select(tool => tool.name), Enumerable.Range(1, 4).Select(SlotSprite));
        Assert.DoesNotContain(fifth.GetComponent<ToolCollectible>(), InventoryController.instance.itemControllers);
    }

    [Fact]
    public void ReturnPutsTheToolBackAndRemoveKeepsItHidden()
    {
        Scenes.Load("Workshop");
        GameObject tool = Tools[0];
        Vector3 place = tool.transform.position;
        Touch(tool);

        // Slot 1 holds the only tool picked up.
        Scenes.Slot(1).ReturnItemToPlace();

        Assert.True(tool.activeSelf);
        Assert.Equal(place, tool.transform.position);
        Assert.Null(SlotSprite(1));

        Touch(tool);
        Assert.Equal(tool.name, SlotSprite(1));
        // After the tool is picked up again, RemoveItem empties the slot and the inventory but
        // leaves the tool hidden.
        Scenes.Slot(1).RemoveItem();

        Assert.False(tool.activeSelf);
        Assert.Null(SlotSprite(1));
        Assert.Empty(InventoryController.instance.itemControllers);
    }

    [Fact]
    public void DeliveryScoresEachToolEmptiesTheInventoryAndSetsANewTask()
    {
        Scenes.Load("Workshop");
        Manager.Score = 95;
        List<GameObject> before = Tools;
        // One listed tool and one tool the task does not list are carried to the machine.
        Touch(before.First(tool => Listed.Contains(Name(tool))));
        Touch(UnlistedTool());

        Touch(Master);

        // The listed tool's +10 stops at the maximum of 100.
        Assert.Equal(100 - 20, Manager.Score);
        Assert.Empty(InventoryController.instance.itemControllers);
        Assert.All(Enumerable.Range(1, 4), slot => Assert.Null(SlotSprite(slot)));
        // Every tool of the old task is destroyed, and four new ones are spawned for the next
        // task.
        Assert.All(before, tool => Assert.False(tool));
        Assert.Equal(4, Tools.Count);
        Assert.All(Listed, name => Assert.Contains(name, Tools.Select(Name)));
    }

    [Fact]
    public void MachinePlaysAClipAfterSevenSecondsTheFirstBelowThirty()
    {
        // Console output is captured to count Debug.Log lines, and it is restored in finally.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Eight loads: round 0 runs at score 100 and the others at 29, which gives a random
            // choice several chances to pick a different clip.
            for (int round = 0; round < 8; round++)
            {
                Scenes.Load("Workshop");
                Manager.Score = round == 0 ? 100 : 29;
                AudioSource audio = Master.GetComponent<AudioSource>();
                // Nothing plays after 6.98 s, and the frame at 7.00 s starts a clip.
                Scenes.Hold(0, 0, 6.98f);
                Assert.False(audio.isPlaying);
                Scenes.Hold(0, 0, 0.02f);
                Assert.True(audio.isPlaying);
                AudioClip[] clips = Master.GetComponent<MasterController>().clips;
                // At 100 any of the three clips may play; at 29 only the first, machineAlarm.
                Assert.Contains(audio.clip, round == 0 ? clips : clips.Take(1));
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        // Split yields one more piece than there are matches, so 8 means one "Cool sound!" per
        // round.
        Assert.Equal(8, log.ToString().Split("Cool sound!").Length - 1);
    }

    [Fact]
    public void RubyIsHurtOncePerInvincibleWindowAndHealedOnlyBelowMax()
    {
        Scenes.Load("Ruby");
        RubyController ruby = GameObject.Find("Ruby").GetComponent<RubyController>();

        // 67 frames of moving down toward Pickup2 at (0, -4) leave it in place and health at the
        // full 5.
        Scenes.Hold(0, -1, 4 / 3f);
        Assert.True(GameObject.Find("Pickup2"));
        Assert.Equal(5, ruby.health);

        // Back up, then right into the spikes at x 3: one hit, down to 4.
        Scenes.Hold(0, 1, 4 / 3f);
        Scenes.Hold(1, 0, 1);
        Assert.Equal(4, ruby.health);
        // With no input, health is still 4 after another 1.5 s but 3 after 0.6 s more, so the next
        // hit lands only after that first 1.5 s.
        Scenes.Hold(0, 0, 1.5f);
        Assert.Equal(4, ruby.health);
        Scenes.Hold(0, 0, 0.6f);
        Assert.Equal(3, ruby.health);

        // Right again to Pickup1 at (6, 0): health goes back to 4, and the pickup is gone.
        Scenes.Hold(1, 0, 1);
        Assert.Equal(4, ruby.health);
        Assert.False(GameObject.Find("Pickup1"));
    }
}
