/*
 * A ChatBubble with the me-bubble class, marking what the user sent.
 */
namespace DradeBex.Views.Parts
{
    /// <summary>The user's bubble.</summary>
    public class MeBubble : ChatBubble
    {
        protected override string SpeakerClass => "me-bubble";
    }
}
