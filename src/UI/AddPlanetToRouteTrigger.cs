/*
 * Pointer-driven version of the add-planet button. Clicking the object passes the selected trade
 * route node to PlayerActions.AddPlanetToRoute and plays the click sound, and hovering plays the
 * hover sound, both through the shared UI audio source.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class AddPlanetToRouteTrigger : SelectorListenerBehavior<TradeRouteNode>, IPointerClickHandler, IPointerEnterHandler
    {
        [SerializeField]
        private AudioClip m_clickAudio;

        [SerializeField]
        private AudioClip m_hoverAudio;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            if (ParentSelectedObject != null)
            {
                PlayerActions.AddPlanetToRoute(ParentSelectedObject);

                // The click sound plays only after a node was actually passed on, and an unset
                // clip is skipped.
                if (m_clickAudio)
                {
                    GlobalManager.Instance.UiAudioSource.PlayOneShot(m_clickAudio);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (m_hoverAudio)
            {
                GlobalManager.Instance.UiAudioSource.PlayOneShot(m_hoverAudio);
            }
        }
    }
}
