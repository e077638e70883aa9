// Stand-in for Windows CE's Microsoft.WindowsCE.Forms.MessageWindow and Message, for machines
// without Windows CE. A window handle here is the address of a native-callable procedure that
// passes each message it is called with to WndProc, on the caller's thread.
using System;
using System.Runtime.InteropServices;

namespace Microsoft
{
    namespace WindowsCE
    {
        namespace Forms
        {
            /// <summary>
            /// A message sent to a window.
            /// </summary>
            public struct Message
            {
                public IntPtr HWnd;
                public int Msg;
                public IntPtr WParam;
                public IntPtr LParam;
            }

            /// <summary>
            /// A window that only receives messages.
            /// </summary>
            public class MessageWindow
            {
                private delegate IntPtr WindowProcedure(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

                private IntPtr m_hwnd;

                public MessageWindow()
                {
                    WindowProcedure procedure = new WindowProcedure(Receive);
                    // Native code calls the procedure after the window's last managed use, so
                    // the delegate stays reachable for the life of the process.
                    GCHandle.Alloc(procedure);
                    m_hwnd = Marshal.GetFunctionPointerForDelegate(procedure);
                }

                /// <summary>
                /// The window's handle.
                /// </summary>
                public IntPtr Hwnd
                {
                    get
                    {
                        return( m_hwnd );
                    }
                }

                protected virtual void WndProc(ref Message m)
                {
                }

                private IntPtr Receive(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
                {
                    Message m = new Message();
                    m.HWnd = hwnd;
                    m.Msg = msg;
                    m.WParam = wParam;
                    m.LParam = lParam;
                    WndProc(ref m);
                    return IntPtr.Zero;
                }
            }
        }
    }
}
