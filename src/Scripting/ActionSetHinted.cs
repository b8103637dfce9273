/*
 * Turns hints on or off by key through Hintable.SetByKey, using the serialized Key and State,
 * where State defaults to true.
 */
using UnityEngine;

namespace Scripting
{
    [CreateAssetMenu(menuName = "Actions/Hint Set")]
    public class ActionSetHinted : BaseAction
    {
        public string Key;
        public bool State = true;

        public override void Fire()
        {
            Hintable.SetByKey(this.Key, this.State);
        }
    }
}
