/*
 * Singleton that holds the management tab's visibility flag; SetManagementVisible stores the flag
 * and then activates or deactivates the GameObject to match it.
 */
using UnityEngine;

namespace UI
{
    public class PlanetManagementTab : SingletonBehavior<PlanetManagementTab>
    {
        private bool m_isVisible = true;

        public bool IsVisible
        {
            get { return m_isVisible; }
        }

        public void SetManagementVisible(bool state)
        {
            m_isVisible = state;

            gameObject.SetActive(IsVisible);
        }
    }
}
