/*
 * Keeps SelectedObject set to the player's Company from the current InGameManager. At Start it
 * registers to hear of each new manager instance. It then moves its OnPlayerCompanyChanged
 * subscription from the old instance to the new one. Both registrations are dropped on destroy.
 */
using UnityEngine;

namespace UI
{
    public class PlayerCompanySelector : SelectorBehavior<Company>
    {
        /// <summary>
        /// Manager instance whose OnPlayerCompanyChanged event this component is subscribed to, or
        /// null.
        /// </summary>
        private InGameManager m_registeredInstance;

        protected override void Start()
        {
            base.Start();

            InGameManager.RegisterInstanceSet(OnInGameManagerInstanceSet);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            InGameManager.UnregisterInstanceSet(OnInGameManagerInstanceSet);
            if (m_registeredInstance)
            {
                m_registeredInstance.OnPlayerCompanyChanged -= OnPlayerCompanyChanged;
            }
        }

        private void OnInGameManagerInstanceSet(InGameManager instance)
        {
            if (m_registeredInstance)
            {
                m_registeredInstance.OnPlayerCompanyChanged -= OnPlayerCompanyChanged;
            }

            m_registeredInstance = instance;

            if (m_registeredInstance)
            {
                m_registeredInstance.OnPlayerCompanyChanged += OnPlayerCompanyChanged;
            }

            // A null or destroyed instance clears the selection.
            SelectedObject = m_registeredInstance ? m_registeredInstance.PlayerCompany : null;
        }

        private void OnPlayerCompanyChanged(Company company)
        {
            SelectedObject = company;
        }
    }
}
