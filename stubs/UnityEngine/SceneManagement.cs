// Stand-in for Unity's scenes: named scenes holding their root objects, one of them active.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public bool IsValid() { return m_Name != null; }
        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return GameObject.All.Where(g => g.transform.parent == null && g.m_Scene.m_Name == self.m_Name).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<Scene> s_Scenes = new List<Scene> { new Scene { m_Name = "Main" } };
        static Scene s_Active = s_Scenes[0];

        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneByName(string name) { return s_Scenes.FirstOrDefault(s => s.m_Name == name); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            s_Active = scene;
            return true;
        }

        // The start names its scene; a load makes a new empty scene of that name the active one.
        public static Scene CreateScene(string name)
        {
            var scene = GetSceneByName(name);
            if (!scene.IsValid()) s_Scenes.Add(scene = new Scene { m_Name = name });
            return scene;
        }
        public static AsyncOperation LoadSceneAsync(string name)
        {
            // Unlike Unity, which loads the scene's contents in the background and replaces the
            // loaded scenes, this stub at once makes an empty scene of that name the active one.
            SetActiveScene(CreateScene(name));
            return new AsyncOperation();
        }
        public static AsyncOperation LoadSceneAsync(int index)
        {
            return LoadSceneAsync(index < s_Scenes.Count ? s_Scenes[index].m_Name : "Scene" + index);
        }
    }
}
