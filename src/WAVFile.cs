using OpenNETCF.Win32;
using System;
using System.Runtime.InteropServices; 

namespace OpenNETCF
{
    namespace WinAPI
    {
        /// <summary>
        /// One instance holds one file's format and its whole audio buffer in memory. Open must run
        /// before Play, because Play passes m_format and m_header to the wave output.
        /// </summary>
        public class WAVFile
        {
            /// <summary>
            /// Here are some offsets that are used to read the
            ///  format tag from a wav file
            /// </summary>
            private const int WF_OFFSET_FORMATTAG = 20;
            private const int WF_OFFSET_CHANNELS = 22;
            private const int WF_OFFSET_SAMPLESPERSEC = 24;
            /// <summary>
            /// The average byte rate in a PCM header is the sample rate times the block align. For
            /// 16-bit stereo at 22,050 Hz, that is 22,050 × 4 = 88,200.
            /// </summary>
            private const int WF_OFFSET_AVGBYTESPERSEC = 28;
            /// <summary>
            /// Block align is channels × bits / 8, so 16-bit stereo gives 2 × 16 / 8 = 4 bytes per
            /// frame.
            /// </summary>
            private const int WF_OFFSET_BLOCKALIGN = 32;
            private const int WF_OFFSET_BITSPERSAMPLE = 34;
            private const int WF_OFFSET_DATASIZE = 40;
            private const int WF_OFFSET_DATA = 44;
            /// <summary>
            /// Audio data is taken as everything after the first 44 bytes, so a 44,144-byte file
            /// gives a 44,100-byte buffer. A file shorter than 44 bytes makes that size negative,
            /// and creating the array throws.
            /// </summary>
            private const int WF_HEADER_SIZE = 44;
            // Client window flag required by PlaySound class
            private const uint CALLBACK_WINDOW = 0x00010000;

            WaveOpenHandler m_waveOpen;
            WaveCloseHandler m_waveClose;
            WaveDoneHandler m_waveDone;

            public event WaveOpenHandler WaveOpen 
            {
                // Synchronized locks on this instance, so adding and removing handlers on all
                // three events share one lock. Combine with a null list returns the added
                // delegate, and removing the last handler leaves null, which the message handlers
                // check for.
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add
                {
                    m_waveOpen = (WaveOpenHandler)Delegate.Combine(m_waveOpen, value);
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    m_waveOpen = (WaveOpenHandler)Delegate.Remove(m_waveOpen, value);
                }
            }
            public event WaveCloseHandler WaveClose 
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add
                {
                    m_waveClose = (WaveCloseHandler)Delegate.Combine(m_waveClose, value);
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    m_waveClose = (WaveCloseHandler)Delegate.Remove(m_waveClose, value);
                }
            }
            public event WaveDoneHandler WaveDone 
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add
                {
                    m_waveDone = (WaveDoneHandler)Delegate.Combine(m_waveDone, value);
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    m_waveDone = (WaveDoneHandler)Delegate.Remove(m_waveDone, value);
                }
            }
            // Length of the WAV file
            private long m_nLength;

            // Format from the wave file
            private WAVEFORMATEX m_format;

            // File object
            private System.IO.FileStream m_file;

            // Sound Header
            private WAVEHDR m_header;

            // The wave output handle that Play opened
            private IntPtr m_hwndWaveOut;

            /// <summary>
            /// Constructor
            /// </summary>
            public WAVFile()
            {
            }

            /// <summary>
            /// Construction that will also open a wav file
            /// </summary>
            /// <param name="FilePath">The path to the wav file</param>
            public WAVFile(string FilePath)
            {
                // This opens and reads the file at once, so any I/O error surfaces from the
                // constructor. Close releases the stream afterwards.
                Open(FilePath);
            }

            /// <summary>
            /// The Play() member function uses the Wave API to play the wav file. This API states that
            /// you should use waveOutOpen to initialize the device context, then use waveOutPrepare header to 
            /// prepare the sound header, then your wait until the WOM_DONE message is recieved, and finally you
            /// must call waveOutUnprepareHeader and waveOutClose. Play opens, prepares and writes; the WOM_DONE
            /// message's handler unprepares the header and closes the device.
            /// </summary>
            public void Play()
            {
                // create the "handle" to wave output
                IntPtr hwndWaveOut = IntPtr.Zero;

                // create a new message window to process messages for us
                SoundMessageWindow mw = new SoundMessageWindow(this);

                // hook up our handler to the MessageReceived event
                mw.WaveOpenMessage += new WaveOpenHandler(mw_WaveOpenMessage);
                // The message window raises these, and the private handlers pass them on as this
                // class's public events.
                mw.WaveCloseMessage += new WaveCloseHandler(mw_WaveCloseMessage);
                mw.WaveDoneMessage += new WaveDoneHandler(mw_WaveDoneMessage);

                // Open the wav output
                Core.waveOutOpen(ref hwndWaveOut, 0, m_format, mw.Hwnd, 0, CALLBACK_WINDOW);
                m_hwndWaveOut = hwndWaveOut;

                // Prepare the wave for playing
                Core.waveOutPrepareHeader(hwndWaveOut, m_header, (uint)System.Runtime.InteropServices.Marshal.SizeOf(m_header));	

                // play the wave
                Core.waveOutWrite(hwndWaveOut, m_header, (uint)System.Runtime.InteropServices.Marshal.SizeOf(m_header));


            }


