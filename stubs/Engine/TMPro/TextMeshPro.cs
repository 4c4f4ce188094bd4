// Stand-in for TextMesh Pro's TMPro.TMP_Text, TextMeshProUGUI and TMP_FontAsset (package not available here): nothing is drawn; the text prints to the console when it changes.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { SetText(this, ref m_Text, value); }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
