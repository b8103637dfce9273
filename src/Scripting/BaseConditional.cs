/*
 * A scriptable condition asset; each subclass decides in Evaluate whether it holds.
 */
using UnityEngine;

namespace Scripting
{
    public abstract class BaseConditional : ScriptableObject
    {
        public abstract bool Evaluate();
    }
}
