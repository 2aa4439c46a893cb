/*
 * Starts the example game with Program.StartGame in the constructor for every test, as xUnit
 * builds a new instance per test. Each test then drives the developer console by typing lines with
 * Program.Type and pressing keys with Program.Press. The tests check the text each line returns,
 * the objects and settings it changes, and the log types gathered through
 * Application.logMessageReceived. Suggestions and PressShifted step frames by hand with
 * EngineLoop.Frame. Dispose unsubscribes the recorder and resets the culture that one test
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Interstellar.Console;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The developer console in the example's scene, typed into as a user types: text into the input,
/// Enter for a frame.
/// </summary>
public class ConsoleTests : IDisposable
{
    /// <summary>
    /// Each log type raised during the test, in order. The error test compares this list against
    /// exactly one Error per wrong line.
    /// </summary>
    readonly List<LogType> logTypes = new List<LogType>();
    readonly GameObject player;

    public ConsoleTests()
    {
        Program.StartGame();
        player = GameObject.Find("Player");
        // Subscribing after StartGame keeps any messages logged during start-up out of logTypes.
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        // RegisteredCommandsTakeTheirArguments switches to de-DE, so the culture is put back here
        // for what runs afterwards.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    void Record(string condition, string stackTrace, LogType type)
    {
        logTypes.Add(type);
    }

    static string Type(string line)
    {
        return Program.Type(line);
    }

    /// <summary>
    /// The console's first child, whose activeSelf tells whether the console is shown. Its own
    /// first child holds the output text.
    /// </summary>
    static GameObject Panel => GameObject.Find("Console").transform.GetChild(0).gameObject;

    [Fact]
    public void RegisteredCommandsTakeTheirArguments()
    {
        Assert.Equal("hi\nhi\nhi\n", Type("Repeat 3 hi"));
        Assert.Equal("two words\n", Type("Printt two words"));
        Assert.Equal("hello\n", Type("Print hello"));
        // Given arguments, lul stores them. Typed alone, it shows "lul = a b".
        Type("lul a b");
        Assert.Equal("lul = a b\n", Type("lul"));
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Under de-DE, 2.5f.ToString() gives "2,5". The command must read "2.5" as two and a half
        // and print it in the current culture.
        Assert.Equal(2.5f.ToString() + "\n", Type("TestFloat 2.5"));
        Assert.DoesNotContain(LogType.Error, logTypes);
        Assert.DoesNotContain(LogType.Exception, logTypes);
    }

    [Fact]
    public void AWrongCommandOrArgumentLogsOneErrorAndCallsNothing()
    {
        // Each line is wrong in another way: an unknown command, an unparsable int, missing or
        // extra arguments, an unknown component or member, an unparsable value, and a component
        // with no member.
        string[] wrong = { "Nope", "Repeat x hi", "Repeat 2", "TestFloat", "DeleteSelected now", "Player.Nothing.Foo", "Player.PlayerMovement.Nothing", "Player.PlayerMovement.JumpCount many", "Player.PlayerMovement" };
        foreach (string line in wrong)
        {
            Assert.Single(Type(line).Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }
        Assert.Equal(Enumerable.Repeat(LogType.Error, wrong.Length), logTypes);
        // JumpCount stays at 1, so the failed "JumpCount many" set nothing.
        Assert.Equal(1, player.GetComponent<PlayerMovement>().JumpCount);
    }

    [Fact]
    public void ObjectMembersAreCalledSetAndShown()
    {
        Type("Player.PlayerMovement.FlipPlayer");
        Assert.Equal(-1, player.transform.localScale.x);
        // Setting a member prints nothing. Reading it without an argument prints "name = value".
        Assert.Equal("", Type("Player.PlayerMovement.JumpCount 2"));
        Assert.Equal(2, player.GetComponent<PlayerMovement>().JumpCount);
        Assert.Equal("JumpCount = 2\n", Type("Player.PlayerMovement.JumpCount"));
        // A method's Vector2 result is shown in the stub Vector2's two-decimal format.
        Assert.Equal("(0.00, 0.00)\n", Type("Player.VelocityHistory.GetMaxOfPastFrames 5"));
    }

    [Fact]
    public void ListingCommandsShowTheRegisterTheObjectsAndTheScenes()
    {
        Assert.Contains("\nRepeat (<color=#4ec9b0>Int32</color> amount)(<color=#4ec9b0>String</color> message)\n", Type("Help"));
        string register = "<color=\"blue\"> InterstellarConsoleUtils\n<color=\"blue\"> Debugger\n<color=\"blue\"> GameUtils\n<color=\"blue\"> SelectionProvider\n";
        Assert.Equal("ClearConsoleRegister\n" + register, Type("LCSR"));
        Assert.Equal(register, Type("ClearConsoleRegister"));
        // The six components counted here are the six names that "Player." suggests below.
        Assert.StartsWith("Player has thismany children 1\nHas 6 Components\nUnityEngine.Transform\n", Type("GoInfo Player"));

        string tree = Type("LS");
        // One dash per level of depth: Stats is Player's child and stat its grandchild.
        Assert.StartsWith("List Gameobjects\n--------------\nMain Camera\nPlayer\n-Stats\n--stat\n", tree);
        Assert.EndsWith("TeleportPoints\n-Spawn\n-Ledge\n-SlopeTop\nConsole\n-Panel\n--Input\n--AutoComplete\n---Content\n--------------\n", tree);
        Assert.StartsWith("--------------\nMain Camera\nPlayer\n", Type("ListGo"));
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("Music"));
        Assert.Equal("List dont destroy on load\n--------------\nMusic\n--------------\n", Type("LSD"));
        Assert.Equal("List Scenes\n--------------\nMain\n--------------\n", Type("LSScenes"));
    }

    [Fact]
    public void ReloadSceneAndLoadSceneAtRebuildTheScene()
    {
        // The Player found in the constructor must be gone after the reload, and a new one found
        // by name.
        Type("ReloadScene");
        Assert.False(player);
        GameObject reloaded = GameObject.Find("Player");
        Assert.True(reloaded);

        Type("LoadSceneAt 0");
        Assert.False(reloaded);
        Assert.True(GameObject.Find("Player"));

        // The console output is the message that SceneManager.LoadScene(int) logs for a bad index.
        Assert.Equal("Scene with build index 1 couldn't be loaded: the build list holds 1\n", Type("LoadSceneAt 1"));
        Assert.Equal(LogType.Error, logTypes.Last());
    }

    [Fact]
    public void ConsoleSettingsCommandsChangeTheConsole()
    {
        Interstellar_Console_Lite console = Interstellar_Console_Lite.Instance;
        TMP_Text content = Panel.transform.GetChild(0).GetComponent<TMP_Text>();
        Type("Print one");
        Type("CL");
        Assert.Equal("", content.text);
        Type("TextSize 20");
        Assert.Equal(20, content.fontSize);
        Type("AutoComplete false");
        Assert.False(console.tryAutoCompleteText);
        Type("IgnoreCassing true");
        Assert.True(console.IgnoreCasing);
        // The history keeps every typed line as typed and in order, settings commands included.
        // CLCR then empties it.
        Assert.Equal(new[] { "Print one", "CL", "TextSize 20", "AutoComplete false", "IgnoreCassing true" }, console.CommandHistory);
        Type("CLCR");
        Assert.Empty(console.CommandHistory);

        // ExitConsole hides the panel, and each backquote press after that flips it.
        Type("ExitConsole");
        Assert.False(Panel.activeSelf);
        Program.Press(Keyboard.current.backquoteKey);
        Assert.True(Panel.activeSelf);
        Program.Press(Keyboard.current.backquoteKey);
        Assert.False(Panel.activeSelf);
    }

    [Fact]
    public void GameSettingsCommandsChangeTheGame()
    {
        Assert.Equal("Limited FPS to = 30\n", Type("SetFPSLimit 30"));
        Assert.Equal(30, Application.targetFrameRate);
        Type("VSync false");
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal("Changing resolution to: 800x600. Fullscreen: False\n", Type("SetResolution 800 600 false"));
        Assert.Equal((800, 600, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("Set console to Dev Mode to: True\n", Type("DevConsole true"));
        Type("ExitGame");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void TeleportsMoveThePlayerToAPoint()
    {
        Type("TpTo Ledge");
        // Precision 1 compares to one decimal place. Ledge and Spawn, teleport point 0, lie at x
        // 59 and x 0.
        Assert.Equal(59, player.transform.position.x, 1);
        Type("TP 0");
        Assert.Equal(0, player.transform.position.x, 1);
    }

    [Fact]
    public void DeleteSelectedDeletesWhatTheChosenEngineFindsUnderThePointer()
    {
        // Wall lies under the pointer and is found by the 2d engine.
        Point(6.5f, 3);
        Type("SelectionEngine 2d");
        Type("DeleteSelected");
        Assert.Null(GameObject.Find("Wall"));

        GameObject ledge = GameObject.Find("Ledge");
        Point(59, 0.5f);
        Type("SelectionEngine transform");
        Type("DeleteSelected");
        Assert.False(ledge);

        // The crate has only a 3D BoxCollider, so the 3d engine is the one that must find it.
        GameObject crate = new GameObject("Crate");
        crate.transform.position = new Vector3(-3, 3);
        crate.AddComponent<BoxCollider>();
        Point(-3, 3);
        Type("SelectionEngine 3d");
        Type("DeleteSelected");
        Assert.False(crate);

        GameObject enemy = GameObject.Find("Enemy");
        Type("SelectProvider custom");
        // With the custom provider nothing is provided yet, so this DeleteSelected must delete
        // nothing without throwing. The one after CustomProvision deletes the enemy.
        Type("DeleteSelected");
        GameObject.Find("Console").GetComponent<SelectionProvider>().CustomProvision(new[] { new SelectionData(enemy, Vector3.zero) });
        Type("DeleteSelected");
        Assert.False(enemy);
        Assert.DoesNotContain(LogType.Exception, logTypes);
    }

    /// <summary>
    /// The pointer over a world point, seen by the example's camera: 108 pixels a unit.
    /// </summary>
    static void Point(float x, float y)
    {
        // The world origin sits at pixel (960, 540). For example, Point(6.5, 3) puts the pointer
        // at (960 + 702, 540 + 324) = (1662, 864).
        Mouse.current.position.value = new Vector2(960 + x * 108, 540 + y * 108);
    }

    [Fact]
    public void AutoCompleteListsMatchesAndPutsTheChoiceIntoTheInput()
    {
        Program.Press(Keyboard.current.backquoteKey);
        TMP_InputField input = GameObject.Find("Input").GetComponent<TMP_InputField>();
        Transform list = GameObject.Find("Content").transform;
        // Two typed characters give no suggestions while three do, as Rep and Pla show, and Pl
        // gives none below.
        Assert.Empty(Suggestions("Re"));

        Assert.Equal(new[] { "<color=\"yellow\"> Repeat (<color=#4ec9b0>Int32</color> amount) (<color=#4ec9b0>String</color> message)" }, Suggestions("Rep"));
        Assert.Equal(new[] { "<color=#234fad> PlayerObject", "<color=\"green\"> Player" }, Suggestions("Pla"));
        // After "Player." the list holds Player's components in their order on the object.
        Assert.Equal(new[] { "Transform", "BoxCollider2D", "Rigidbody2D", "PlayerInput", "VelocityHistory", "PlayerMovement" }.Select(c => "<color=\"yellow\"> " + c), Suggestions("Player."));
        Assert.Equal(new[] { "<color=#234fad> JumpForce", "<color=#234fad> JumpCount" }, Suggestions("Player.PlayerMovement.Jump"));

        // Shift+Right and then Down choose the second entry, JumpCount. Shift+Enter writes it into
        // the input with a trailing dot and runs nothing, so the history stays empty.
        PressShifted(Keyboard.current.rightArrowKey);
        Program.Press(Keyboard.current.downArrowKey);
        Assert.Same(list.GetChild(1).GetComponent<Button>(), Button.selected);
        PressShifted(Keyboard.current.enterKey);
        Assert.Equal("Player.PlayerMovement.JumpCount.", input.text);
        Assert.Empty(Interstellar_Console_Lite.Instance.CommandHistory);

        Suggestions("Player.PlayerM");
        // Clicking an entry completes the input as well and moves the caret to its end.
        list.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Player.PlayerMovement.", input.text);
        Assert.Equal(input.text.Length, input.caretPosition);

        // With no suggestion, or none at the chosen index, the keys choose and accept nothing.
        Suggestions("Rep");
        PressShifted(Keyboard.current.enterKey);
        Suggestions("Pl");
        PressShifted(Keyboard.current.rightArrowKey);
        Program.Press(Keyboard.current.upArrowKey);
        PressShifted(Keyboard.current.enterKey);
        Assert.Equal("Pl", input.text);
        Assert.DoesNotContain(LogType.Exception, logTypes);
    }

    [Fact]
    public void IgnoreCassingMakesTheSuggestionsIgnoreCase()
    {
        Type("Print x");
        // Until IgnoreCassing is on, lower-case "rep" matches nothing.
        Assert.Empty(Suggestions("rep"));
        Type("IgnoreCassing true");
        Assert.Equal(new[] { "<color=#234fad> PlayerObject", "<color=\"green\"> Player" }, Suggestions("player"));
    }

    static string[] Suggestions(string typed)
    {
        // Setting the text raises onValueChanged. The frame that follows lets the console rebuild
        // the list under Content, whose entries' texts are returned.
        GameObject.Find("Input").GetComponent<TMP_InputField>().text = typed;
        EngineLoop.Frame();
        return GameObject.Find("Content").transform.Cast<Transform>().Select(entry => entry.GetComponent<TMP_Text>().text).ToArray();
    }

    /// <summary>
    /// Held for two frames, as a key press lasts more than one.
    /// </summary>
    static void PressShifted(KeyControl key)
    {
        // Shift is held through both frames, the one stepped here and the one in Program.Press,
        // and released only after them.
        Keyboard.current.leftShiftKey.isPressed = true;
        key.isPressed = true;
        EngineLoop.Frame();
        Program.Press(key);
        Keyboard.current.leftShiftKey.isPressed = false;
    }
}
