// Stand-in for TextMesh Pro (TMPro): the UI and the world-space text components, holding their text.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
