/*
 * Plays the engine's part for the game. StartGame clears the loop, makes the autocomplete entry
 * before any scene exists, registers BuildMainScene as the main scene's builder, loads it and runs
 * a frame. BuildMainScene wires the objects' serialized fields through Set and keeps the console's
 * panel, text and input in static fields. Main hands each input line to Type, which relies on
 * those fields, so StartGame has to run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Interstellar.Console;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the game's scene as its scene file would hold it, runs the player
/// loop, and types each line of standard input into the developer console.
/// </summary>
public static class Program
{
    public const string MainScenePath = "Assets/Scenes/Main.unity";

    static GameObject autoCompleteEntry;
    static GameObject consolePanel;
    static TMP_Text consoleContent;
    static TMP_InputField consoleInput;
    /// <summary>
    /// The console's text as of the last Type call. StartGame empties it, so the first call also
    /// returns whatever was logged while the scene loaded.
    /// </summary>
    static string shown = "";

    public static void Main()
    {
        StartGame();
        string line;
        // QuitRequested is checked before each read, so a quit ends the loop without waiting for
        // more input. A null from ReadLine means the input has ended.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(Type(line));
        }
    }

    /// <summary>
    /// Registers the scene in the build list and loads it.
    /// </summary>
    public static void StartGame()
    {
        EngineLoop.Reset();
        // Made before any scene is loaded, the entry is an asset, as a prefab is.
        autoCompleteEntry = new GameObject("AutoCompleteEntry");
        autoCompleteEntry.AddComponent<TextMeshProUGUI>();
        autoCompleteEntry.AddComponent<Button>();
        shown = "";
        SceneManager.AddToBuildSettings(MainScenePath, BuildMainScene);
        SceneManager.LoadScene(0);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Opens the console with its key where it is closed, types the line into its input, presses
    /// Enter for one frame and runs a few more; returns the lines that the console's text gained.
    /// </summary>
    public static string Type(string line)
    {
        // The backquote key toggles the panel, so it is pressed only while the panel is closed.
        // Pressing it on an open console would close it before Enter.
        if (!consolePanel.activeSelf)
            Press(Keyboard.current.backquoteKey);
        consoleInput.text = line;
        Press(Keyboard.current.enterKey);
        for (int i = 0; i < 3; i++)
        {
            EngineLoop.Frame();
        }

        string text = consoleContent.text;
        // For example, with shown "a\n" and text "a\nb\n", the result is "b\n". If the text no
        // longer starts with shown, as after it is cleared, all of it is returned.
        string gained = text.StartsWith(shown) ? text.Substring(shown.Length) : text;
        shown = text;
        return gained;
    }

    /// <summary>
    /// Holds the key down for one frame. Setting isPressed marks the up-to-down change that
    /// wasPressedThisFrame reports, and the key is up again before the next frame.
    /// </summary>
    public static void Press(KeyControl key)
    {
        key.isPressed = true;
        EngineLoop.Frame();
        key.isPressed = false;
    }

    public static void BuildMainScene()
    {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();

        GameObject player = new GameObject("Player");
        player.layer = 6;
        player.transform.position = new Vector3(0, 0.5f);
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<Rigidbody2D>();
        PlayerInput input = player.AddComponent<PlayerInput>();
        player.AddComponent<VelocityHistory>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.JumpCount = 1;
        // Added with no handlers so that a lookup by this name finds it; the asset's indexer
        // throws for a name never added.
        input.actions.AddAction("movement");
        // As PlayerInput's events hand them on.
        InputAction jump = input.actions.AddAction("jump");
        jump.performed += movement.OnJumpPressed;
        jump.canceled += movement.OnJumpPressed;
        InputAction slide = input.actions.AddAction("slide");
        slide.performed += movement.OnSlidePressed;
        slide.canceled += movement.OnSlidePressed;
        Child("Stats", player).AddComponent<StatsLister>();

        // Ground spans x from -10 to 60 with its top at y = 0, so the unit-box player at y = 0.5
        // rests on it. The wall covers x 6 to 7, and the slope meets the ground's left end at
        // (-10, 0).
        Block("Ground", new Vector3(25, -0.5f), new Vector2(70, 1));
        Block("Wall", new Vector3(6.5f, 10), new Vector2(1, 20));
        new GameObject("Slope").AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-20, 5), new Vector2(-10, 0) };

        GameObject enemy = Block("Enemy", new Vector3(50, 0.5f), Vector2.one);
        enemy.AddComponent<Rigidbody2D>();
        EnemyScript enemyScript = enemy.AddComponent<EnemyScript>();
        Set(enemyScript, "moves", true);
        Set(enemyScript, "speed", 2f);

        GameObject teleportPoints = new GameObject("TeleportPoints");
        Child("Spawn", teleportPoints).transform.position = new Vector3(0, 0.5f);
        Child("Ledge", teleportPoints).transform.position = new Vector3(59, 0.5f);
        Child("SlopeTop", teleportPoints).transform.position = new Vector3(-18, 5);

        GameObject console = new GameObject("Console");
        Interstellar_Console_Lite lite = console.AddComponent<Interstellar_Console_Lite>();
        InterstellarConsoleUtils utils = console.AddComponent<InterstellarConsoleUtils>();
        Debugger debugger = console.AddComponent<Debugger>();
        GameUtils gameUtils = console.AddComponent<GameUtils>();
        Set(gameUtils, "player", player);
        SelectionProvider selection = console.AddComponent<SelectionProvider>();
        Set(selection, "playerCamera", camera);
        lite.PreRegisteredScript = new List<MonoBehaviour> { utils, debugger, gameUtils, selection };

        consolePanel = Child("Panel", console);
        // The panel starts inactive, so the first Type presses backquote. The children made below
        // are inactive along with it, out of reach of GameObject.Find until the panel opens.
        consolePanel.SetActive(false);
        consoleContent = Child("ConsoleContent", consolePanel).AddComponent<TextMeshProUGUI>();
        consoleInput = Child("Input", consolePanel).AddComponent<TMP_InputField>();
        GameObject list = Child("AutoComplete", consolePanel);
        list.AddComponent<ScrollRect>();
        Interstellar_Console_AutoComplete autoComplete = list.AddComponent<Interstellar_Console_AutoComplete>();
        Set(autoComplete, "console", lite);
        Set(autoComplete, "inputField", consoleInput);
        Set(autoComplete, "contentParent", Child("Content", list).transform);
        Set(autoComplete, "autoCompletePrefab", autoCompleteEntry);
        Set(lite, "consolePanel", consolePanel);
        Set(lite, "consoleContent", consoleContent);
        Set(lite, "inputField", consoleInput);
        Set(utils, "ConsoleContent", consoleContent);
        Set(utils, "selectionProvider", selection);
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject Block(string name, Vector3 position, Vector2 size)
    {
        GameObject block = new GameObject(name);
        block.transform.position = position;
        block.AddComponent<BoxCollider2D>().size = size;
        return block;
    }

    /// <summary>
    /// A serialized field, as the scene file sets it.
    /// </summary>
    static void Set(object component, string field, object value)
    {
        // A private field declared by a base class is not found, and a misspelled name gives null,
        // so SetValue then throws NullReferenceException. A value of the wrong type throws
        // ArgumentException.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
