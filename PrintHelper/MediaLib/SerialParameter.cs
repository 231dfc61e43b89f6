/*
 * Holds serial port settings for SerialChannel: port number, baud rate, data bits, parity, stop
 * bits, DTR, RTS and the auto-close delay in seconds. The property setters apply bounds.
 * ISupportStringParameter turns the five line settings into a comma-separated string such as
 * COM1,9600,None,8,1, and parses that form back straight into the fields.
 */
using System;
using System.Collections.Generic;

namespace PrintHelper.MediaLib
    {
    public class SerialParameter : ISupportStringParameter
        {
        private int m_port = 1;
        public int Port
            {
            get { return m_port; }
            set
                {
                // Values below 1 are ignored, and the previous port stays.
                if (value < 1)
                    return;
                m_port = value;
                }
            }
        
        private int m_baud = 9600;
        public int BaudRate
            {
            get { return m_baud; }
            set
                {
                m_baud = value;
                // Passed through SetInt32Range with 1200 and 115200; the list in
                // SerialChannel.CheckValidBaudrate is not consulted here.
                CommonBLL.CommonCompute.SetInt32Range(ref m_baud, 1200, 115200);
                }
            }
        
        private int m_databits = 8;
        public int DataBits
            {
            get { return m_databits; }
            set
                {
                m_databits = value;
                // Only a lower limit of 1 is applied; there is no upper limit.
                if (m_databits < 1)
                    m_databits = 1;
                }
            }
        private System.IO.Ports.Parity m_parity = System.IO.Ports.Parity.None;
        public System.IO.Ports.Parity Parity
            {
            get { return m_parity; }
            set { m_parity = value; }
            }
        private System.IO.Ports.StopBits m_stopbits = System.IO.Ports.StopBits.One;
        public System.IO.Ports.StopBits StopBits
            {
            get { return m_stopbits; }
            set { m_stopbits = value; }
            }
        private bool m_dtr = false;
        public bool DTR
            {
            get { return m_dtr; }
            set { m_dtr = value; }
            }
        private bool m_rts = false;
        public bool RTS
            {
            get { return m_rts; }
            set { m_rts = value; }
            }
        /// <summary>
        /// 自动关闭的延时(单位:秒)
        /// </summary>
        private int m_autoclosetime = 0;
        public int AutoCloseTime
            {
            get { return m_autoclosetime; }
            set
                {
                m_autoclosetime = value;
                // Bounds 0 and 60 are passed to SetInt32Range. A value of 0 turns auto-close off,
                // because SerialChannel closes the port only when the delay is at least 1.
                CommonBLL.CommonCompute.SetInt32Range(ref m_autoclosetime, 0, 60);
                }
            }

        /// <summary>
        /// 为IP扩展的，展示字节超时
        /// </summary>
        public int TimeoutBytes = 32;

        #region override
        public override string ToString()
            {
            return ((ISupportStringParameter)this).GetParameterString();
            }

        string ISupportStringParameter.GetParameterString()
            {
            // Stop bits are written as the StopBits number (One is 1, Two is 2) and parity as its
            // member name, which is the form SetParameter reads back.
            int sbit = (int)m_stopbits;
            string str = "COM" + m_port.ToString() +
                "," + m_baud.ToString() +
                "," + m_parity.ToString() +
                "," + m_databits.ToString() +
                "," + sbit.ToString();
            return str;
            }

        bool ISupportStringParameter.SetParameter(string paramstr)
            {
            List<string> list = new List<string>();
            bool b = CommonBLL.DataFormatProcessor.StringToList(paramstr, ',', ref list, true);
            // Any count other than exactly five fields is rejected before any setting changes.
            if (list.Count != 5)
                {
                return false;
                }
            // Values go straight into the backing fields, so the setters' bounds are skipped. A
            // field that fails int.TryParse leaves 0, and the first field needs three characters
            // before the number, as in COM3.
            int.TryParse(list[0].Substring(3), out m_port);
            int.TryParse(list[1], out m_baud);
            // Enum.Parse throws on a name that is not a Parity member, after port and baud have
            // already been overwritten.
            m_parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), list[2]);
            int.TryParse(list[3], out m_databits);
            int sbit = 1;
            int.TryParse(list[4], out sbit);
            m_stopbits = (System.IO.Ports.StopBits)sbit;
            return true;
            }
        #endregion
        }
    }
