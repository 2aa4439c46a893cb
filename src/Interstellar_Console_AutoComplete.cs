/*
 * Shows clickable completion suggestions for a console input field and lets the user pick one by
 * keyboard or click. Each text change calls TryAutoComplete, which destroys the old suggestions
 * and counts the dots in the text to decide what to search. It then collects matching names by
 * reflection or scene lookup and instantiates one prefab button per match under contentParent. The
 * buttons list holds those buttons in creation order, and the SelectedAutoComplete property moves
 * the selection through it with wraparound. A click replaces the last word of the input with the
 * chosen name and moves the console's input pointer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using System.Reflection;
using System.Linq;
using System;
using Interstellar.Console;
using Math = System.Math;

public class Interstellar_Console_AutoComplete : MonoBehaviour
{
    [SerializeField]
    Interstellar_Console_Lite console;

    [SerializeField]
    TMP_InputField inputField;

    [SerializeField]
    Transform contentParent;

    [SerializeField]
    GameObject autoCompletePrefab;

    ScrollRect scrollRect;

    /// <summary>
    /// Rebuilt on every text change, in the same order as the suggestion objects created under
    /// contentParent.
    /// </summary>
    List<Button> buttons = new List<Button>();

    /// <summary>
    /// Index into buttons, written only through the SelectedAutoComplete setter so that wrapping
    /// and scrolling stay in step.
    /// </summary>
    [SerializeField]
    int selectedAutoComplete = 0;
    /// <summary>
    /// Set by shift plus right arrow and cleared after shift plus enter; the up and down arrows
    /// move the selection only while it is true.
    /// </summary>
    private bool indexAutoCompleteActive = false;

    int SelectedAutoComplete {
        get { return selectedAutoComplete; }
        // The setter does not store the value directly; it passes it to
        // OnSelectingDifferentButton, which wraps it, so SelectedAutoComplete++ past the last
        // button goes back to 0.
        set { OnSelectingDifferentButton(value); }
    }



    private void OnSelectingDifferentButton(int value)
    {
        // With no suggestion buttons there is nothing to select.
        if (buttons.Count == 0) return;

        // Moving past either end wraps. With three buttons, index 3 becomes 0 and the list scrolls
        // to the top (normalized position 1), while -1 becomes 2 and the list scrolls to the
        // bottom (0).
        if (value > buttons.Count - 1)
        {
            selectedAutoComplete = 0;
            scrollRect.verticalNormalizedPosition = 1;

        }
        else if (value < 0)
        {
            selectedAutoComplete = buttons.Count - 1;
            scrollRect.verticalNormalizedPosition = 0;
        }

        else
        {
            selectedAutoComplete = value;
        }

        // Select gives UI focus to the button, which highlights it; an index inside the range
        // leaves the scroll position untouched.
        buttons[selectedAutoComplete].Select();
    }

    private void OnDisable()
    {
        // Pairs with the AddListener in OnEnable so that repeated enable cycles keep a single
        // registration.
        inputField.onValueChanged.RemoveListener(TryAutoComplete);
    }

    private void OnEnable()
    {
        scrollRect = GetComponent<ScrollRect>();
        // Listener registration depends on the console flag at enable time; TryAutoComplete checks
        // the flag again on every call.
        if (console.tryAutoCompleteText)
        {
            gameObject.SetActive(true);
            inputField.onValueChanged.AddListener(TryAutoComplete);
        }
        else
        {
            gameObject.SetActive(false);
        }

    }

    void Update()
    {



        // isPressed is true on every frame the keys are held, so holding shift plus right arrow
        // keeps resetting the selection to the first suggestion.
        if (Keyboard.current.rightArrowKey.isPressed && Keyboard.current.leftShiftKey.isPressed)
        {
            SelectedAutoComplete = 0;
            indexAutoCompleteActive = true;
        }

        if (Keyboard.current.upArrowKey.wasPressedThisFrame && indexAutoCompleteActive)
        {
            SelectedAutoComplete--;
        }

        if (Keyboard.current.downArrowKey.wasPressedThisFrame && indexAutoCompleteActive)
        {
            SelectedAutoComplete++;
        }

        // Check if a key is pressed, in this case shift + enter, once per press and only while a
        // suggestion stands at the index
        if (Keyboard.current.enterKey.wasPressedThisFrame && Keyboard.current.leftShiftKey.isPressed && SelectedAutoComplete < buttons.Count)
        {
            indexAutoCompleteActive = false;
            // Invoking onClick runs the same listener as a mouse click, which rewrites the input
            // text.
            buttons[SelectedAutoComplete].onClick.Invoke();
            Interstellar_Console_Lite.Instance.MoveInputPointer();

        }
    }

    public void TryAutoComplete(string currentText)
    {
        if (!console.tryAutoCompleteText)
            return;

        List<AutoCompleteOption> possibleOptions = new();
        // Old suggestions are removed before the length check, so text of two characters or fewer
        // leaves the list empty.
        ClearRecomendet();
        buttons.Clear();
        if (currentText.Length <= 2) return;

        ConsoleCallFormatPhase phase = ConsoleCallFormatPhase.PRE_REGISTER_OR_GO;
        StringComparison casing = console.IgnoreCasing ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        // Each dot moves the phase one step on, and the clamp below keeps text with more dots than
        // there are phases at METHODS.
        foreach (var character in currentText)
        {
            if (character == '.')
            {
                phase++;
            }
        }

        phase = (ConsoleCallFormatPhase)Math.Clamp((int)phase, 0, (int)ConsoleCallFormatPhase.METHODS);

        // When FormatInputString reports failure, no suggestions are built, and the list cleared
        // above stays empty.
        if (!Interstellar_Console_Lite.FormatInputString(currentText, out string name, out string secondPart)) {
            return;
        }


        /**
         * 
         * Dot nr 0
         * 
         */
        if (phase == ConsoleCallFormatPhase.PRE_REGISTER_OR_GO)
        {
            List<MonoBehaviour> PreConsoleScript = console.PreRegisteredScript;
            foreach (var script in PreConsoleScript)
            {
                // GetMethods with no flags returns all public methods, static and inherited ones
                // included, so names from MonoBehaviour and object are offered too.
                MethodInfo[] methodsInfos = script.GetType().GetMethods();
                foreach (var method in methodsInfos)
                {
                    // Matching is a prefix test on the text before the first separator, ignoring
                    // case while IgnoreCasing is on.
                    if (method.Name.StartsWith(name, casing))
                    {
                        ParameterInfo[] parameterInfo = method.GetParameters();
                        string[] methodParams = Interstellar_Console_Lite.ToColoredString(parameterInfo);
                        possibleOptions.Add(new(method.Name, methodParams, AutoCompleteType.METHOD));
                    }
                }

                FieldInfo[] fieldInfos = script.GetType().GetFields();
                foreach (var field in fieldInfos)
                {
                    if (field.Name.StartsWith(name, casing))
                    {
                        possibleOptions.Add(new(field.Name, null, AutoCompleteType.FIELD));
                    }

                }
            }

            // Every active GameObject in the loaded scenes is also prefix-matched on its name, so
            // one list can mix methods, fields and objects.
            var gos = FindObjectsByType<GameObject>(FindObjectsSortMode.None);

            foreach (var go in gos)
            {
                if (go.name.StartsWith(name, casing))
                {
                    possibleOptions.Add(new(go.name, null, AutoCompleteType.GAMEOBJECTS));
                }
            }
        }

        else if (phase == ConsoleCallFormatPhase.COMPONENTS)
        {
            // The first piece names the GameObject, and the second is the start of a component
            // type name to match.
            string[] Seperated = name.Split('.');


            GameObject go = GameObject.Find(Seperated[0]);

            // When no object has that name, no suggestions are built, and the list cleared above
            // stays empty.
            if (go == null) return;


            Component[] comp = go.GetComponents(typeof(Component));

            foreach (Component component in comp)
            {
                if (component.GetType().Name.StartsWith(Seperated[1], casing))
                {
                    possibleOptions.Add(new(component.GetType().Name, null, AutoCompleteType.COMPONENT));
                }
            }

        }

        else if (phase == ConsoleCallFormatPhase.METHODS)
        {
            string[] Seperated = name.Split('.');

            GameObject go = GameObject.Find(Seperated[0]);

            if (go == null) return;

            // GetComponent with a string needs the exact type name, unlike the prefix match in the
            // previous phase.
            Component comp = go.GetComponent(Seperated[1]);

            if (comp == null) return;

            MethodInfo[] methodInfos = comp.GetType().GetMethods();

            FieldInfo[] fieldInfos = comp.GetType().GetFields();

            // Every piece after the component is matched against the same method and field lists,
            // so a name that matches several pieces is suggested once per match.
            for (int i = 2; i < Seperated.Length; i++)
            {
                foreach (var method in methodInfos)
                {
                    if (method.Name.StartsWith(Seperated[i], casing))
                    {
                        ParameterInfo[] parameterInfo = method.GetParameters();
                        string[] methodParams = Interstellar_Console_Lite.ToColoredString(parameterInfo);
                        possibleOptions.Add(new(method.Name, methodParams, AutoCompleteType.METHOD));
                    }
                }

                foreach (var field in fieldInfos)
                {
                    if (field.Name.StartsWith(Seperated[i], casing))
                    {
                        possibleOptions.Add(new(field.Name, null, AutoCompleteType.FIELD));
                    }
                }
            }

        }

        // Each kind gets its own rich-text color; the tag goes only into the label, never into
        // completeText.
        foreach (var possibleComplete in possibleOptions)
        {
            switch (possibleComplete.type)
            {
                case AutoCompleteType.GAMEOBJECTS:
                    GenerateNewAutoComplete(possibleComplete, "<color=\"green\"> " + possibleComplete.completeText);
                    break;
                case AutoCompleteType.COMPONENT:
                    GenerateNewAutoComplete(possibleComplete, "<color=\"yellow\"> " + possibleComplete.completeText);
                    break;
                case AutoCompleteType.METHOD:
                    string paras = "";
                    // The parameter strings from ToColoredString are appended after the name with
                    // a space before each, giving a label like Name p1 p2.
                    foreach (var p in possibleComplete.parameter)
                    {
                        paras += " " + p;
                    }
                    GenerateNewAutoComplete(possibleComplete, "<color=\"yellow\"> " + possibleComplete.completeText + paras);
                    break;
                case AutoCompleteType.FIELD:
                    GenerateNewAutoComplete(possibleComplete, "<color=#234fad> " + possibleComplete.completeText);
                    break;
            }
        }

        RescaleToBiggestChild();
    }

    private void GenerateNewAutoComplete(AutoCompleteOption possibleComplete, string textPreset)
    {
        GameObject newAutoComplete = Instantiate(autoCompletePrefab, contentParent);
        TMP_Text newTextComp = newAutoComplete.GetComponent<TMP_Text>();
        newTextComp.text = textPreset;

        Button newAutoCompleteButton = newAutoComplete.GetComponent<Button>();

        buttons.Add(newAutoCompleteButton);

        // The closure captures this option, so each button inserts its own text whenever it is
        // clicked.
        newAutoCompleteButton.onClick.AddListener(() =>
        {
            char[] currentWord = inputField.text.ToCharArray();

            // Scans back from the end for the last space or dot and replaces everything after it,
            // so Player.Rig becomes Player.Rigidbody2D when that component is the chosen option.
            for (int i = currentWord.Length - 1; i >= 0; i--)
            {
                if (currentWord[i] == ' ' || currentWord[i] == '.')
                {
                    inputField.text = inputField.text.Substring(0, i + 1) + possibleComplete.completeText;

                    Interstellar_Console_Lite.Instance.MoveInputPointer(inputField.text.Length - 1);

                    break;
                }
                // Reached only when index 0 is neither a space nor a dot, meaning the text has no
                // separator and is replaced whole; empty text skips the loop and stays unchanged.
                if (i == 0)
                {
                    inputField.text = possibleComplete.completeText;
                }
            }

            // Options without parameters (objects, components and fields) get a trailing dot,
            // which pushes the next search one phase deeper.
            if (possibleComplete.parameter == null)
            {
                inputField.text += ".";
            }


            Interstellar_Console_Lite.Instance.MoveInputPointer();

        });
    }




    private void RescaleToBiggestChild()
    {
        foreach (Transform go in contentParent)
        {
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old children still exist while the new
    /// ones are being instantiated in the same call.
    /// </summary>
    private void ClearRecomendet()
    {
        foreach (Transform go in contentParent)
        {
            Destroy(go.gameObject);
        }
    }
}
