/*
 * Defines the three wave event delegate types and a message-only window that turns the wave output
 * messages it receives into events. Each handler gets the owning WAVFile rather than the window as
 * its sender, so subscribers can tell which file played.
 */
using Microsoft.WindowsCE.Forms;

namespace OpenNETCF
{
    namespace WinAPI
    {
        public delegate void WaveOpenHandler(object sender);
        public delegate void WaveCloseHandler(object sender);
        public delegate void WaveDoneHandler(object sender);

        /// <summary>
        /// Receives the wave output device's messages for one WAVFile and raises them as events,
        /// with that WAVFile as sender.
        /// </summary>
        public class SoundMessageWindow : MessageWindow
        {
            private const int MM_WOM_OPEN = 0x3BB;
            private const int MM_WOM_CLOSE = 0x3BC;
            private const int MM_WOM_DONE = 0x3BD;

            /// <summary>
            /// Set once in the constructor and passed as the sender of every event.
            /// </summary>
            private WAVFile m_wavFile;

            public event WaveOpenHandler WaveOpenMessage;
            public event WaveCloseHandler WaveCloseMessage;
            public event WaveDoneHandler WaveDoneMessage;

            public SoundMessageWindow(WAVFile wavFile)
            {
                m_wavFile = wavFile;
            }

            /// <summary>
            /// Each of the three wave messages raises its event only when a handler is attached;
            /// every message, wave or not, then goes on to the base procedure.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case MM_WOM_OPEN:
                        if (WaveOpenMessage != null)
                            WaveOpenMessage(m_wavFile);
                        break;
                    case MM_WOM_CLOSE:
                        if (WaveCloseMessage != null)
                            WaveCloseMessage(m_wavFile);
                        break;
                    case MM_WOM_DONE:
                        if (WaveDoneMessage != null)
                            WaveDoneMessage(m_wavFile);
                        break;
                }
                base.WndProc(ref m);
            }
        }
    }
}
