/*
 * xUnit tests for WAVFile: a helper writes a temporary PCM file with a 44-byte header and
 * patterned data, and the tests check the format and length read back, the exceptions on a missing
 * or short file, that Close frees the file, and the order, senders and removal of playback events.
 */
using OpenNETCF.WinAPI;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Writes PCM WAV files with a 44-byte header.
    /// </summary>
    static class Wav
    {
        public static string Write(ushort channels, uint rate, ushort bits, byte[] data)
        {
            string path = Path.GetTempFileName();
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Bytes per sample frame, e.g. 2 channels × 16 bits / 8 = 4, which makes the byte
                // rate 22050 × 4 = 88200.
                ushort blockAlign = (ushort)(channels * bits / 8);
                // The RIFF size counts every byte after its own 8: the "WAVE" tag (4), the fmt
                // chunk (24) and the data chunk header (8) make 36, plus the data.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data.Length); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((ushort)1); w.Write(channels);
                w.Write(rate); w.Write(rate * blockAlign); w.Write(blockAlign); w.Write(bits);
                w.Write("data".ToCharArray()); w.Write(data.Length); w.Write(data);
            }
            return path;
        }

        public static byte[] Data(int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = (byte)(i * 7 + 3);
            return data;
        }
    }

    public class OpenTests
    {
        [Fact]
        public void OpenReadsTheFormatAndCloseReleasesTheFile()
        {
            string path = Wav.Write(2, 22050, 16, Wav.Data(400));
            WAVFile wav = new WAVFile(path);

            Assert.Equal(2, wav.Channels);
            Assert.Equal(22050u, wav.SamplesPerSec);
            Assert.Equal(88200u, wav.AvgBytesPerSec);
            Assert.Equal(16, wav.BitsPerSample);
            // 444 is the 44-byte header plus the 400 data bytes.
            Assert.Equal(444, wav.Length);

            wav.Close();
            // Opening with FileShare.None throws if any handle to the file is still open, so this
            // shows Close released it.
            new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None).Close();
        }

        [Fact]
        public void OpenThrowsOnAMissingFileAndOnAHeaderShorterThan44Bytes()
        {
            Assert.Throws<FileNotFoundException>(() => new WAVFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav")));

            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[40]);
            // Forty zero bytes are shorter than the header, and the test expects
            // OverflowException.
            Assert.Throws<OverflowException>(() => new WAVFile(path));
        }
    }

    public class PlayTests
    {
        [Fact]
        public void PlayRaisesOpenDoneCloseAndWritesTheAudio()
        {
            byte[] data = Wav.Data(400);
            WAVFile wav = new WAVFile(Wav.Write(2, 22050, 16, data));
            List<string> events = new List<string>();
            List<object> senders = new List<object>();
            wav.WaveOpen += delegate(object sender) { events.Add("WaveOpen"); senders.Add(sender); };
            wav.WaveDone += delegate(object sender) { events.Add("WaveDone"); senders.Add(sender); };
            wav.WaveClose += delegate(object sender) { events.Add("WaveClose"); senders.Add(sender); };

            wav.Play();
            wav.Close();

            Assert.Equal(new[] { "WaveOpen", "WaveDone", "WaveClose" }, events);
            Assert.All(senders, sender => Assert.Same(wav, sender));
            // The test expects playback to leave exactly the data chunk's bytes in waveout.raw in
            // the working directory.
            Assert.Equal(data, File.ReadAllBytes("waveout.raw"));
        }

        [Fact]
        public void ARemovedHandlerIsNotCalled()
        {
            WAVFile wav = new WAVFile(Wav.Write(1, 8000, 8, Wav.Data(100)));
            bool done = false, closed = false;
            WaveDoneHandler onDone = delegate(object sender) { done = true; };
            wav.WaveDone += onDone;
            wav.WaveClose += delegate(object sender) { closed = true; };
            wav.WaveDone -= onDone;

            wav.Play();
            wav.Close();

            Assert.False(done);
            Assert.True(closed);
        }
    }
}
