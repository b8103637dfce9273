using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named set of hotkeys. A blocking context takes all key input from the contexts below it.
/// </summary>
public class InputContext
{
    private List<KeyValuePair<Action, KeyCode[]>> m_bindings = new List<KeyValuePair<Action, KeyCode[]>>();

    public string Name { get; private set; }
    public bool BlocksContextsBelow { get; private set; }

    public InputContext(string name, bool blocksContextsBelow)
    {
        Name = name;
        BlocksContextsBelow = blocksContextsBelow;
    }

    public void AddBinding(Action action, params KeyCode[] keys)
    {
        m_bindings.Add(new KeyValuePair<Action, KeyCode[]>(action, keys));
    }

    /// <summary>
    /// Fires each binding with a key pressed this frame; KeyCode.None never fires.
    /// </summary>
    public void Process()
    {
        foreach (KeyValuePair<Action, KeyCode[]> binding in m_bindings)
        {
            foreach (KeyCode key in binding.Value)
            {
                if (key != KeyCode.None && Input.GetKeyDown(key))
                {
                    binding.Key();
                    break;
                }
            }
        }
    }
}

/// <summary>
/// Stack of input contexts; each frame the contexts are processed from the top down to the first
/// blocking one.
/// </summary>
public class InputManager : SingletonBehavior<InputManager>
{
    private List<InputContext> m_contexts = new List<InputContext>();

    /// <summary>
    /// Puts the context on top, moving it there if it is already on the stack.
    /// </summary>
    public void PushContext(InputContext context)
    {
        m_contexts.Remove(context);
        m_contexts.Add(context);
    }

    public void RemoveContext(InputContext context)
    {
        m_contexts.Remove(context);
    }

    protected override void Update()
    {
        base.Update();
        // Actions may push or remove contexts, so a copy is walked.
        InputContext[] contexts = m_contexts.ToArray();
        for (int i = contexts.Length - 1; i >= 0; i--)
        {
            contexts[i].Process();
            if (contexts[i].BlocksContextsBelow)
                break;
        }
    }
}
