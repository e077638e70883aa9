using System;
using System.Runtime.InteropServices;

namespace OpenNETCF
{
    namespace Win32
    {
        /// <summary>
        /// The format of waveform audio, laid out as Windows' WAVEFORMATEX.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class WAVEFORMATEX
        {
            public ushort wFormatTag;
            public ushort nChannels;
            public uint nSamplesPerSec;
            public uint nAvgBytesPerSec;
            public ushort nBlockAlign;
            public ushort wBitsPerSample;
            public ushort cbSize;
        }

        /// <summary>
        /// A buffer of waveform audio, laid out as Windows' WAVEHDR.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class WAVEHDR
        {
            public IntPtr lpData;
            public uint dwBufferLength;
            public uint dwBytesRecorded;
            public IntPtr dwUser;
            public uint dwFlags;
            public uint dwLoops;
            public IntPtr lpNext;
            public IntPtr reserved;

            /// <summary>
            /// Copies the data into unmanaged memory that the native wave calls can read.
            /// </summary>
            /// <param name="data">The audio data</param>
            public WAVEHDR(byte[] data)
            {
                lpData = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, lpData, data.Length);
                dwBufferLength = (uint)data.Length;
            }

            ~WAVEHDR()
            {
                Marshal.FreeHGlobal(lpData);
            }
        }
    }
}
