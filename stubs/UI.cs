// Stand-in for the Unity engine: the UI, TextMeshPro and scene-loading types that the game's
// scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke()
        {
            foreach (var call in calls.ToList())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The engine's part registers each scene's builder under its name.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        // Removes the current scene's objects and builds the named scene.
        public static void LoadScene(string sceneName)
        {
            foreach (var go in Engine.objects)
                go.destroyed = true;
            Engine.objects.Clear();
            scenes[sceneName]();
        }
    }
}
