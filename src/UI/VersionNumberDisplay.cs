/*
 * Writes the version string into the sibling Text once at Awake; it is not updated after that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class VersionNumberDisplay : PeriodicBehavior
    {
        protected override void Awake()
        {
            base.Awake();
            this.GetComponent<Text>().text = Version.GetString();
        }
    }
}
