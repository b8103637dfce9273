/*
 * Creates one UpgradeShipButton, through the sibling Populator, for each type listed in
 * CanUpgradeTo of the selected Spaceship's type. It rebuilds on a selection change and when the
 * ship raises OnShipTypeChanged, because a new type brings a different upgrade list.
 */
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(Populator))]
    public class ShipUpgradePopulator : SelectorListenerBehavior<Spaceship>
    {
        protected override void OnParentSelectedObjectChanged()
        {
            base.OnParentSelectedObjectChanged();

            Repopulate();
        }

        protected override void SubscribeEvents(Spaceship target)
        {
            base.SubscribeEvents(target);

            target.OnShipTypeChanged += OnShipTypeChanged;
        }

        protected override void UnsubscribeEvents(Spaceship target)
        {
            base.UnsubscribeEvents(target);

            target.OnShipTypeChanged -= OnShipTypeChanged;
        }

        private void OnShipTypeChanged(Spaceship sender, SpaceshipData type)
        {
            Repopulate();
        }

        private void Repopulate()
        {
            var populator = GetComponent<Populator>();

            populator.BeginPopulate();

            // Unity's object test treats a destroyed ship as absent, which leaves the list empty.
            if (ParentSelectedObject)
            {
                foreach (var canUpgradeType in ParentSelectedObject.Type.CanUpgradeTo)
                {
                    var button = populator.ActivateOrClone<UpgradeShipButton>();

                    button.ShipType = canUpgradeType;
                }
            }

            populator.FinishPopulate();
        }
    }
}
