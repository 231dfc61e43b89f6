/*
 * Event data for a serial channel opening or closing: the port number and whether the channel is
 * now open, plus the handler delegate.
 */
using System;

namespace PrintHelper.MediaLib
    {
    public class SerialChangedEventArgs : System.EventArgs
        {
        /// <summary>
        /// Hiding the parameterless constructor leaves only the two-argument one, so both values
        /// are set at creation.
        /// </summary>
        private SerialChangedEventArgs()
            {
            }

        public SerialChangedEventArgs(int port, bool channelstate)
            {
            this.Port = port;
            this.ChannelState = channelstate;
            }

        public int Port
            {
            get; private set;
            }

        public bool ChannelState
            {
            get; private set;
            }
        }
    
    public delegate void SerialChangedEventHandler(object sender, SerialChangedEventArgs e);
    }
