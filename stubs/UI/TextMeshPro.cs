// Stand-in for TextMesh Pro: world-space and UI texts and the input field.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>
        /// syncTextInputBox is ignored; only the text is set.
        /// </summary>
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        internal override void CopyFrom(Component source)
        {
            text = ((TMP_Text)source).text;
            color = ((TMP_Text)source).color;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Behaviour
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text { get; set; } = "";

        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
    }
}
