/*
 * Shows the surface sprite of the selected Planet's biome, reloading when the selection changes or
 * the planet raises OnBiomeChanged. It writes to a SpriteRenderer and a UI Image on the same
 * GameObject, whichever are present, so one component serves world-space and UI objects alike.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlanetSpriteDisplay : SelectorListenerBehavior<Planet>
    {
        private SpriteRenderer m_spriteRenderer;
        private Image m_image;

        protected override void Awake()
        {
            base.Awake();

            // Either lookup may return null; both are cached once here, and ReloadImage skips any
            // that is missing.
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_image = GetComponent<Image>();
        }

        protected override void SubscribeEvents(Planet target)
        {
            base.SubscribeEvents(target);

            target.OnBiomeChanged += OnBiomeChanged;
        }

        protected override void UnsubscribeEvents(Planet target)
        {
            base.UnsubscribeEvents(target);

            target.OnBiomeChanged -= OnBiomeChanged;
        }

        private void OnBiomeChanged(Planet sender, BiomeData newBiome)
        {
            ReloadImage();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            ReloadImage();
        }

        private void ReloadImage()
        {
            // Uses a null sprite when there is no planet or no biome, which clears the shown image
            // instead of keeping the previous one.
            var newSprite = ParentSelectedObject && ParentSelectedObject.Biome ? ParentSelectedObject.Biome.SurfaceSprite : null;

            if (m_spriteRenderer)
            {
                m_spriteRenderer.sprite = newSprite; 
            }

            if (m_image)
            {
                m_image.sprite = newSprite; 
            }
        }
    }
}
