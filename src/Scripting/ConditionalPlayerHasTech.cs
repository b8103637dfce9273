/*
 * True only when a player company exists and owns the serialized technology.
 */
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Conditionals/Player Has Tech")]
    public class ConditionalPlayerHasTech : BaseConditional
    {
        [SerializeField]
        private TechnologyData m_tech;

        public override bool Evaluate()
        {
            // The first check makes the result false, rather than a failed call, when there is no
            // player company yet.
            return InGameManager.Instance.PlayerCompany && InGameManager.Instance.PlayerCompany.HasTechnology(m_tech);
        }
    }
}
