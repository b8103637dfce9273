/*
 * Walks its triggers every frame, fires any whose conditions all pass, and marks each one in a
 * parallel flag array that Save and Load carry.
 */
using System;
using UnityEngine;

namespace Scripting
{
    /// <summary>
    /// Scenario script of the game: each trigger fires its actions once, the first frame all its
    /// conditions pass. Which triggers have fired is saved.
    /// </summary>
    public class ScriptController : PeriodicBehavior, ISaveLoadable
    {
        [Serializable]
        public class Trigger
        {
            public string Name;
            public ConditionalInstance[] Conditions;
            public BaseAction[] Actions;
        }

        [SerializeField]
        private Trigger[] m_triggers = new Trigger[0];

        private bool[] m_fired;

        public void Save(SaveWriter writer)
        {
            // Written as a count followed by one flag per trigger, in trigger order.
            writer.Write(m_fired.Length);
            foreach (bool fired in m_fired)
                writer.Write(fired);
        }

        public void Load(SaveReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                bool fired = reader.ReadBoolean();
                // Flags beyond the current trigger count are still read so the reader stays
                // aligned, then dropped; triggers without a saved flag stay unfired.
                if (i < m_fired.Length)
                    m_fired[i] = fired;
            }
        }

        public void PostLoad()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // Load writes into this array, so it has to exist before Load runs.
            m_fired = new bool[m_triggers.Length];
        }

        protected override void Update()
        {
            base.Update();
            // Nothing runs while a game is being set up or loaded.
            if (GlobalManager.IsLoading)
                return;
            for (int i = 0; i < m_triggers.Length; i++)
            {
                if (!m_fired[i] && AllPass(m_triggers[i].Conditions))
                {
                    // Marked before the actions run, so a trigger whose action throws still never
                    // fires again.
                    m_fired[i] = true;
                    BaseAction.Fire(m_triggers[i].Actions);
                }
            }
        }

        private static bool AllPass(ConditionalInstance[] conditions)
        {
            // A null condition array counts as passing.
            if (conditions != null)
            {
                foreach (ConditionalInstance condition in conditions)
                {
                    if (!condition.Evaluate())
                        return false;
                }
            }
            return true;
        }
    }
}
