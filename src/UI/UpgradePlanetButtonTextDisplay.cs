/*
 * Adds the selected planet's level-up cost in brackets to the button label. A
 * PlanetSelectorListenerBehavior on the same object reports selection changes. This class moves
 * its level changed subscription to each newly selected planet and refreshes the text on every
 * selection or level change. The editor placeholder reserves room for a four-digit cost.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof (Text))]
    public class UpgradePlanetButtonTextDisplay : ButtonTextDisplay
    {
        private PlanetSelectorListenerBehavior m_listenerBehavior;
        private Planet m_subscribedPlanet;

        protected override void Awake()
        {
            base.Awake();
            // Adds the listener if it is missing, so the text works without one being set up by
            // hand, and registers for selection changes; OnDestroy unregisters.
            m_listenerBehavior = GameObjectUtility.GetOrAddComponent<PlanetSelectorListenerBehavior>(this.gameObject);
            m_listenerBehavior.SubscribeSelectionChanged(OnParentSelectedObjectChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_listenerBehavior)
            {
                m_listenerBehavior.UnsubscribeSelectionChanged(OnParentSelectedObjectChanged);
            }

            if (m_subscribedPlanet != null)
            {
                m_subscribedPlanet.OnLevelChanged -= OnLevelChanged;
            }
        }

        /// <summary>
        /// The level handler is removed from the previous planet before the new planet is hooked,
        /// so only the current planet's level changes refresh the text.
        /// </summary>
        private void OnParentSelectedObjectChanged(Planet planet)
        {
            if (m_subscribedPlanet != null)
            {
                m_subscribedPlanet.OnLevelChanged -= this.OnLevelChanged;
            }

            m_subscribedPlanet = planet;
            if (m_subscribedPlanet != null)
            {
                m_subscribedPlanet.OnLevelChanged += OnLevelChanged;
            }

            RefreshText();
        }

        private void OnLevelChanged(Planet sender, int newLevel)
        {
            RefreshText();
        }

        /// <summary>
        /// Example: base text "Upgrade" and a cost of 250 become "Upgrade [250]". No cost is added
        /// when no planet is selected or the planet has reached its all-time level cap.
        /// </summary>
        protected override void RefreshText(string text)
        {
            // The planet is read from the listener rather than from m_subscribedPlanet.
            Planet planet = m_listenerBehavior.ParentSelectedObject;
            if (planet != null && !planet.IsAllTimeLevelCapped)
            {
                int cost = planet.LevelUpCost;
                text += " [" + cost.ToString() + "]";
            }

            base.RefreshText(text);
        }

        protected override void RefreshTextPlaceholder(string text)
        {
            // Four zeros stand in for the cost so the placeholder is about as wide as a real
            // label.
            text += " [0000]";
            base.RefreshTextPlaceholder(text);
        }
    }
}
