// Stand-in for Unity UI (UnityEngine.UI) and TextMeshPro (TMPro): plain components holding what the
// game's scripts read and write; the host reads them to print a screen and calls the buttons' handlers.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        float current;
        public float value { get => current; set => current = Mathf.Clamp(value, 0, 1); }
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Action onClick;
    }

    public class RawImage : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class HorizontalLayoutGroup : MonoBehaviour { }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public float alpha = 1;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
        public Action<string> onSubmit;
    }
}
