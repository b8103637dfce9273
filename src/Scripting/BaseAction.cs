using UnityEngine;

namespace Scripting
{
    /// <summary>
    /// A scripted effect (conversation node scripts, script triggers).
    /// </summary>
    public abstract class BaseAction : ScriptableObject
    {
        public abstract void Fire();

        /// <summary>
        /// Fires the actions in order; a null array or null entries are skipped.
        /// </summary>
        public static void Fire(BaseAction[] actions)
        {
            if (actions == null)
                return;
            foreach (BaseAction action in actions)
            {
                if (action)
                    action.Fire();
            }
        }
    }
}
