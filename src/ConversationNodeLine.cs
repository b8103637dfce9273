/*
 * Identifies one line of conversation text as a node plus an index into that node's Text array.
 * Equality compares both the node reference and the index. Saving writes the node's id and the
 * index. Restoring goes through the reader constructor, which resolves the id through the parent
 * conversation, because Load throws.
 */
using System;
using UnityEngine;

public struct ConversationNodeLine : IEquatable<ConversationNodeLine>, ISaveLoadable
{
	public static readonly ConversationNodeLine Empty = default(ConversationNodeLine);

	public readonly ConversationNodeData Node;

	public readonly int Index;

	/// <summary>
	/// Indexes Node.Text directly, so reading it on Empty or with an out-of-range Index throws.
	/// </summary>
	public string Text => Node.Text[Index];

	public bool NextNodeIsPlayerResponse
	{
		get
		{
			// Only the first link decides; no links, or a first link without a node, yields false.
			if (Node.Links != null && Node.Links.Length > 0 && Node.Links[0].Node)
			{
				return Node.Links[0].Node.SpeakerIsPlayer;
			}
			return false;
		}
	}

	/// <summary>
	/// With three text entries, an Index of 2 or higher counts as the last line.
	/// </summary>
	public bool IsLastLine => Index >= Node.Text.Length - 1;

	public bool IsValid => Node != null;

	public bool HasAutoContinue => IsLastLine && Node.AutoContinue;

	public ConversationNodeLine(SaveReader reader, ConversationData parent)
	{
		Guid id = reader.ReadScriptableObjectId();
		Node = parent.GetNodeByUniqueId(id);
		Index = reader.ReadInt32();
	}

	public ConversationNodeLine(ConversationNodeData data, int index)
	{
		Node = data;
		Index = index;
	}

	public bool Equals(ConversationNodeLine other)
	{
		if (Node == other.Node)
		{
			return Index == other.Index;
		}
		return false;
	}

	public static bool operator ==(ConversationNodeLine a, ConversationNodeLine b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(ConversationNodeLine a, ConversationNodeLine b)
	{
		return !a.Equals(b);
	}

	public override bool Equals(object obj)
	{
		if (obj is ConversationNodeLine other)
		{
			return Equals(other);
		}
		return false;
	}

	public override int GetHashCode()
	{
		// For example, Index 2 adds 186 to the node's hash, and Empty hashes to 0.
		return (Node == null ? 0 : Node.GetHashCode()) + Index * 93;
	}

	public void Save(SaveWriter writer)
	{
		writer.WriteScriptableObject(Node);
		writer.Write(Index);
	}

	public void Load(SaveReader reader)
	{
		throw new NotImplementedException("Use constructor");
	}

	public void PostLoad()
	{
	}
}
