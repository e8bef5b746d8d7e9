// Stand-in for Unity's UI (UnityEngine.UI) and for UI Extensions' HorizontalScrollSnap
// (UnityEngine.UI.Extensions): the members the game calls, nothing drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        private float fill = 1;

        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition;
    }
}

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : Component
    {
        public int CurrentPage;

        // What the scene hooks to the page change: (new page, previous page).
        public Action<int, int> OnSelectionPageChangedEvent;

        public void GoToScreen(int screenIndex)
        {
            int previous = CurrentPage;
            CurrentPage = screenIndex;
            OnSelectionPageChangedEvent?.Invoke(screenIndex, previous);
        }
    }
}
