/*
 * Command-line example that opens the one WAV file it is given, prints the format fields read from
 * its header, then plays it, printing each wave event as it arrives, and finally closes it.
 */
using OpenNETCF.WinAPI;
using System;

namespace Example
{
    /// <summary>
    /// Opens the WAV file named on the command line, prints its format and plays it.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument is required; anything else prints the usage line and returns
            // exit code 1.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- some.wav");
                return 1;
            }

            WAVFile wav = new WAVFile(args[0]);
            Console.WriteLine("Channels: " + wav.Channels);
            Console.WriteLine("SamplesPerSec: " + wav.SamplesPerSec);
            Console.WriteLine("AvgBytesPerSec: " + wav.AvgBytesPerSec);
            Console.WriteLine("BitsPerSample: " + wav.BitsPerSample);
            Console.WriteLine("Length: " + wav.Length);

            wav.WaveOpen += delegate(object sender) { Console.WriteLine("WaveOpen"); };
            wav.WaveDone += delegate(object sender) { Console.WriteLine("WaveDone"); };
            wav.WaveClose += delegate(object sender) { Console.WriteLine("WaveClose"); };
            wav.Play();
            wav.Close();
            return 0;
        }
    }
}
