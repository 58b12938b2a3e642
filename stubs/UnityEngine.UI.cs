// Stand-in for Unity's UI components (UnityEngine.UI): they hold what the screen would show.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Outline : Behaviour { }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override Component Clone()
        {
            Button b = (Button)base.Clone();
            b.onClick = new ButtonClickedEvent();
            // Copies AddListener listeners to the clone; Unity's Instantiate keeps only persistent
            // ones.
            b.onClick.listeners.AddRange(onClick.listeners);
            return b;
        }

        public class ButtonClickedEvent
        {
            internal List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray()) call();
            }
        }
    }
}
