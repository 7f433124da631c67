// Stand-in of the Unity engine (headless): UI widgets hold their values and draw nothing.
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;

        // A canvas fills the screen.
        internal override void OnBlank() { ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    // Measured with a nominal font of size 14: every character 0.55 of the size wide, lines 1.15 high;
    // lines wrap at the width of the text's rectangle.
    public class Text : Graphic
    {
        const float font_size = 14f, char_width = 0.55f * font_size, line_height = 1.15f * font_size;
        public string text = "";
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in (text ?? "").Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * char_width;
            }
        }
        public float preferredHeight
        {
            get
            {
                int per_line = Mathf.Max(1, Mathf.FloorToInt(rectTransform.rect.width / char_width));
                int lines = 0;
                foreach (string line in (text ?? "").Split('\n')) lines += Mathf.Max(1, Mathf.CeilToInt(line.Length / (float)per_line));
                return lines * line_height;
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image { get { return targetGraphic as Image; } }
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // As the editor makes a button: an Image on its object (the target graphic) and a child "Text".
        internal override void OnBlank()
        {
            targetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
            GameObject label = new GameObject("Text", gameObject.is_asset);
            label.transform.SetParent(transform, false);
            label.AddComponent<Text>();
        }
    }

    public class Slider : Selectable
    {
        // Not clamped: the game sets values within the range the inspector gave.
        public float value;
    }

    public class Toggle : Selectable
    {
        // Off until the player ticks it (the game's views start their toggles off).
        public bool isOn;
    }
}
