using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Controls conversation events and keeps track of ongoing conversations.
/// </summary>
public class ConversationManager : SingletonBehavior<ConversationManager>, ISaveLoadable {
    /// <summary>
    /// Currently active conversations.
    /// </summary>
    public List<Conversation> ActiveConversations { get { return m_activeConversations; } }

    /// <summary>
    /// Raised when a new conversation is started.
    /// </summary>
    /// <remarks>It's advised to skip any conversation dialog that happens while the conversation UI is occupied.</remarks>
    public event Action<ConversationManager, Conversation> OnConversationStarted;

    /// <summary>
    /// Raised when a conversation has ended.
    /// </summary>
    public event Action<ConversationManager, Conversation> OnConversationEnded;

    // Begin Implementation.

    public void Load( SaveReader reader )
    {
        // Appends to the existing list, so loading into a manager that already holds conversations
        // keeps them.
        int count = reader.ReadInt32();

        for( int i = 0; i < count; i++ )
        {
            Conversation conversation = new Conversation( reader );
            m_activeConversations.Add( conversation );
        }
    }

    public void Save( SaveWriter writer )
    {
        // Order must match Load: count, then each conversation's own data.
        writer.Write( m_activeConversations.Count );

        foreach( Conversation conversation in m_activeConversations )
        {
            // Conversation is only saved outside of conversations so the current line is always empty.
            conversation.Save( writer );
        }
    }

    public void PostLoad()
    {
        // Handlers for a loaded conversation are attached here and not in Load, after the whole
        // game state has loaded.
        foreach( Conversation conversation in m_activeConversations )
        {
            if( OnConversationStarted != null )
            {
                OnConversationStarted( this, conversation );
            }

            // Re-attach events, allowing the rest of the game loaded to catch-up.
            conversation.OnConversationEnded += OnConversationEndedCallback;

            // Re-run CurrentLine.
            conversation.StartConversationInPlace();
        }
    }

    public void StartConversation( ConversationData conversation )
    {
        Conversation activeConversation = new Conversation( conversation );

        // Subscribed before starting, because a root node with no text can end the conversation
        // inside StartConversation.
        activeConversation.OnConversationEnded += OnConversationEndedCallback;
        m_activeConversations.Add( activeConversation );

        if( OnConversationStarted != null )
        {
            // Raised before the first line, so the UI can subscribe to OnConversationAdvanced in
            // time to see it.
            OnConversationStarted( this, activeConversation );
        }

        activeConversation.StartConversation();
    }

    protected override void Update()
    {
        base.Update();

        // Auto-continue nodes move on by themselves once their last line shows and a link's
        // conditions pass; backwards, as a conversation that ends is removed.
        for( int i = m_activeConversations.Count - 1; i >= 0; i-- )
        {
            ConversationNodeLine line = m_activeConversations[i].CurrentLine;
            if( line.IsValid && line.HasAutoContinue )
            {
                m_activeConversations[i].AdvanceLine();
            }
        }
    }

    private void OnConversationEndedCallback( Conversation obj )
    {
        // Unsubscribes before removing, so the finished conversation keeps no reference back to
        // the manager.
        obj.OnConversationEnded -= OnConversationEndedCallback;
        m_activeConversations.Remove( obj );

        if( OnConversationEnded != null )
        {
            OnConversationEnded( this, obj );
        }
    }

    private List<Conversation> m_activeConversations = new List<Conversation>();

}
