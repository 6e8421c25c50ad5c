// Stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI, TMPro): graphics with a
// colour, images, texts and buttons. Only the host clicks a button, through its onClick event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent : IInstantiateCopy
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        object IInstantiateCopy.CopyForInstantiate()
        {
            // Listeners added with AddListener are carried over to the copy here, whereas Unity's
            // Instantiate copies only persistent listeners set in the Inspector.
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            e.listeners.AddRange(listeners);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture2D texture;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public bool resizeTextForBestFit;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