            /// <summary>
            /// The Open() member function opens the file, reads the header, and initializes the data
            /// that we may want to retrive later.
            /// </summary>
            /// <param name="FilePath"></param>
            public void Open( string FilePath )
            {			
                // Create a Wave Format object to hold the file format
                m_format = new WAVEFORMATEX();

                // Open a stream to read the wav file, releasing the one a previous Open left open
                if (m_file != null)
                    m_file.Close();
                m_file = new System.IO.FileStream(FilePath, System.IO.FileMode.Open);

                // Use that object to get the length of the file
                m_nLength = m_file.Length;

                // Wrap that stream in a reader
                System.IO.BinaryReader reader = new System.IO.BinaryReader(m_file);

                // Seek to the position of the format tag
                m_file.Seek(WF_OFFSET_FORMATTAG, System.IO.SeekOrigin.Begin);

                // Read all the appropriate fields in the header
                m_format.wFormatTag = reader.ReadUInt16();
                // Each read advances the stream, so these must stay in file order: channels at 22,
                // rate at 24, average bytes at 28, block align at 32 and bits at 34. BinaryReader
                // reads them little-endian, which is how the file stores them.
                m_format.nChannels = reader.ReadUInt16();
                m_format.nSamplesPerSec = reader.ReadUInt32();
                m_format.nAvgBytesPerSec = reader.ReadUInt32();
                m_format.nBlockAlign = reader.ReadUInt16();
                m_format.wBitsPerSample = reader.ReadUInt16();

                // Read the rest of the data into a buffer
                byte[] data = new byte[m_file.Length - (WF_HEADER_SIZE)];

                // Read all the data from the file into a buffer
                m_file.Seek(WF_OFFSET_DATA, System.IO.SeekOrigin.Begin);
                m_file.Read( data, 0, data.Length );

                // Now use that buffer to initialize the wave header
                m_header = new WAVEHDR( data ); 
            }

            
            /// <summary>
            /// The Close() member function closes the FileStream object m_file. This seems to be required, otherwise
            /// the garbage collector may not get around to releasing the resource.
            /// </summary>
            public void Close()
            {
                // Close the stream
                m_file.Close();

            }

            /// <summary>
            /// This gets the length of the data file.
            /// </summary>
            public long Length 
            {
                get 
                {
                    // This is the whole file length including the header, not the size of the
                    // audio data.
                    return( m_nLength );
                }

            }
            /// <summary>
            /// The number of channels in the wav file. 1 = mono, 2 = stereo
            /// </summary>
            public int Channels
            {
                get
                {
                    return( m_format.nChannels );
                }
            }
            /// <summary>
            /// Number of samples per second
            /// </summary>
            public uint SamplesPerSec
            {
                get
                {
                    return( m_format.nSamplesPerSec );	
                }

            }

            /// <summary>
            /// The average number of bytes per second.
            /// </summary>
            public uint AvgBytesPerSec
            {
                get
                {
                    // The value is returned as stored in the header and is never recomputed from
                    // the other fields.
                    return( m_format.nAvgBytesPerSec );
                }
            }

            /// <summary>
            /// The number of bits per sample of sound
            /// </summary>
            public int BitsPerSample
            {
                get
                {
                    return( m_format.wBitsPerSample );
                }
            }
            
            /// <summary>
            /// Handles the MessageReceived event
            /// </summary>
            private void mw_WaveOpenMessage(object sender)
            {
                // We only deal with our class objects, so make sure
                // the object that sent the message is of that type
                if(m_waveOpen != null && (WAVFile)sender == this)
                    m_waveOpen( this );
            }
            
            private void mw_WaveCloseMessage(object sender)
            {
                // The cast throws if sender is not a WAVFile. Listeners are raised only when the
                // message came from this same instance.
                if(m_waveClose != null && (WAVFile)sender == this)
                    m_waveClose( this );
            }

            private void mw_WaveDoneMessage(object sender)
            {
                if(m_waveDone != null && (WAVFile)sender == this)
                    m_waveDone( this );

                // The buffer has played: the header is unprepared with the same handle it was
                // prepared on, and before that handle is closed.
                Core.waveOutUnprepareHeader(m_hwndWaveOut, m_header, (uint)System.Runtime.InteropServices.Marshal.SizeOf(m_header));
                Core.waveOutClose(m_hwndWaveOut);
            }
        }
    }
}
