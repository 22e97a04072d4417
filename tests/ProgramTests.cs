/*
 * Tests the splitter by calling the program's entry point inside a fresh temporary working
 * directory, after writing input files whose first channel holds a tone and whose other channels
 * are silent. Each test then checks either the printed message or the output files. Output is
 * captured by redirecting Console.Out. Mono output files are read back to check their sample rate
 * and peak level, which shows which channel ended up where.
 */
using NAudio.Wave;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WaveSplitterFramework.Utils;
using Xunit;

namespace WaveSplitterFramework.Tests
{
    // One class, so xunit runs these one at a time: each changes the current directory.
    public class ProgramTests
    {
        public ProgramTests()
        {
            // xunit builds a new instance for each test, so every test starts in its own empty
            // random directory and relative names resolve there.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        }

        // Runs the program's Main as the README starts it and returns what it printed.
        static string Run(params string[] args)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // The args array is wrapped as the single element of the parameter array, so Main
            // receives it as its string[] parameter.
            typeof(FilesHelper).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return output.ToString().Trim();
        }

        // Writes one second of a tone on the first channel and silence on the others.
        static void WriteWave(string name, int channels)
        {
            // Samples are interleaved, one per channel for each of 44100 frames. The 440 Hz tone
            // peaks near 0.5, well above the left-channel threshold of 0.1.
            using (var writer = new WaveFileWriter(name, new WaveFormat(44100, 16, channels)))
                for (int i = 0; i < 44100; i++)
                    for (int c = 0; c < channels; c++)
                        writer.WriteSample(c == 0 ? 0.5f * (float)Math.Sin(i * 2 * Math.PI * 440 / 44100) : 0);
        }

        // Returns the loudest sample of an output file, which must have one channel at the given rate.
        static float Peak(string name, int rate)
        {
            using (var reader = new AudioFileReader(name))
            {
                Assert.Equal(1, reader.WaveFormat.Channels);
                Assert.Equal(rate, reader.WaveFormat.SampleRate);
                // Two seconds of mono buffer is more than the one-second input needs, and only the
                // count actually read is examined.
                var samples = new float[rate * 2];
                return samples.Take(reader.Read(samples, 0, samples.Length)).Max(Math.Abs);
            }
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            Assert.Equal("Usage: -filepath", Run());
        }

        [Theory]
        [InlineData(1, "Error: The given file only has a single channel.")]
        [InlineData(3, "Error: The given file has more than 2 channels.")]
        public void WrongChannelCountIsRefused(int channels, string message)
        {
            WriteWave("song.wav", channels);
            Assert.Equal(message, Run("song.wav"));
            // The pattern matches one character plus an underscore, such as L_song.wav, so this
            // checks that no split output was written.
            Assert.Empty(Directory.GetFiles(".", "?_*"));
        }

        [Theory]
        [InlineData("song.wav", "L_song.wav", "R_song.wav", 44100)]
        [InlineData("song.mp3", "L_song.wav", "R_song.wav", 16000)]
        [InlineData("music/my.song.wav", "music/L_my.song.wav", "music/R_my.song.wav", 44100)]
        public void StereoFileIsSplitIntoLeftAndRight(string name, string left, string right, int rate)
        {
            Directory.CreateDirectory("music");
            // This always writes the .wav source first, and the mp3 case is then encoded from it.
            WriteWave(Path.ChangeExtension(name, "wav"), 2);
            if (name == "song.mp3")
                Process.Start(new ProcessStartInfo("ffmpeg", "-loglevel error -i song.wav song.mp3") { UseShellExecute = false }).WaitForExit();
            Run(name);
            Assert.True(Peak(left, rate) > 0.1f);
            Assert.True(Peak(right, rate) < 0.01f);
        }

        [Fact]
        public void FileNameAndExtensionComeFromWindowsPath()
        {
            // The path uses backslashes, and the expected extension comes after the last dot,
            // without the dot.
            Assert.Equal("my.song.mp3", FilesHelper.GetFileName(@"C:\music\my.song.mp3"));
            Assert.Equal("mp3", FilesHelper.GetFileExtension(@"C:\music\my.song.mp3"));
        }
    }
}
