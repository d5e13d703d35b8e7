/*
 * A ChatBubble with the ai-bubble class, which AppHost counts as replies.
 */
namespace DradeBex.Views.Parts
{
    /// <summary>The AI's bubble.</summary>
    public class AIBubble : ChatBubble
    {
        protected override string SpeakerClass => "ai-bubble";
    }
}
