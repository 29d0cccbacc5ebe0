using System;
using Progress.ClrBridge;
using System.Windows.Forms;

namespace Progress.ClrBridge
{
    public class ProWindow : System.Windows.Forms.NativeWindow

	{
        /// <summary>
        /// Defined as a private constant integers, WindowMessage for the receipt
        /// and dispatch of Windows32 messages by the WndProc method of the IClrToPro
        /// bridge class.
        /// </summary>
        private const int WM_USER = 0x0400;
        private const int PROM_ASYNC_RESPONSE = 0x3400;
        private const int PROM_SERVER_SOCKET_CONNECT = 0x3401;
        private const int PROM_SOCKET_RECEIVE = 0x3402;
        private const int PROM_DEBUGGER_RESPONSE = 0x3420;
        private const int PROM_DEBUGGER_CONNECT = 0x3421;
        private const int PROM_DEBUGGER_PINGED = 0x3422;

        private IClrToPro brgClrToPro = null;
        public ProWindow(IClrToPro brgClrToPro)
        {
            this.brgClrToPro = brgClrToPro;
        }

        /// <summary>
        /// This is where the windows messages get sent when they are directed to this
        /// window.  Socket and debugger messages are handed to the brgClrToPro bridge.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message msg)
        {
            switch (msg.Msg)
            {
                case PROM_ASYNC_RESPONSE:
                case PROM_SERVER_SOCKET_CONNECT:
                case PROM_SOCKET_RECEIVE:
                case PROM_DEBUGGER_RESPONSE:
                case PROM_DEBUGGER_CONNECT:
                case PROM_DEBUGGER_PINGED:
                    {
                        int intMsg = msg.Msg;
                        long intQueueElemAddr = (long)msg.WParam;
                        brgClrToPro.HandleSocketEvent(intMsg, intQueueElemAddr);
                    }
                    break;
            }
            DefWndProc(ref msg);
        }
    }
}
