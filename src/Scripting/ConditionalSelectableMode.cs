/*
 * True while the global Selectable.CurrentMode equals the configured mode, which defaults to trade
 * route creation.
 */
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Conditionals/Selectable Mode")]
    public class ConditionalSelectableMode : BaseConditional
    {
        public SelectionMode Mode = SelectionMode.CreateTradeRoute;

        public override bool Evaluate()
        {
            return Selectable.CurrentMode == this.Mode;
        }
    }
}
