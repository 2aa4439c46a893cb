// Stand-in for the Unity engine: scenes, the build list that the host fills, and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public readonly string path;
        public readonly List<GameObject> roots = new List<GameObject>();

        public SceneData(string path)
        {
            this.path = path;
        }
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => Path.GetFileNameWithoutExtension(data?.path ?? "");

        public GameObject[] GetRootGameObjects()
        {
            return data?.roots.ToArray() ?? new GameObject[0];
        }
    }

    public static class SceneManager
    {
        internal static readonly List<(string path, Action builder)> buildList = new List<(string path, Action builder)>();
        internal static readonly SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
        internal static SceneData active;
        private static int? requested;

        public static int sceneCountInBuildSettings => buildList.Count;

        /// <summary>
        /// The host fills the build list: a scene's path and the builder that makes its objects.
        /// </summary>
        public static void AddToBuildSettings(string path, Action builder)
        {
            buildList.Add((path, builder));
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        /// <summary>
        /// By the scene's name or its path in the build list.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            int index = buildList.FindIndex(scene => scene.path == sceneName || Path.GetFileNameWithoutExtension(scene.path) == sceneName);
            if (index < 0)
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build list");
            else
                LoadScene(index);
        }

        /// <summary>
        /// The active scene's objects are destroyed and the scene is built anew at the end of the
        /// frame, or at once outside one.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: the build list holds " + buildList.Count);
                return;
            }
            requested = sceneBuildIndex;
            if (!EngineLoop.inFrame)
                LoadRequested();
        }

        internal static void LoadRequested()
        {
            if (requested is not int index)
                return;

            requested = null;
            foreach (GameObject root in GetActiveScene().GetRootGameObjects())
            {
                Object.DestroyImmediate(root);
            }
            active = new SceneData(buildList[index].path);
            EngineLoop.Build(buildList[index].builder);
        }

        /// <summary>
        /// The active scene's objects, then those of the DontDestroyOnLoad scene, parents first.
        /// </summary>
        internal static IEnumerable<GameObject> Objects()
        {
            return GetActiveScene().GetRootGameObjects().Concat(dontDestroyOnLoad.roots.ToArray()).SelectMany(root => Tree(root.transform));
        }

        /// <summary>
        /// The components of the active objects, in the order of Objects.
        /// </summary>
        internal static IEnumerable<Component> ActiveComponents()
        {
            return Objects().Where(go => go.activeInHierarchy).SelectMany(go => go.components);
        }

        internal static void Clear()
        {
            buildList.Clear();
            requested = null;
            active = null;
        }

        private static IEnumerable<GameObject> Tree(Transform transform)
        {
            return transform.Cast<Transform>().SelectMany(Tree).Prepend(transform.gameObject);
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Empty for an index outside the build list.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < SceneManager.buildList.Count ? SceneManager.buildList[buildIndex].path : "";
        }
    }
}
