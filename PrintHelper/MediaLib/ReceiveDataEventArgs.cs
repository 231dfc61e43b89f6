/*
 * Event data for a received frame, pairing the port number with its bytes, together with the
 * delegate that handlers of that event use.
 */
using System;

namespace PrintHelper.MediaLib
    {
    public class ReceiveDataEventArgs : System.EventArgs
        {
        private ReceiveDataEventArgs()
            {
            }

        public ReceiveDataEventArgs(int port, byte[] data)
            {
            this.Port = port;
            // The array is stored by reference, so a handler that changes it changes what later
            // handlers see.
            this.Data = data;
            }

        public int Port
            {
            get; private set;
            }

        public byte[] Data
            {
            get; private set;
            }
        }

    /// <summary>
    /// 接收事件委托
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ReceiveDataEventHandler(object sender, ReceiveDataEventArgs e);
    }
