// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage) (engine not available here): nothing is drawn; a Text prints its new text to the console.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Sets a UI text; an active object prints it when it changes.
        internal static void SetText(Component owner, ref string field, string value)
        {
            value = value ?? string.Empty;
            if (value != field)
            {
                field = value;
                if (owner.gameObject.activeInHierarchy)
                {
                    Console.WriteLine("[" + owner.gameObject.name + "] " + value);
                }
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
            set { SetText(this, ref m_Text, value); }
        }
    }

    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public void SetNativeSize()
        {
            if (texture != null)
            {
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            }
        }
    }
}
