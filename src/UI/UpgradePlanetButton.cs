/*
 * Enables the planet upgrade button only when the selected planet is below its level cap, has all
 * its demands met, and the player company has at least the level-up cost. The same check runs on
 * start, on a selection change, on player tech or money events, on the planet's level events, and
 * again every frame in Update. Clicking asks PlayerActions to upgrade the selected planet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UpgradePlanetButton : SelectorListenerButton<Planet>
    {
        protected override void Start()
        {
            base.Start();
            // These are static events, so they are removed in OnDestroy to stop the handlers from
            // outliving this button.
            InGameManager.OnPlayerCompanyTechChanged += OnPlayerCompanyTechChanged;
            InGameManager.OnPlayerCompanyMoneyChanged += OnPlayerCompanyMoneyChanged;
            UpdateEnabled();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            InGameManager.OnPlayerCompanyTechChanged -= OnPlayerCompanyTechChanged;
            InGameManager.OnPlayerCompanyMoneyChanged -= OnPlayerCompanyMoneyChanged;
        }

        protected override void Update()
        {
            base.Update();
            // Recomputed every frame as well, which also covers changes that raise no event, such
            // as demand satisfaction.
            UpdateEnabled();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateEnabled();
        }

        protected override void SubscribeEvents(Planet target)
        {
            base.SubscribeEvents(target);
            target.OnLevelChanged += OnPlanetLevelChanged;
        }

        protected override void UnsubscribeEvents(Planet target)
        {
            base.UnsubscribeEvents(target);
            target.OnLevelChanged -= OnPlanetLevelChanged;
        }

        private void OnPlayerCompanyTechChanged(Company sender, TechnologyChangedEventData args)
        {
            UpdateEnabled();
        }

        private void OnPlayerCompanyMoneyChanged(Company arg1, PeriodicInt arg2)
        {
            UpdateEnabled();
        }

        private void OnPlanetLevelChanged(Planet sender, int newLevel)
        {
            UpdateEnabled();
        }

        public override void OnClick()
        {
            base.OnClick();

            // A click with no planet selected does nothing beyond the base click behaviour.
            if (ParentSelectedObject)
            {
                PlayerActions.UpgradePlanet(ParentSelectedObject);
            }
        }

        /// <summary>
        /// Example: a planet below its cap with all demands satisfied and a level-up cost of 600
        /// stays disabled while the player has 500 money, and enables once money reaches 600.
        /// </summary>
        private void UpdateEnabled()
        {
            if (m_button)
            {
                if (this.ParentSelectedObject == null)
                {
                    m_button.interactable = false;
                }
                else
                {
                    Company company = InGameManager.Instance.PlayerCompany;
                    m_button.interactable = !this.ParentSelectedObject.IsLevelCapped &&
                                            this.ParentSelectedObject.AllDemandsSatisfied &&
                                            company.Money >= this.ParentSelectedObject.LevelUpCost;
                }
            }
        }
    }
}
