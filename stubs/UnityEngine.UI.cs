// Stand-in for Unity's UI package (UnityEngine.UI) and its event system (UnityEngine.EventSystems):
// the components that the game sets, and the touch trigger that the scene wires to a cell.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Passes a finger's press, entry and lift on its object to what the scene wired to them.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
        public UnityEvent pointerDown = new UnityEvent();
        public UnityEvent pointerEnter = new UnityEvent();
        public UnityEvent pointerUp = new UnityEvent();
    }
}
