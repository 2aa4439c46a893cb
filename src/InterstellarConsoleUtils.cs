/*
 * Gathers debug commands as public methods: some change settings on the Interstellar_Console_Lite
 * singleton, others adjust frame rate, vsync, resolution and scenes, and several list scene
 * contents to the log. The listing commands walk the root objects of a scene and hand each one to
 * LogChildren, which recurses through the transforms with one dash per depth level. Help and
 * ClearConsoleRegister both read the console's PreRegisteredScript list. Help reaches it through
 * the singleton, and ClearConsoleRegister through a component on this same GameObject.
 */
using Interstellar.Console;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.IO;
using System.Reflection;
using Debug = UnityEngine.Debug;
using UnityEngine.Profiling;
using System;

public class InterstellarConsoleUtils : MonoBehaviour
{
    /// <summary>
    /// Text element that CL empties; its name is also the one LogChildren skips when listing
    /// hierarchies.
    /// </summary>
    [SerializeField]
    TMP_Text ConsoleContent;

    /// <summary>
    /// Source of the current mouse-drag selection that DeleteSelected reads.
    /// </summary>
    [SerializeField]
    SelectionProvider selectionProvider;
    /**
     * 
     * Old Interstellar Console defaults + Debug Commands 
     * 
     */

    /*
     * Deletes the mousedragged object 
     * 
     */
    public void DeleteSelected()
    {
        SelectionData data = selectionProvider.GetSelectionData();
        // Either the selection data or its object can be null, and then the command does nothing.
        if (data != null && data.SelectedGameobject != null)
            Destroy(data.SelectedGameobject);
    }

    /**
     * Help Method! No Description needed ;)
     */
    public void Help()
    {
        foreach (MonoBehaviour script in Interstellar_Console_Lite.Instance.PreRegisteredScript)
        {
            MonoBehaviour.print(script.GetType().Name);
            // GetFields with no flags returns public fields only, static and instance, inherited
            // ones included.
            foreach (FieldInfo field in script.GetType().GetFields())
            {
                string fieldType = Interstellar_Console_Lite.ToColoredString(field.FieldType);
                MonoBehaviour.print(field.Name + " " + fieldType);

            }
            // DeclaredOnly leaves out members inherited from MonoBehaviour and its bases, so only
            // the script's own public instance methods are printed.
            foreach (MethodInfo method in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                string[] colored_method_params = Interstellar_Console_Lite.ToColoredString(method.GetParameters());
                MonoBehaviour.print(method.Name + " " + string.Concat(colored_method_params));
            }
            MonoBehaviour.print("------------------------------");
        }
    }
    /**
     * Auto Completes the current Option that is shown to you by typing
     * Shows a bunch of Posibilities to autocomplet even into Gameobjects
     */
    public void AutoComplete(bool should)
    {
        Interstellar_Console_Lite.Instance.tryAutoCompleteText = should;
    }

    /**
     * Ignores casing used when comparing AutoComple compare strings
     */
    public void IgnoreCassing(bool should)
    {
        Interstellar_Console_Lite.Instance.IgnoreCasing = should;
    }

    /**
     * 
     * Changes TextSize of Console
     * 
     */
    public void TextSize(int size)
    {
        Interstellar_Console_Lite.Instance.TextSize = size;
    }

    /**
     * Prints message to Console 
     */
    public void Print(string text)
    {
        Debug.Log(text);
    }

    /**
     * 
     * Sets the FPS Cap to a new value <newFPS>
     * 
     */
    public void SetFPSLimit(int newFPS)
    {
        Application.targetFrameRate = newFPS;
        Debug.Log("Limited FPS to = " + newFPS);
    }

    /**
     * 
     * Toggles vsync to current state
     */
    public void VSync(bool should)
    {
        // vSyncCount 1 syncs to every vertical blank and 0 turns syncing off; while it is 1, Unity
        // ignores targetFrameRate on most platforms, so SetFPSLimit mainly takes effect with vsync
        // off.
        QualitySettings.vSyncCount = should ? 1 : 0;
    }

    /**
     * 
     * Prints to console if debug mode was set to <should>;
     */
    public void DevConsole(bool should)
    {
        Debug.Log("Set console to Dev Mode to: " + should);
    }

    /**
     * Clear Console <C>lear Console
     */
    public void CL()
    {
        ConsoleContent.text = "";
    }

