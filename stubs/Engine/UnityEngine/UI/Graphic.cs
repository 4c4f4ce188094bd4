// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage) (engine not available here): nothing is drawn; a Text prints its new text to the console.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize()
        {
        }

        internal static void Print(Component owner, string text)
        {
            if (owner.gameObject.activeInHierarchy)
            {
                Console.WriteLine("[" + owner.gameObject.name + "] " + text);
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (newText == m_Text)
                {
                    return;
                }
                m_Text = newText;
                Print(this, m_Text);
            }
        }
    }

    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override void SetNativeSize()
        {
            if (texture != null)
            {
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            }
        }
    }
}
