/*
 * Buys a ship of one configured type for the selected trade route and keeps the button's
 * interactable state matched to whether that purchase is possible. Besides its own route
 * selection, it gets a company selector listener on the same object in Awake and hooks that
 * listener's selection, subscribe and unsubscribe callbacks, so the current company's money, fleet
 * cap and fleet size events are followed. OnDestroy removes those hooks again. Route changes and
 * company changes all end in UpdateEnabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace UI
{
    public class AddShipButton : SelectorListenerButton<TradeRoute>
    {
        [FormerlySerializedAs("ShipType")]
        [SerializeField]
        private SpaceshipData m_shipType;

        /// <summary>
        /// Assigned in Awake and read by UpdateEnabled as the source of the company whose money and
        /// fleet are checked, so UpdateEnabled depends on Awake having run first.
        /// </summary>
        private SelectorListenerBehavior<Company> m_companyListener;
        
        protected override void Awake()
        {
            base.Awake();

            m_companyListener = this.GetOrAddComponent<CompanySelectorListenerBehavior>();
            // These hooks let the button react to company events without being a company listener
            // itself; the subscribe and unsubscribe pair attach and detach the per-company
            // handlers.
            m_companyListener.SubscribeSelectionChanged(OnCompanyChanged);
            m_companyListener.SubscribeSubscribeEvents(OnCompanySubscribeEvents);
            m_companyListener.SubscribeUnsubscribeEvents(OnCompanyUnsubscribeEvents);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unity's boolean check is false for a destroyed component, so the unhooking is
            // skipped when the listener is already gone during teardown.
            if (m_companyListener)
            {
                m_companyListener.UnsubscribeSelectionChanged(OnCompanyChanged);
                m_companyListener.UnsubscribeSubscribeEvents(OnCompanySubscribeEvents);
                m_companyListener.UnsubscribeUnsubscribeEvents(OnCompanyUnsubscribeEvents);
            }
        }

        private void OnCompanyChanged(Company obj)
        {
            UpdateEnabled();
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateEnabled();
        }

        /// <summary>
        /// Removal in OnCompanyUnsubscribeEvents mirrors these three lines exactly, so a company
        /// that stops being followed keeps none of these handlers.
        /// </summary>
        private void OnCompanySubscribeEvents(Company obj)
        {
            obj.OnMoneyChanged += OnCompanyMoneyChanged;
            obj.OnFleetCapChanged += OnCompanyFleetCapChanged;
            obj.OnFleetSizeChanged += OnCompanyFleetSizeChanged;
        }

        private void OnCompanyUnsubscribeEvents(Company obj)
        {
            obj.OnMoneyChanged -= OnCompanyMoneyChanged;
            obj.OnFleetCapChanged -= OnCompanyFleetCapChanged;
            obj.OnFleetSizeChanged -= OnCompanyFleetSizeChanged;
        }

        private void OnCompanyFleetSizeChanged(Company arg1, int arg2)
        {
            UpdateEnabled();
        }

        private void OnCompanyFleetCapChanged(Company arg1, PeriodicInt arg2)
        {
            UpdateEnabled();
        }

        private void OnCompanyMoneyChanged(Company sender, PeriodicInt money)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// Enabled only if a route is selected, the company can pay the cost and FleetSize is
        /// strictly below FleetCapacity, so a full fleet of 5/5 disables it.
        /// </summary>
        private void UpdateEnabled()
        {
            // Must be re-evaluated on route, money, fleet size and fleet cap changes, which is why
            // all of them are followed.
            m_button.interactable = ParentSelectedObject != null &&
                                  m_companyListener.ParentSelectedObject != null &&
                                  // Player can afford it
                                  m_companyListener.ParentSelectedObject.Money >= m_shipType.Cost &&
                                  // Player has fleet space
                                  m_companyListener.ParentSelectedObject.FleetSize < m_companyListener.ParentSelectedObject.FleetCapacity;
        }

        /// <summary>
        /// Pay is tried first, and the ship is created only when it succeeds. The new ship gets its
        /// type, is initialized, gets the player company as owner, is given this route, and spawns
        /// at the route's first node; First throws if the route has no nodes.
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();

            // Try to pay for the ship
            if (InGameManager.Instance.PlayerCompany.Pay(m_shipType.Cost))
            {
                // Add a ship to this route
                Spaceship ship = SaveLoad.InstantiatePersistent(GlobalManager.Instance.GlobalData.SpaceshipPrefab);
                ship.Type = m_shipType;
                ship.InitializeNew();
                ship.Owner = InGameManager.Instance.PlayerCompany;
                ship.SetRoute(ParentSelectedObject);
                ship.SpawnAtNode(ParentSelectedObject.Nodes.First());
            }
        }
    }
}
