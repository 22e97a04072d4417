/*
 * Wraps an ffmpeg executable in the application's base directory to re-encode audio and to write
 * one-channel copies, alongside two string helpers for names and extensions. Both conversion
 * methods build an argument string and pass it to RunProcess, which waits for exit and throws on a
 * nonzero code, so each conversion finishes or fails before the next starts.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace WaveSplitterFramework.Utils
{
    public static class FilesHelper
    {
        /// <summary>
        /// Returns the text after the last backslash or forward slash.
        /// </summary>
        public static string GetFileName(string path)
        {
            // Splitting on both separators handles mixed-style paths; a trailing separator yields
            // an empty last part.
            string[] pathParts = path.Split('\\', '/');
            return pathParts[pathParts.Length - 1];
        }

        public static string GetFileExtension(string path)
        {
            // Returns the last dot-separated segment, so "song.mp3" gives "mp3"; input with no dot
            // comes back whole.
            string[] splitPath = path.Split('.');
            return splitPath[splitPath.Length - 1];
        }

        public static string ReEncodeWave(string srcPath, string dstPath, int sampleRate, int channels)
        {
            string ffmpegPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe"));
            // -y overwrites an existing dstPath; pcm_alaw writes A-law samples.
            var args = $"-y -i \"{srcPath}\" -acodec pcm_alaw -ar {sampleRate} -ac {channels} \"{dstPath}\"";
            RunProcess(ffmpegPath, args);

            return dstPath;
        }

        public static void MuteWaveChannel(string srcPath, string dstPath, string channel = "r")
        {
            string ffmpegPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe"));
            // channel is appended to "mute", so "r" gives muter=1; -ac 1 then mixes down to one
            // channel.
            string args = $"-i \"{srcPath}\" -filter_complex \"stereotools=mute{channel}=1\" -ac 1 \"{dstPath}\"";
            RunProcess(ffmpegPath, args);
        }

        private static void RunProcess(string program, string arguments)
        {
            using (var process = new Process()
            {
                StartInfo =
                {
                    FileName = program,
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                },
                EnableRaisingEvents = true,
            })
            {
                process.Start();
                // Blocks until the converter exits; a failed run stops the program.
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException($"{program} failed with exit code {process.ExitCode}.");
                }
            }
        }
    }
}
