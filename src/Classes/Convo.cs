/*
 * One chat entry: its text, speaker, optional image path and link, and a first-prompt flag;
 * ChatAPI sends Machine entries as assistant turns.
 */
namespace DradeBex.Classes
{
    internal class Convo
    {
        public string Text { get; set; }
        public SpeakerEnum Speaker { get; set; }

        public string ImagePath { get; set; }

        public string ImageUrl { get; set; }

        public bool IsFirstPrompt { get; set; }

        public enum SpeakerEnum
        {
            Person = 1,
            Machine = 2,
            Start = 3
        }
    }
}
