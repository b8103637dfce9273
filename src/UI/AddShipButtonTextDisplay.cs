/*
 * Adds the configured ship type's cost in brackets before the base adds the key binding, giving
 * e.g. "Freighter [500] [F]". The editor preview adds a fixed " [000000]" instead of a real cost.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    public class AddShipButtonTextDisplay : ButtonTextDisplay
    {
        [SerializeField]
        private SpaceshipData m_shipType;

        protected override void RefreshText(string text)
        {
            if (m_shipType != null)
            {
                text += $" [{m_shipType.Cost}]";
            }

            base.RefreshText(text);
        }

        protected override void RefreshTextPlaceholder(string text)
        {
            text += " [000000]";

            base.RefreshTextPlaceholder(text);
        }
    }
}
