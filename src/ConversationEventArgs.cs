/*
 * Event payload carrying the conversation line being left and the line being shown.
 */
using UnityEngine;

public struct ConversationEventArgs {
    public ConversationNodeLine PreviousLine;
    public ConversationNodeLine NewLine;

    public ConversationEventArgs(ConversationNodeLine previousLine, ConversationNodeLine newLine) {
        PreviousLine = previousLine;
        NewLine = newLine;
    }
}
