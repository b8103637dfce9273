/*
 * Conversations are graphs of nodes joined by links, starting from one root node. Each node has a
 * speaker, text, entry and exit scripts, and outgoing links. A link passes only when every one of
 * its conditions passes. Lookup by unique ID builds a map on the first call by walking
 * breadth-first from the root, so a node that no link reaches from the root is never found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class ConversationData : PeriodicScriptableObject
{
	[Tooltip("(Editor Only) Reminder of what this conversation is for.")] [TextArea]
	public string Comment;

	[Tooltip("The first node in the conversation.")]
    public ConversationNodeData RootNode;

	/// <summary>
	/// Built once and never cleared here, so changes to the node graph after the first lookup are
	/// not reflected.
	/// </summary>
	private Dictionary<Guid, ConversationNodeData> m_nodeMap;

	public ConversationNodeData GetNodeByUniqueId(Guid uniqueId)
	{
		CheckBuildNodeMap();

		ConversationNodeData retValue;
		// TryGetValue leaves retValue null on a miss, so an unknown ID returns null rather than
		// throwing.
		m_nodeMap.TryGetValue(uniqueId, out retValue);
		return retValue;
	}

	private void CheckBuildNodeMap()
	{
		if (m_nodeMap == null)
		{
			m_nodeMap = new Dictionary<Guid, ConversationNodeData>();

			Queue<ConversationNodeData> queue = new Queue<ConversationNodeData>();
			queue.Enqueue(RootNode);
			while (queue.Count > 0)
			{
				ConversationNodeData node = queue.Dequeue();
				// Skipping nodes already in the map keeps cycles, and nodes reached by several
				// links, from looping forever or being added twice.
				if (!m_nodeMap.ContainsKey(node.UniqueID))
				{
					m_nodeMap.Add(node.UniqueID, node);

					foreach (ConversationNodeLink link in node.Links)
					{
						queue.Enqueue(link.Node);
					}
				}
			}
		}
	}
}

public class ConversationDataList : ScriptableObjectList<ConversationData> { }

[Serializable]
public class ConversationNodeLink
{
	[Tooltip("The node being linked to.")]
	public ConversationNodeData Node;
	
	public Scripting.ConditionalInstance[] Conditions;

	public ConversationNodeLink(ConversationNodeData target)
	{
		Node = target;
	}

	public bool EvaluateCondtions()
	{
		// A null Conditions array counts as no conditions and passes. The loop stops at the first
		// failure, so later conditions are not evaluated.
		if (Conditions != null)
		{
			foreach (Scripting.ConditionalInstance instance in Conditions)
			{
				if (!instance.Evaluate())
				{
					return false;
				}
			}
		}

		return true;
	}
}

[CreateAssetMenu]
public class ConversationNodeData : PeriodicScriptableObject
{
	[Tooltip("The text of the node.\nMultiple nodes for a non-player speaker are played successively.\nMultiple nodes for the player are 'fake' options.")]
	[TextArea(3, 8)]
	public string[] Text = new string[1];

	[Tooltip("The speaker for the node.")]
	public ConversationSpeakerData Speaker;
	public bool SpeakerIsPlayer => Speaker.IsPlayer;

	[Tooltip("Scripts to call when this node is started.")]
	public Scripting.BaseAction[] OnEnterScripts;

	[Tooltip("Outgoing links from this node.")]
	public ConversationNodeLink[] Links;

	[Tooltip("If set, suppresses the Continue option and automatically continues when target node conditions are met.")]
	public bool AutoContinue;

	[Tooltip("Scripts to call when this node is finished.")]
	public Scripting.BaseAction[] OnExitScripts;
}

[CreateAssetMenu]
public class ConversationSpeakerData : PeriodicScriptableObject
{
	[Tooltip("Is this speaker the player character?")]
	public bool IsPlayer;

	[Tooltip("The speaker's display name.")]
	public string Name;

	[Tooltip("The speaker's UI portrait.")]
	public Sprite Portrait;
}
