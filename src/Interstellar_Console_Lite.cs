using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The in-game developer console. Every log message becomes a line of its content; a submitted
/// line calls a public method or field, by its bare name on a registered script or as
/// Object.Component.Member on any active object.
/// </summary>
public class Interstellar_Console_Lite : MonoBehaviour
{
    /// <summary>
    /// The console of the loaded scene.
    /// </summary>
    public static Interstellar_Console_Lite Instance;

    /// <summary>
    /// Scripts whose public methods and fields are commands by their bare name; the first script
    /// that has a name answers it.
    /// </summary>
    public List<MonoBehaviour> PreRegisteredScript = new List<MonoBehaviour>();

    public bool tryAutoCompleteText = true;

    /// <summary>
    /// Read by the autocomplete's prefix tests.
    /// </summary>
    public bool IgnoreCasing = false;

    /// <summary>
    /// The submitted lines, oldest first.
    /// </summary>
    public List<string> CommandHistory = new List<string>();

    [SerializeField]
    GameObject consolePanel;

    [SerializeField]
    TMP_Text consoleContent;

    [SerializeField]
    TMP_InputField inputField;

    /// <summary>
    /// The font size of the console's text.
    /// </summary>
    public int TextSize
    {
        get { return Mathf.RoundToInt(consoleContent.fontSize); }
        set { consoleContent.fontSize = value; }
    }

    void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        Application.logMessageReceived += AddLine;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= AddLine;
    }

    void Update()
    {
        if (Keyboard.current.backquoteKey.wasPressedThisFrame)
        {
            DisplayConsole(!consolePanel.activeSelf);
        }

        // Shift + Enter belongs to the autocomplete.
        if (consolePanel.activeSelf && Keyboard.current.enterKey.wasPressedThisFrame && !Keyboard.current.leftShiftKey.isPressed)
        {
            Submit(inputField.text);
        }
    }

    public void DisplayConsole(bool show)
    {
        consolePanel.SetActive(show);
        if (show)
            MoveInputPointer();
    }

    /// <summary>
    /// Puts the input's caret at the end and focuses the input.
    /// </summary>
    public void MoveInputPointer()
    {
        MoveInputPointer(inputField.text.Length);
        inputField.ActivateInputField();
    }

    public void MoveInputPointer(int position)
    {
        inputField.caretPosition = position;
    }

    /// <summary>
    /// name is the text before the first space, with its dots kept; secondPart is the rest.
    /// </summary>
    public static bool FormatInputString(string input, out string name, out string secondPart)
    {
        string[] parts = input.Trim().Split(' ', 2);
        name = parts[0];
        secondPart = parts.Length > 1 ? parts[1] : "";
        return name.Length > 0;
    }

    public static string ToColoredString(Type type)
    {
        return "<color=#4ec9b0>" + type.Name + "</color>";
    }

    /// <summary>
    /// Each parameter as (Type name), so that each entry reads on its own.
    /// </summary>
    public static string[] ToColoredString(ParameterInfo[] parameters)
    {
        return parameters.Select(parameter => "(" + ToColoredString(parameter.ParameterType) + " " + parameter.Name + ")").ToArray();
    }

    private void AddLine(string condition, string stackTrace, LogType type)
    {
        consoleContent.text += condition + "\n";
    }

    private void Submit(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return;

        CommandHistory.Add(line);
        inputField.text = "";
        FormatInputString(line, out string name, out string arguments);
        string[] path = name.Split('.');

        if (path.Length == 1)
        {
            MonoBehaviour script = PreRegisteredScript.FirstOrDefault(registered => registered.GetType().GetMember(name).Any(member => member is MethodInfo || member is FieldInfo));
            if (script == null)
                Debug.LogError("Unknown command: " + name);
            else
                Call(script, name, arguments);
        }
        else if (path.Length == 3)
        {
            GameObject target = GameObject.Find(path[0]);
            Component component = target == null ? null : target.GetComponent(path[1]);
            if (component == null)
                Debug.LogError("No active object " + path[0] + " with a component " + path[1]);
            else
                Call(component, path[2], arguments);
        }
        else
        {
            Debug.LogError("A command is Name or Object.Component.Member, not " + name);
        }
    }

    /// <summary>
    /// A field with a value is set, and without one shown. A method is called through the first
    /// overload that takes the arguments, and what it returns is shown.
    /// </summary>
    private void Call(object target, string member, string arguments)
    {
        FieldInfo field = target.GetType().GetField(member);
        if (field != null)
        {
            if (arguments.Trim().Length == 0)
                Debug.Log(member + " = " + field.GetValue(target));
            else if (TryConvert(arguments.Trim(), field.FieldType, out object value))
                field.SetValue(target, value);
            else
                Debug.LogError(member + " takes " + ToColoredString(field.FieldType) + ", not " + arguments);
            return;
        }

        MethodInfo[] methods = target.GetType().GetMethods().Where(method => method.Name == member).ToArray();
        foreach (MethodInfo method in methods)
        {
            if (TryConvert(arguments, method.GetParameters(), out object[] values))
            {
                object result = method.Invoke(target, values);
                if (method.ReturnType != typeof(void))
                    Debug.Log(result);
                return;
            }
        }
        Debug.LogError(methods.Length == 0 ? target.GetType().Name + " has no method or field " + member : member + " does not take '" + arguments + "'");
    }

    /// <summary>
    /// Arguments are split on spaces, and a last string parameter takes the rest of the line.
    /// </summary>
    private static bool TryConvert(string arguments, ParameterInfo[] parameters, out object[] values)
    {
        int count = parameters.Length;
        string[] words = count > 0 && parameters[count - 1].ParameterType == typeof(string)
            ? arguments.Split(' ', count, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            : arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        values = new object[count];
        if (words.Length != count)
            return false;

        for (int i = 0; i < count; i++)
        {
            if (!TryConvert(words[i], parameters[i].ParameterType, out values[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Numbers in the invariant culture; objects and their components by the object's name.
    /// </summary>
    private static bool TryConvert(string word, Type type, out object value)
    {
        value = null;
        if (type == typeof(string))
            value = word;
        else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            value = number;
        else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float real))
            value = real;
        else if (type == typeof(bool) && bool.TryParse(word, out bool flag))
            value = flag;
        else if (type == typeof(GameObject))
            value = GameObject.Find(word);
        else if (typeof(Component).IsAssignableFrom(type) && GameObject.Find(word) is GameObject found)
            value = found.GetComponent(type);
        return value != null;
    }
}
