/*
 * Turns a target object on or off based on a test against the current selection. The base class
 * evaluates again on every selection change and applies the result through an invert flag.
 * Subclasses supply Evaluate: a check for factories among the selection's children, a check for an
 * Inventory component, or a check of the selection's runtime type against a flag set. Only the
 * factory check reacts to later changes, by following the selected planet's factory event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public abstract class BaseConditionalDisplay : SelectorListenerBehavior<Component>
    {
        [SerializeField]
        private GameObject m_target;
        
        [Tooltip("If set, the Target will be disabled if the conditions are met. Otherwise, it will be enabled.")]
        [SerializeField]
        private bool m_invert;

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();
            UpdateEnabled();
        }

        protected void UpdateEnabled()
        {
            // When the target is unset, the whole update does nothing and Evaluate is not called.
            if (m_target != null)
            {
                // Result by case: true with invert off activates, true with invert on deactivates,
                // false with invert off deactivates, and false with invert on activates.
                bool evaluation = Evaluate();
                
                // XOR evaluation with m_invert
                m_target.SetActive(!(m_invert == evaluation));
            }
        }

        public abstract bool Evaluate();
    }
    
    public class IfHasFactories : BaseConditionalDisplay
    {
        [Tooltip("Check for raw resource production?")]
        [SerializeField]
        private bool m_raw = true;

        [Tooltip("Check for manufactured resource production?")]
        [SerializeField]
        private bool m_manufactured = true;

        /// <summary>
        /// Scratch list shared by every instance and cleared before each fill, so results are only
        /// meaningful within a single Evaluate call.
        /// </summary>
        private static List<Factory> s_factoryBuffer = new List<Factory>();

        /// <summary>
        /// The planet whose factory event is currently hooked, kept so the hook can be removed when
        /// the selection moves.
        /// </summary>
        private Planet m_subscribedPlanet;

        public override bool Evaluate()
        {
            if (ParentSelectedObject != null)
            {
                s_factoryBuffer.Clear();
                ParentSelectedObject.GetComponentsInChildren(s_factoryBuffer);
                
                // Returns on the first factory in an enabled category; with both flags off the
                // result is always false.
                foreach (Factory factory in s_factoryBuffer)
                {
                    if (factory.Produces is ResourceData && m_raw)
                    {
                        return true;
                    }
                    if (factory.Produces is RecipeData && m_manufactured)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            // The old planet is unhooked before the new one is taken, so at most one planet's
            // event feeds this display, and a selection that is not a planet leaves nothing
            // hooked.
            if (m_subscribedPlanet)
            {
                m_subscribedPlanet.OnFactoriesChanged -= OnFactoriesChanged;
            }

            m_subscribedPlanet = ParentSelectedObject as Planet;

            if (m_subscribedPlanet)
            {
                m_subscribedPlanet.OnFactoriesChanged += OnFactoriesChanged;
            }
        }

        private void OnFactoriesChanged(Planet sender, FactoriesChangedEventArgs args)
        {
            UpdateEnabled();
        }
    }

    public class IfHasInventory : BaseConditionalDisplay
    {
        public override bool Evaluate()
        {
            // Looks only at the selected object itself, not its children, unlike the factory
            // check.
            return ParentSelectedObject != null && ParentSelectedObject.GetComponent<Inventory>() != null;
        }
    }

    public class IfIs : BaseConditionalDisplay
    {
        [Tooltip("Valid object types. Uses 'or' semantics.")]
        [EnumFlag]
        public IsType Type = IsType.Planet;
        
        /// <summary>
        /// Flag values let several types be combined; e.g. Planet | Spaceship, value 5, passes for
        /// either type.
        /// </summary>
        [Flags]
        public enum IsType
        {
            Planet = 1 << 0,
            TradeRoute = 1 << 1,
            Spaceship = 1 << 2,
            TradeRouteNode = 1 << 3,
        }
        
        /// <summary>
        /// An empty flag set or a null selection never passes, because `is` is false for null.
        /// </summary>
        public override bool Evaluate()
        {
            if ((Type & IsType.Planet) != 0 && ParentSelectedObject is Planet)
            {
                return true;
            }
            if ((Type & IsType.TradeRoute) != 0 && ParentSelectedObject is TradeRoute)
            {
                return true;
            }
            if ((Type & IsType.Spaceship) != 0 && ParentSelectedObject is Spaceship)
            {
                return true;
            }
            if ((Type & IsType.TradeRouteNode) != 0 && ParentSelectedObject is TradeRouteNode)
            {
                return true;
            }

            return false;
        }
    }
}
