/*
 * Shows an upgrade icon for the selected planet. The icon is hidden unless the planet can level
 * up, and it is tinted and pulsed by whether the player can afford the level-up cost. UpdateState
 * recomputes both flags on start, on a selection change, on player tech or money events, and on
 * planet level events. Update advances the pulse only while the cost is affordable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UpgradePlanetIndicator : SelectorListenerBehavior<Planet>
    {
        [SerializeField]
        private Image m_upgradeIcon;
        [SerializeField]
        private Image m_pulse;

        public Color IconEnabledColor = Color.white;
        public Color IconDisabledColor = Color.white;
        public float PulsePeriod = 2f;

        private bool m_isEnabled = true;
        /// <summary>
        /// Visibility goes through a CanvasGroup, added on first use, so hiding also makes the
        /// indicator non-interactive and lets raycasts pass through it.
        /// </summary>
        public bool IsEnabled
        {
            get { return m_isEnabled;}
            set
            {
                // The group is only touched when the value flips, so the starting true value never
                // writes to the CanvasGroup.
                if (m_isEnabled != value)
                {
                    m_isEnabled = value;
                    CanvasGroup group = GameObjectUtility.GetOrAddComponent<CanvasGroup>(this.gameObject);
                    group.alpha = m_isEnabled ? 1f : 0f;
                    group.interactable = m_isEnabled;
                    group.blocksRaycasts = m_isEnabled;
                }
            }
        }

        private bool m_canAfford = true;
        /// <summary>
        /// A change resets the pulse to fully transparent and swaps the icon between the enabled
        /// and disabled colours; setting the same value again does nothing.
        /// </summary>
        public bool CanAfford
        {
            get { return m_canAfford; }
            set
            {
                if (m_canAfford != value)
                {
                    m_canAfford = value;
                    m_pulseProgress = 0;
                    Color pulseColor = m_pulse.color;
                    pulseColor.a = 0f;
                    m_pulse.color = pulseColor;

                    m_upgradeIcon.color = this.CanAfford ? IconEnabledColor : IconDisabledColor;
                }
            }
        }

        private float m_pulseProgress;
        /// <summary>
        /// Alpha follows (sin(2πp)+1)/4, so it ranges from 0 to 0.5. For example, p = 0 gives 0.25,
        /// p = 0.25 gives 0.5 and p = 0.75 gives 0.
        /// </summary>
        private float PulseProgress
        {
            get { return m_pulseProgress; }
            set
            {
                m_pulseProgress = value;
                Color pulseColor = m_pulse.color;
                pulseColor.a = (Mathf.Sin(m_pulseProgress*2*Mathf.PI) + 1)/4f;
                m_pulse.color = pulseColor;
            }
        }

        protected override void Start()
        {
            base.Start();
            InGameManager.OnPlayerCompanyTechChanged += OnPlayerCompanyTechChanged;
            InGameManager.OnPlayerCompanyMoneyChanged += OnPlayerCompanyMoneyChanged;
            UpdateState();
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

            if (this.CanAfford)
            {
                // Uses unscaled time, so the pulse keeps going when the time scale changes, and it
                // completes one cycle every PulsePeriod seconds. The progress value keeps growing,
                // which is harmless because sin repeats.
                this.PulseProgress += Time.unscaledDeltaTime/PulsePeriod;
            }
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateState();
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
            UpdateState();
        }

        private void OnPlayerCompanyMoneyChanged(Company arg1, PeriodicInt arg2)
        {
            UpdateState();
        }

        private void OnPlanetLevelChanged(Planet arg1, int arg2)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // Both flags are false when no planet is selected; CanAfford is also false when there
            // is no player company.
            this.IsEnabled = this.ParentSelectedObject != null && this.ParentSelectedObject.CanLevelUp;
            this.CanAfford = this.ParentSelectedObject != null &&
                             (InGameManager.Instance.PlayerCompany &&
                              InGameManager.Instance.PlayerCompany.Money >= this.ParentSelectedObject.LevelUpCost);
        }
    }
}
