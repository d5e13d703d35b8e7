/*
 * A static facade over speech recognition: each call goes to a single ISpeechToText, which is
 * created as SpeechToTextImplementation on first use and kept, unless SetDefault has already set
 * another one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;

using DradeBex.Platforms;
using Microsoft.Maui.ApplicationModel;

namespace DradeBex.Classes
{
    public static class SpeechToText
    {
        static ISpeechToText defaultImplementation;
        public static Task<bool> RequestPermissions() => Default.RequestPermissions();

        public static Task<string> Listen(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken) => Default.Listen(culture, recognitionResult, cancellationToken);

        public static ISpeechToText Default =>
        defaultImplementation ??= new SpeechToTextImplementation();

        /// <summary>
        /// Replacing the instance after first use sends all later calls to the new one; the old one
        /// is not disposed here.
        /// </summary>
        internal static void SetDefault(ISpeechToText implementation) =>
            defaultImplementation = implementation;
    }

    public interface ISpeechToText : IAsyncDisposable
    {
        Task<bool> RequestPermissions();

        Task<string> Listen(CultureInfo culture, IProgress<string> recognitionResult, CancellationToken cancellationToken);

    }
}
