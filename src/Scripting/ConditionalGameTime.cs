using UnityEngine;

namespace Scripting
{
    /// <summary>
    /// This conditional checks if the game has elapsed a certain amount of game time.
    /// </summary>
    [CreateAssetMenu(menuName = "Conditionals/Game Time")]
    public class ConditionalGameTime : BaseConditional
    {
        /// <summary>
        /// The elapsed game time to test against.
        /// </summary>
        [Tooltip("The total game time that must elapse.")]
        public float Time = 3;

        /// <summary>
        /// Uses &gt;=, so the condition is met once elapsed time reaches Time; after that it stays
        /// true while elapsed time only grows.
        /// </summary>
        public override bool Evaluate()
        {
            return InGameManager.Instance.GameTimeElapsed >= this.Time;
        }
    }
}
