// Stand-in for Unity's scene manager and UI components.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(call => call());
    }

    public class Text : Behaviour { public string text = ""; }
    public class InputField : Component { public string text = ""; }
    public class Image : Behaviour { public Sprite overrideSprite; }
    public class Button : Behaviour { public UnityEvent onClick = new UnityEvent(); }

    public class Scrollbar : Behaviour
    {
        public float size;
        float _value;
        public UnityEvent onValueChanged = new UnityEvent();
        /// <summary>
        /// Unity clamps to 0..1 and fires only on change; this stub keeps any value, always firing.
        /// </summary>
        public float value { get => _value; set { _value = value; onValueChanged.Invoke(); } }
    }
}
