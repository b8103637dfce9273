/*
 * Clears every hint through the shared Hintable helper whenever the action fires.
 */
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Actions/Hint Clear")]
    public class ActionClearHints : BaseAction
    {
        public override void Fire()
        {
            Hintable.ClearAllHints();
        }
    }
}