    /**
     * Lists GameObjects in current for the console <ls>t <G>ame<O>bjects
     */
    public void ListGo()
    {
        Debug.Log("--------------");

        // Only root objects are taken here; LogChildren walks the rest with one dash per depth
        // level.
        GameObject[] data = SceneManager.GetActiveScene().GetRootGameObjects();

        foreach (GameObject go in data)
        {
            Debug.Log(go.name);
            LogChildren(1, go.transform);
        }
        Debug.Log("--------------");
    }

    public void LS()
    {
        MonoBehaviour.print("List Gameobjects");
        ListGo();
    }

    public void LSD()
    {
        MonoBehaviour.print("List dont destroy on load");
        // A throwaway object is moved into the DontDestroyOnLoad scene only so that scene can be
        // read from its scene property, and it is destroyed right after.
        GameObject temp = null;
        try
        {
            temp = new GameObject();
            DontDestroyOnLoad(temp);
            Scene dontDestroyOnLoadScene = temp.scene;
            DestroyImmediate(temp);
            // Clearing temp marks the cleanup as done, so the finally block destroys the object
            // only if an exception struck before this point.
            temp = null;

            Debug.Log("--------------");

            foreach (GameObject go in dontDestroyOnLoadScene.GetRootGameObjects())
            {
                Debug.Log(go.name);
                LogChildren(1, go.transform);
            }
            Debug.Log("--------------");
        }
        finally
        {
            if (temp != null)
                DestroyImmediate(temp);
        }

    }

    /**
     * Lists Scenes added to build to make LoadScene possible <ls>t <Scenes>
     */
    public void LSScenes()
    {
        MonoBehaviour.print("List Scenes");
        // Counts the scenes in the build settings, not the loaded ones; the build indices walked
        // here are the ones LoadSceneAt takes.
        int sceneCount = SceneManager.sceneCountInBuildSettings;

        Debug.Log("--------------");
        for (int buildIndex = 0; buildIndex < sceneCount; buildIndex++)
        {
            // For a path like Assets/Scenes/Main.unity this prints Main.
            Debug.Log(Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(buildIndex)));
        }
        Debug.Log("--------------");
    }

    /**
     * Reloads Scene
     */
    public void ReloadScene()
    {
        // Loads the scene by name in the default single mode, so every loaded scene is replaced by
        // a fresh copy of the active one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /**
     * Loads Scene at build index <index>
     */
    public void LoadSceneAt(int index)
    {
        SceneManager.LoadScene(index);
    }

    private void LogChildren(int depth, Transform parent)
    {
        foreach (Transform child in parent)
        {
            // A child with the same name as ConsoleContent is skipped together with its whole
            // subtree, since the recursion below is never reached for it.
            if (child.name == ConsoleContent.name) continue;
            string space = "";
            // Builds one dash per depth level: roots are logged bare by the caller and pass depth
            // 1 for their children, so a grandchild prints as --Name.
            for (int i = 0; i < depth; i++)
            {
                space += "-";
            }
            Debug.Log(space + child.name);

            LogChildren(depth + 1, child);
        }
    }

    /**
     * Lists the registered console scripts 
     */
    public void ClearConsoleRegister()
    {
        // Uses GetComponent on this GameObject, so it finds the list only when the console
        // component sits on the same object.
        List<MonoBehaviour> allConsole = GetComponent<Interstellar_Console_Lite>().PreRegisteredScript;

        foreach (MonoBehaviour script in allConsole)
        {
            Debug.Log("<color=\"blue\"> " + script.GetType().Name);
        }
    }

    public void LCSR()
    {
        MonoBehaviour.print("ClearConsoleRegister");
        ClearConsoleRegister();
    }

    public void GoInfo(Transform go)
    {
        Debug.Log(go.name + " has thismany children " + go.childCount);
        // Asking for typeof(Component) returns every component, the Transform included, so the
        // count is never below one.
        UnityEngine.Component[] components = go.GetComponents(typeof(UnityEngine.Component));

        Debug.Log("Has " + components.Length + " Components");
        foreach (var component in components)
        {
            Debug.Log(component.GetType());
        }
    }

    public void DebugMode(bool enable)
    {
    }

    public void CLCR()
    {
        MonoBehaviour.print("Clear Command Register");
        Interstellar_Console_Lite.Instance.CommandHistory.Clear();
    }

    public void SetResolution(int width, int heigth, bool fullscreen)
    {
        Screen.SetResolution(width, heigth, fullscreen);
        Debug.Log("Changing resolution to: " + width + "x" + heigth + ". Fullscreen: " + fullscreen);

    }

    public void ExitGame()
    {
        // Application.Quit has no effect inside the editor.
        Application.Quit();
    }

    public void ExitConsole()
    {
        Interstellar_Console_Lite.Instance.DisplayConsole(false);
    }
}
