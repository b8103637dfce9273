using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Colours a row by playthrough, so saves from the same playthrough share a hue; the empty row
    /// is white.
    /// </summary>
    public class SaveMetadataColorDisplay : SelectorListenerBehavior<SaveGameMetadata>
    {
        private Graphic m_graphic;

        protected override void Awake()
        {
            base.Awake();

            m_graphic = GetComponent<Graphic>();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            if (ParentSelectedObject == null)
            {
                m_graphic.color = Color.white;
            }
            else
            {
                var hash = ParentSelectedObject.PlaythroughId.GetHashCode();
                // The hash, taken as unsigned, modulo 255 is scaled to a hue; e.g. a hash of 510 gives
                // 0, and 300 gives 45/255.
                m_graphic.color = Color.HSVToRGB(((uint)hash % 0xff) / 255f, 1f, 1f);
            }
        }
    }
}
