/*
 * Lists the factories found under the selected object, one populator entry each, filtered by
 * whether each produces a RecipeData or a ResourceData. Each entry gets the factory on its Factory
 * selector and the factory's product on its Produceable selector, where the entry has those
 * components. It listens to OnFactoriesChanged only when the selection is a Planet. Any other
 * component refreshes only when the selection changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(Populator))]
    public class ProductionDisplay : SelectorListenerBehavior<Component>
    {
        [Tooltip("Include raw resource production?")]
        [SerializeField]
        private bool m_includeRaw = true;

        [Tooltip("Include manufactured resource production?")]
        [SerializeField]
        private bool m_includeManufactured = true;

        private static List<Factory> s_factoryBuffer = new List<Factory>();

        protected override void SubscribeEvents(Component target)
        {
            base.SubscribeEvents(target);

            // The target is a Component, so the cast yields null for any non-Planet selection and
            // the subscription is skipped; UnsubscribeEvents mirrors this check.
            var asPlanet = target as Planet;
            if (asPlanet)
            {
                asPlanet.OnFactoriesChanged += OnFactoriesChanged;
            }
        }

        protected override void UnsubscribeEvents(Component target)
        {
            base.UnsubscribeEvents(target);
            
            var asPlanet = target as Planet;
            if (asPlanet)
            {
                asPlanet.OnFactoriesChanged -= OnFactoriesChanged;
            }
        }

        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            Repopulate();
        }

        private void OnFactoriesChanged(Planet sender, FactoriesChangedEventArgs args)
        {
            Repopulate();
        }

        private void Repopulate()
        {
            var populator = GetComponent<Populator>();

            populator.BeginPopulate();

            if (ParentSelectedObject != null)
            {
                s_factoryBuffer.Clear();

                // Collects Factory components on the selected object itself and on its active
                // children.
                ParentSelectedObject.GetComponentsInChildren(s_factoryBuffer);

                foreach (var factory in s_factoryBuffer)
                {
                    // && binds tighter than ||, so a factory is skipped when it makes a recipe and
                    // manufactured output is excluded, or when it makes a raw resource and raw
                    // output is excluded. Products of any other type are always listed.
                    if (factory.Produces is RecipeData && !m_includeManufactured
                        || factory.Produces is ResourceData && !m_includeRaw
                        )
                    {
                        continue;
                    }

                    // The untyped entry may lack either selector, so each is looked up and set
                    // only when it is present.
                    var display = populator.ActivateOrClone();
                   
                    var factorySelector = display.GetComponent<SelectorBehavior<Factory>>();
                    if (factorySelector)
                    {
                        factorySelector.SelectedObject = factory;
                    }

                    var producableSelector = display.GetComponent<SelectorBehavior<Produceable>>();
                    if (producableSelector)
                    {
                        producableSelector.SelectedObject = factory.Produces;
                    }
                }

                s_factoryBuffer.Clear();
            }

            populator.FinishPopulate();
        }
    }
}
