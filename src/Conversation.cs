using System;
using System.Collections.Generic;
using Scripting;
using UnityEngine;

/// <summary>
/// Represents an ongoing conversation.
/// </summary>
public class Conversation : ISaveLoadable {
    /// <summary>
    /// Source conversation data.
    /// </summary>
    public ConversationData Data { get; private set; }

    /// <summary>
    /// A list of all lines of dialog that have happened over the course of this conversation.
    /// </summary>
    public List<ConversationNodeLine> History { get { return m_history; } }

    /// <summary>
    /// The current conversation node.
    /// </summary>
    public ConversationNodeData CurrentNode
    {
        get { return m_currentNode; }
        set
        {
            // Setting the same node again does nothing, so enter and exit scripts are never
            // re-fired for a node that is already current.
            if( m_currentNode != value )
            {
                // BEGIN Video Workaround
                if( SetCurrentLineIntercept != null && value != null )
                {
                    // While the intercept is set, the node change is handed to the intercept as
                    // that node's first line and nothing here changes; it is skipped if the
                    // current line already belongs to that node.
                    if( CurrentLine.Node != value )
                    {
                        SetCurrentLineIntercept( this, new ConversationNodeLine( value, 0 ) );
                    }

                    return;
                }
                // END Video Workaround

                if( m_currentNode != null )
                {
                    // Exit scripts of the old node run before the field changes, so they still see
                    // the old node as current.
                    BaseAction.Fire( m_currentNode.OnExitScripts );
                }

                m_currentNode = value;

                // A null node ends the conversation: exit scripts have run, no enter scripts run
                // and the current line is left as it was.
                if( m_currentNode == null )
                {
                    // The conversation ended.
                    EndConversation();
                    return;
                }

                // Enter scripts run before the line changes, so listeners of
                // OnConversationAdvanced see state the new node's scripts have already set.
                BaseAction.Fire( m_currentNode.OnEnterScripts );

                // If the current line isn't from the given node (previous node had multiple lines), go to the next node's first line.
                if( CurrentLine.Node != m_currentNode )
                {
                    // This goes back through the CurrentLine setter, which sets CurrentNode again;
                    // that second call returns early because the node already matches, so scripts
                    // fire once.
                    CurrentLine = new ConversationNodeLine( m_currentNode, 0 );
                }
            }
        }
    }

    /// <summary>
    /// The current line of dialog being presented to the player.
    /// </summary>
    public ConversationNodeLine CurrentLine
    {
        get { return m_currentLine; }
        set
        {
            // Compares lines by value; assigning an equal line adds no history entry and raises no
            // event.
            if( m_currentLine != value )
            {
                // BEGIN Video Workaround
                if( SetCurrentLineIntercept != null && value.IsValid )
                {
                    // Invalid lines, such as Empty, skip the intercept and take the normal path
                    // below.
                    SetCurrentLineIntercept( this, value );
                    return;
                }
                // END Video Workaround

                ConversationNodeLine previousLine = m_currentLine;

                m_currentLine = value;
                // Assigned before the history add, so a line from a new node runs the node's exit
                // and enter scripts first; the line's node never matches the current node being
                // null.
                CurrentNode = m_currentLine.Node;
                m_history.Add( m_currentLine );

                if( OnConversationAdvanced != null )
                {
                    OnConversationAdvanced( this, new ConversationEventArgs( previousLine, m_currentLine ) );
                }
            }
        }
    }

    /// <summary>
    /// True if the conversation has ended.
    /// </summary>
    public bool IsDone { get { return CurrentNode == null; } }

    // BEGIN Hack for Demo
    public Action<Conversation, ConversationNodeLine> SetCurrentLineIntercept;
    // END Hack for Demo

    public Conversation( SaveReader reader )
    {
        // Load sets the current line and node without their setters, so this raises no advance
        // event and runs no node scripts.
        Load( reader );
    }

    /// <summary>
    /// Leaves CurrentNode null, so IsDone is true until StartConversation is called.
    /// </summary>
    public Conversation( ConversationData data )
    {
        if( data == null )
        {
            throw new ArgumentNullException( "data" );
        }

        Data = data;
    }

    /// <summary>
    /// Start the conversation at the beginning.
    /// </summary>
    public void StartConversation()
    {
        CurrentNode = Data.RootNode;
    }

    // BEGIN Video Hack

