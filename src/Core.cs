/*
 * P/Invoke declarations for the native wave output calls that open a device, prepare, write and
 * unprepare a buffer header, and close the device; each returns an int result.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenNETCF
{
    namespace Win32
    {
        /// <summary>
        /// The wave output calls of coredll.dll that WAVFile.Play makes.
        /// </summary>
        public class Core
        {
            /// <summary>
            /// The opened device's handle is written back through phwo.
            /// </summary>
            [DllImport("coredll.dll")]
            public static extern int waveOutOpen(ref IntPtr phwo, int uDeviceID, WAVEFORMATEX pwfx, IntPtr dwCallback, int dwInstance, uint fdwOpen);

            [DllImport("coredll.dll")]
            public static extern int waveOutPrepareHeader(IntPtr hwo, WAVEHDR pwh, uint cbwh);

            [DllImport("coredll.dll")]
            public static extern int waveOutWrite(IntPtr hwo, WAVEHDR pwh, uint cbwh);

            [DllImport("coredll.dll")]
            public static extern int waveOutUnprepareHeader(IntPtr hwo, WAVEHDR pwh, uint cbwh);

            [DllImport("coredll.dll")]
            public static extern int waveOutClose(IntPtr hwo);
        }
    }
}
