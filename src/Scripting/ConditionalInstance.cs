using System;

namespace Scripting
{
    /// <summary>
    /// One condition slot of a conversation link or script trigger; an empty slot passes.
    /// </summary>
    [Serializable]
    public class ConditionalInstance
    {
        public BaseConditional Conditional;

        public bool Evaluate()
        {
            return !Conditional || Conditional.Evaluate();
        }
    }
}