    /// <summary>
    /// Displays these lines without moving the conversation forward.
    /// </summary>
    public void StartConversationInPlace()
    {
        if( OnConversationAdvanced != null )
        {
            // Replays the current line to listeners as if freshly reached from Empty, without
            // touching the node, history or scripts.
            OnConversationAdvanced( this, new ConversationEventArgs( ConversationNodeLine.Empty, CurrentLine ) );
        }
    }

    // END Video Hack


    /// <summary>
    /// Advance the conversation.
    /// </summary>
    public bool AdvanceLine()
    {
        // For a node with three text lines, indexes 0 and 1 move to the next line and index 2
        // falls through to the link handling.
        if( CurrentLine.Index < CurrentNode.Text.Length - 1 )
        {
            // Advance the current text index.
            CurrentLine = new ConversationNodeLine( CurrentLine.Node, CurrentLine.Index + 1 );
            return true;
        }

        if( CurrentNode.AutoContinue )
        {
            // Go to the next node automatically.
            for( int i = 0; i < CurrentNode.Links.Length; i++ )
            {
                ConversationNodeLink link = CurrentNode.Links[i];

                // The first link whose conditions pass wins, so link order sets priority. If none
                // pass, the method returns false and the conversation stays put.
                if( link.EvaluateCondtions() )
                {
                    CurrentNode = link.Node;
                    return true;
                }
            }
        }
        else
        {
            // A node that does not auto-continue and has no links ends the conversation once its
            // last line is read.
            if( CurrentNode.Links.Length == 0 )
            {
                // The conversation ended.
                CurrentNode = null;
                return true;
            }
            else if( CurrentNode.Links.Length == 1 && !CurrentNode.Links[0].Node.SpeakerIsPlayer )
            {
                // Automatically push to the next node without options.
                CurrentNode = CurrentNode.Links[0].Node;
                return true;
            }
        }

        // False means the player has to pick a link; the conversation has not moved.
        return false;
    }

    /// <summary>
    /// Convenience method to advance the conversation to the next node remaining on the given line.
    /// If it's at the end of the node and there aren't any links, this will set the conversation to done.
    /// </summary>
    public void AdvanceLine( ConversationNodeLine line )
    {
        AdvanceLine( line.Node );
    }

    /// <summary>
    /// Convenience method to advance the conversation to the first available node.
    /// If there aren't any links, this will set the conversation to done.
    /// </summary>
    public void AdvanceLine( ConversationNodeData node )
    {
        // Always takes the first link and does not evaluate link conditions.
        if( node.Links.Length == 0 )
        {
            CurrentNode = null;
            return;
        }

        CurrentNode = node.Links[0].Node;
    }

    /// <summary>
    /// Only raises the event; the manager removes the conversation in its handler.
    /// </summary>
    public void EndConversation()
    {
        if( OnConversationEnded != null )
        {
            OnConversationEnded( this );
        }
    }

    public void Save( SaveWriter writer )
    {
        // Order must match Load: data asset, current line, history count, then each history line.
        writer.WriteScriptableObject( Data );

        CurrentLine.Save( writer );

        writer.Write( History.Count );

        foreach( ConversationNodeLine line in History )
        {
            line.Save( writer );
        }
    }

    public void Load( SaveReader reader )
    {
        Data = reader.ReadScriptableObject<ConversationData>();

        // Lines are read back against Data, so Data has to be loaded first. The fields are set
        // directly: the node's enter scripts ran before the save and must not run again.
        m_currentLine = new ConversationNodeLine( reader, Data );
        m_currentNode = m_currentLine.Node;

        int count = reader.ReadInt32();
        // Replaces the list, so history matches what was saved.
        m_history = new List<ConversationNodeLine>( count );

        for( int i = 0; i < count; i++ )
        {
            m_history.Add( new ConversationNodeLine( reader, Data ) );
        }
    }

    public void PostLoad()
    {
    }

    /// <summary>
    /// Raised when the current line changes.
    /// </summary>
    public event Action<Conversation, ConversationEventArgs> OnConversationAdvanced;

    /// <summary>
    /// Raised when the conversation ends.
    /// </summary>
    public event Action<Conversation> OnConversationEnded;

    private List<ConversationNodeLine> m_history = new List<ConversationNodeLine>();
    private ConversationNodeData m_currentNode = null;
    private ConversationNodeLine m_currentLine = ConversationNodeLine.Empty;
}
