using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using WaveSplitterFramework.Utils;

namespace WaveSplitterFramework
{
    class Program
    {
        static void Main(string[] args)
        {
            // Without a path there is nothing to open, so print usage and stop before any file
            // access.
            if(args.Count() < 1)
            {
                Console.WriteLine("Usage: -filepath");
                return;
            }

            string path = args[0];

            // Check if the file has exactly 2 channels, if not exit.
            using (var reader = new AudioFileReader(path))
            {
                // A mono file has no second channel to split, so reject it before any output is
                // deleted.
                if (reader.WaveFormat.Channels == 1)
                {
                    Console.WriteLine("Error: The given file only has a single channel.");
                    return;
                }
                else if (reader.WaveFormat.Channels > 2)
                {
                    Console.WriteLine("Error: The given file has more than 2 channels.");
                    return;
                }
            }

            // Generate the paths of the new L and R wave files.
            var newL = path.Replace(FilesHelper.GetFileName(path), "L_" + Path.GetFileNameWithoutExtension(FilesHelper.GetFileName(path)) + ".wav");
            // Only the file name part is swapped, so both outputs land beside the source;
            // "song.mp3" gives "L_song.wav" and "R_song.wav".
            var newR = path.Replace(FilesHelper.GetFileName(path), "R_" + Path.GetFileNameWithoutExtension(FilesHelper.GetFileName(path)) + ".wav");

            // Delete the L and R files, if they exist.
            if (File.Exists(newL))
            {
                File.Delete(newL);
            }
            // Old outputs are removed first because the converter is run without -y for the split.
            if (File.Exists(newR))
            {
                File.Delete(newR);
            }

            // Set a new path for the wave file
            var newPath = path;

            // Create a temp file if the source is in MP3 format.
            if (FilesHelper.GetFileExtension(path).Equals("mp3"))
            {
                // The converted copy is 16 kHz, two channels, A-law, written under a temp name
                // with ".wav" appended.
                var tempPath = Path.GetTempFileName();
                newPath = FilesHelper.ReEncodeWave(path, tempPath + ".wav", 16000, 2);
                File.Delete(tempPath);
            }

            // Split the two channels into new files.
            FilesHelper.MuteWaveChannel(newPath, newL, "r");
            // The right output mutes the left channel, then downmixes to one channel.
            FilesHelper.MuteWaveChannel(newPath, newR, "l");

            // The converted temp copy is no longer needed once both outputs are written.
            if (newPath != path)
            {
                File.Delete(newPath);
            }
        }
    }
}
