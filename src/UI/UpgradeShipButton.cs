/*
 * Offers an upgrade of the selected spaceship to one set ship type, with a label naming that type
 * and its cost. The button is enabled when the type needs no technology, or when the ship's owner
 * has the required technology. The owner's technology changed event is followed so this can
 * update. On click, the player pays the cost, the amount is added to the ship's sunk cost, and the
 * ship changes type.
 */
using UnityEngine.UI;

namespace UI
{
    public class UpgradeShipButton : SelectorListenerButton<Spaceship>
    {
        private SpaceshipData m_shipType;
        public Text Text;

        public SpaceshipData ShipType
        {
            get { return m_shipType; }
            set
            {
                this.m_shipType = value;
                // Example: a type with DisplayName Frigate and cost 120 gives "Upgrade to Frigate
                // [120]". The setter reads m_shipType and Text directly, so both need to be set.
                this.Text.text = "Upgrade to " + m_shipType.DisplayName + " [" + m_shipType.Cost + "]";
                UpdateEnabled();
            }
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateEnabled();
        }

        /// <summary>
        /// Holds the company captured at subscribe time, so the handler is removed from that
        /// company even if the ship's owner changes later.
        /// </summary>
        private Company m_subscribedOwner;
        protected override void SubscribeEvents(Spaceship target)
        {
            base.SubscribeEvents(target);
            m_subscribedOwner = target.Owner;
            if (m_subscribedOwner)
            {
                m_subscribedOwner.OnTechnologyChanged += OnOwnerTechnologyChanged;
            }
        }

        protected override void UnsubscribeEvents(Spaceship target)
        {
            base.UnsubscribeEvents(target);
            if (m_subscribedOwner)
            {
                m_subscribedOwner.OnTechnologyChanged -= OnOwnerTechnologyChanged;
                m_subscribedOwner = null;
            }
        }

        private void OnOwnerTechnologyChanged(Company sender, TechnologyChangedEventData arg2)
        {
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            if (m_shipType == null)
            {
                m_button.interactable = false;
            }
            else
            {
                // A type with no required technology is interactable even when no ship is
                // selected. Otherwise a selected ship whose owner has the technology is needed.
                m_button.interactable = m_shipType.RequiredTech == null ||
                                        this.ParentSelectedObject != null &&
                                        this.ParentSelectedObject.Owner != null &&
                                        this.ParentSelectedObject.Owner.HasTechnology(m_shipType.RequiredTech);
            }
        }

        public override void OnClick()
        {
            base.OnClick();

            // Pay is only attempted when a ship is selected, and the ship is changed only when
            // payment succeeds.
            if (this.ParentSelectedObject != null && InGameManager.Instance.PlayerCompany.Pay(ShipType.Cost))
            {
                // The ship's sunk cost grows by the price paid.
                this.ParentSelectedObject.SunkCost = this.ParentSelectedObject.SunkCost + ShipType.Cost;
                this.ParentSelectedObject.Type = ShipType;
            }
        }
    }
}
