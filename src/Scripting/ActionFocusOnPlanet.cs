/*
 * Points the camera at the first planet in Planet.Instances order that passes the selected-planet
 * filter, then turns on that planet's hint if it has a Hintable component. At most one planet is
 * handled per firing, because the loop ends on the first match.
 */
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Actions/Focus On Planet")]
    public class ActionFocusOnPlanet : BaseAction
    {
        public ConditionalSelectedPlanet Filter;

        public override void Fire()
        {
            foreach (Planet planet in Planet.Instances)
            {
                if (Filter.Evaluate(planet))
                {
                    CameraControl.Instance.FocusOn(planet.transform.position);
                    Hintable hintable = planet.GetComponent<Hintable>();
                    if (!hintable)
                    {
                        // With no Hintable, the camera has already moved, so leaving the loop
                        // simply skips the hint; the effect is the same as the return below.
                        break;
                    }

                    hintable.SetHinted(true);
                    return;
                }
            }
        }
    }
}
