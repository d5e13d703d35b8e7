// This host's speech recognizer, standing in for the phone's microphone: it "hears" the next line of the text file
// named by the setting SPEECH_INPUT, reports its words as partial results and returns the line; with nothing to
// hear it throws.
using System.Globalization;
using DradeBex.Classes;
using Microsoft.Maui.ApplicationModel;

namespace DradeBex.Platforms
{
    public class SpeechToTextImplementation : ISpeechToText
    {
        private int nextLine;

        public async Task<bool> RequestPermissions()
        {
            return await Permissions.RequestAsync<Permissions.Microphone>() == PermissionStatus.Granted;
        }

        public async Task<string> Listen(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var file = Environment.GetEnvironmentVariable("SPEECH_INPUT");
            var lines = File.Exists(file) ? File.ReadAllLines(file) : Array.Empty<string>();
            var heard = nextLine < lines.Length ? lines[nextLine++].Trim() : string.Empty;
            if (heard.Length == 0)
            {
                throw new InvalidOperationException("Nothing was heard. Please try again.");
            }
            // Each word is heard a moment after the last, so the partial results reach the caller before the line does.
            foreach (var word in heard.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                recognitionResult.Report(word);
                await Task.Delay(50, cancellationToken);
            }
            return heard;
        }

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
