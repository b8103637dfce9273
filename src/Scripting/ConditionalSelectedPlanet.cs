using System.Linq;
using UnityEngine;

namespace Scripting
{
    /// <summary>
    /// Planet filter: a planet passes when it matches every field that is set. Evaluate() tests the
    /// selected planet.
    /// </summary>
    [CreateAssetMenu(menuName = "Conditionals/Selected Planet")]
    public class ConditionalSelectedPlanet : BaseConditional
    {
        public BiomeData Biome;
        [Tooltip("A resource the planet must produce.")]
        public ResourceData Produces;
        [Tooltip("A resource the planet must demand.")]
        public ResourceData Demands;

        public override bool Evaluate()
        {
            return Evaluate(Selectable.SelectedObject as Planet);
        }

        public bool Evaluate(Planet planet)
        {
            return planet
                && (!Biome || planet.Biome == Biome)
                && (!Produces || planet.ProducedResources.Contains(Produces))
                && (!Demands || planet.Demands.Contains(Demands));
        }
    }
}
