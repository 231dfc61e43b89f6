/*
 * Owns one System.IO.Ports.SerialPort, opens it from a SerialParameter, writes frames with Send
 * and gathers incoming bytes into frames raised through ReceiveData. A background thread started
 * by the constructor counts idle seconds and closes the port after the configured AutoCloseTime
 * without traffic; Send reopens it when needed. Send, the start of the receive handler and the
 * auto-close check share m_lock, and they also share the counters m_AutoCloseCnt, m_bufflen and
 * m_InReceive. Open and close are reported through SerialChangedEvent. Dispose stops the thread,
 * after which the instance cannot be used.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using PrintHelper.CommonBLL;

namespace PrintHelper.MediaLib
    {
    /// <summary>
    /// Timing constants below: 4096-byte receive and write buffers, a 200 ms auto-close tick, 25 ms
    /// polling while output drains, and 5 to 2000 ms bounds for the pause between reads.
    /// </summary>
    public class SerialChannel
        {
        #region 串口常数定义
        /// <summary>
        /// 串口接收间隔
        /// </summary>
        public const int Const_ReceiveInterval = 20;

        /// <summary>
        /// 接收数据字节数定义
        /// </summary>
        private const int Const_ReceiveBufferLength = 4096;

        /// <summary>
        /// 发送数据的字节数
        /// </summary>
        private const int Const_WriteBufferLength = 4096;

        /// <summary>
        /// 最小接收超时时间ms
        /// </summary>
        public const int ReceiveTimeoutMin = 5;

        /// <summary>
        /// 最大接收超时时间ms
        /// </summary>
        public const int ReceiveTimeoutMax = 2000;

        /// <summary>
        /// 线程Sleep时间
        /// </summary>
        private const int Const_SleepInterval = 200;

        /// <summary>
        /// 发送数据后的延时
        /// </summary>
        private const int Const_DelayForSend = 25;

        #endregion

        /// <summary>
        /// 串口通道状态
        /// </summary>
        public bool State
            {
            // Reads IsOpen on the live port, so it turns false as soon as the auto-close thread
            // closes the port.
            get { return m_serial.IsOpen; }
            }

        /// <summary>
        /// 接收事件
        /// </summary>
        public event ReceiveDataEventHandler ReceiveData;

        /// <summary>
        /// 串口通道状态变化事件
        /// </summary>
        public event SerialChangedEventHandler SerialChangedEvent;

        /// <summary>
        /// 串口参数管理
        /// </summary>
        private SerialParameter m_para = new SerialParameter();
        /// <summary>
        /// The setter ignores null, so m_para keeps a value. Changes reach the port only at the
        /// next Open, because port, baud, framing and AutoCloseTime are copied into it there.
        /// </summary>
        public SerialParameter Setting
            {
            get { return m_para; }
            set
                {
                if (value == null) return;
                m_para = value;
                }
            }

        /// <summary>
        /// Character count handed to Open(int, bool) by the parameterless Open; it sets how long
        /// the receive handler waits for more bytes.
        /// </summary>
        public int ReceiveTimeOutBytes = 10;

        /// <summary>
        /// 串口打开后的延时
        /// </summary>
        private int Const_SleepDelayAfterOpen = 500;
        /// <summary>
        /// 记录最后发送的数据
        /// </summary>
        private byte[] m_lastSendData = null;
        /// <summary>
        /// 串口操作对象
        /// </summary>
        private SerialPort m_serial = null;

        /// <summary>
        /// 字节间隔时间
        /// </summary>
        private int m_rcvinterval = Const_ReceiveInterval;

        /// <summary>
        /// 线程是否运行中
        /// </summary>
        private bool m_inrunning = false;

        /// <summary>
        /// 自动关闭串口线程
        /// </summary>
        private System.Threading.Thread _AutoCloseThread = null;

        /// <summary>
        /// 接收缓冲区
        /// </summary>
        private byte[] m_ReadBuffer = null;
        /// <summary>
        /// 缓冲器内数据个数
        /// </summary>
        private int m_bufflen = 0;
        /// <summary>
        /// 是否在接收数据中
        /// </summary>
        private bool m_InReceive = false;
        /// <summary>
        /// 自动关闭延时
        /// </summary>
        private int m_AutoCloseDelay = 5;
        /// <summary>
        /// 自动关闭计算器
        /// </summary>
        private int m_AutoCloseCnt = 0;
        /// <summary>
        /// 串口操作锁
        /// </summary>
        private object m_lock = new object();


        #region 构造函数
        /// <summary>
        /// Constructing an instance starts the auto-close thread at once, so every instance must
        /// later be released with Dispose to end that thread.
        /// </summary>
        public SerialChannel()
            {
            Init();
            }
        #endregion

        #region 外部方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
            {
            // Set before the thread starts, because the thread loop runs only while this flag is
            // true and exits once Dispose clears it.
            m_inrunning = true;
            m_ReadBuffer = new byte[Const_ReceiveBufferLength];//接收数据缓冲区
            m_serial = new SerialPort();//串口操作类
            // Hooked once here; it stays through Close and reopen because the same SerialPort
            // object is reused.
            m_serial.DataReceived += new SerialDataReceivedEventHandler(m_serial_DataReceived);
            // Replaces the field's initial value; a Setting assigned later replaces this one in
            // turn.
            m_para = new SerialParameter();
            _AutoCloseThread = new System.Threading.Thread(Thread_AutoClose);
            _AutoCloseThread.Name = "AutoCloseThread";
            _AutoCloseThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            _AutoCloseThread.Start();
            }

        /// <summary>
        /// 取得合法串口刊表
        /// </summary>
        /// <returns>list为空表示没有串口</returns>
        public static List<int> GetValidPortList()
            {
            List<int> list = new List<int>();
            string[] portnames = SerialPort.GetPortNames();
            if (portnames == null || portnames.Length < 1)
                {
                return list;
                }
            int port = 0;
            // Probes each name by opening it at 9600 8N1 and closing it again. Names whose Open
            // throws, such as ports held by another program, are left out, so the result is a
            // subset of GetAllPortList.
            SerialPort sp = new SerialPort();
            sp.BaudRate = 9600;
            sp.DataBits = 8;
            sp.Parity = Parity.None;
            sp.StopBits = StopBits.One;
            string comname = string.Empty;
            for (int k = 0; k < portnames.Length; k++)
                {
                comname = portnames[k];
                sp.PortName = comname;
                
                try
                    {
                    sp.Open();
                    }
                catch (Exception e)
                    {
                    Console.Write("Open " + comname + " error:" + e.Message);
                    continue; ;
                    }
                if (sp.IsOpen)
                    {
                    // Expects names of the form COMn: Substring(3) drops the prefix, so COM12
                    // gives 12. A name with no number after the first three characters makes
                    // int.Parse throw.
                    port = int.Parse(comname.Substring(3));
                    list.Add(port);
                    sp.Close();
                    }
                }
            // Sorted as numbers, so port 10 comes after port 2, not between 1 and 2 as a string
            // sort of the names would place it.
            list.Sort();
            return list;
            }

        /// <summary>
        /// 取得所有串口刊表
        /// </summary>
        /// <returns>list为空表示没有串口</returns>
        public static List<int> GetAllPortList()
            {
            List<int> list = new List<int>();
            string[] portnames = SerialPort.GetPortNames();
            if (portnames == null || portnames.Length < 1)
                {
                return list;
                }
            int port = 0;
            foreach (string name in portnames)
                {
                // Same COMn parsing as GetValidPortList, but without opening, so ports in use are
                // included.
                port = int.Parse(name.Substring(3));
                list.Add(port);
                }
            list.Sort();
            return list;
            }

        /// <summary>
        /// 检查合法的波特率
        /// </summary>
        /// <returns></returns>
        public static bool CheckValidBaudrate(int baudrate)
            {
            // Only the listed rates pass; any other value, including 0 and negatives, gives false.
            // SerialParameter.BaudRate does not apply this check.
            switch (baudrate)
                {
                case 300:
                case 600:
                case 1200:
                case 2400:
                case 4800:
                case 9600:
                case 19200:
                case 38400:
                case 43000:
                case 56000:
                case 57600:
                case 115200:
                    return true;
                default:
                    return false;
                }
            }


        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open(int maxwaitbytes, bool egnorereceiveselfdata = false)
            {
            //参数检查
            if (m_para == null)
                {
                return false;
                }

            // When the port is already open, the settings below and maxwaitbytes are not applied,
            // so a change to Setting needs Close first.
            if (m_serial.IsOpen)
                {
                return true;
                }
            // The port name is built from the number, so Port 3 opens COM3.
            m_serial.PortName = "COM" + m_para.Port.ToString();
            m_serial.BaudRate = m_para.BaudRate;
            m_serial.DataBits = m_para.DataBits;
            m_serial.Parity = m_para.Parity;
            m_serial.StopBits = m_para.StopBits;
            m_serial.DtrEnable = m_para.DTR;
            m_serial.RtsEnable = m_para.RTS;
            // Seconds; the auto-close thread compares its once-per-second counter against this
            // copy.
            m_AutoCloseDelay = m_para.AutoCloseTime;
            CommonCompute.SetInt32Range(ref maxwaitbytes, ReceiveTimeoutMin, 1000);
            // Milliseconds per character at 9 bits per character, and BaudRate / 9 is integer
            // division. Example: at 9600 baud, 9600 / 9 = 1066 and 1000 / 1066 ≈ 0.938 ms. Ten
            // bytes then give m_rcvinterval = (int)9.38 = 9 ms, the pause the receive handler
            // waits before treating a frame as complete.
            double charms = 1000d / (m_serial.BaudRate / 9);
            m_rcvinterval = (int)(charms * maxwaitbytes);//最大允许等待N个字符
            // Passed to SetInt32Range with ReceiveTimeoutMin and ReceiveTimeoutMax, the same
            // bounds OpenWithReceiveTimeout uses.
            CommonCompute.SetInt32Range(ref m_rcvinterval, ReceiveTimeoutMin, ReceiveTimeoutMax);
            m_serial.ReadBufferSize = Const_ReceiveBufferLength;
            m_serial.WriteBufferSize = Const_WriteBufferLength;
            // A new session starts with an empty receive frame.
            m_bufflen = 0;
            int times = 0;
            // Up to three attempts 100 ms apart, but a retry happens only when Open returns
            // without throwing and IsOpen is still false. An exception returns false at once.
            while (times < 3)
                {
                try
                    {
                    m_serial.Open();
                    }
                catch (Exception e)
                    {
                    DebugHelper.Print("Open serial error:" + e.Message, true);
                    return false;
                    }
                if (m_serial.IsOpen)
                    {
                    break;
                    }
                DebugHelper.Print("Open serial failed, try again." + times.ToString(), true);
                System.Threading.Thread.Sleep(100);
                times++;
                }
            // The 500 ms pause runs after the attempts whether or not they succeeded, and before
            // the state event is raised.
            System.Threading.Thread.Sleep(Const_SleepDelayAfterOpen);
            if (m_serial.IsOpen)
                {
                DebugHelper.Print("Open serial successfully.", true);//调试
                // The event is raised only when the port really opened; a failed open raises
                // nothing.
                ReportStateChanged(true);
                }
            // Restarts the idle count so the auto-close thread allows the full delay from now.
            m_AutoCloseCnt = 0;
            return m_serial.IsOpen;
            }


        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool OpenWithReceiveTimeout(int timeoutmilisec, bool egnorereceiveselfdata = false)
            {
            //参数检查
            if (m_para == null)
                {
                return false;
                }

            // Same early return as Open: an already open port keeps its current interval and
            // settings.
            if (m_serial.IsOpen)
                {
                return true;
                }
            m_serial.PortName = "COM" + m_para.Port.ToString();
            m_serial.BaudRate = m_para.BaudRate;
            m_serial.DataBits = m_para.DataBits;
            m_serial.Parity = m_para.Parity;
            m_serial.StopBits = m_para.StopBits;
            m_serial.DtrEnable = m_para.DTR;
            m_serial.RtsEnable = m_para.RTS;
            m_AutoCloseDelay = m_para.AutoCloseTime;
            // In this overload the value is used directly as the inter-read pause in ms and is
            // clamped to 5..2000.
            m_rcvinterval = timeoutmilisec;//最大等待时间
            CommonCompute.SetInt32Range(ref m_rcvinterval, ReceiveTimeoutMin, ReceiveTimeoutMax);
            m_serial.ReadBufferSize = Const_ReceiveBufferLength;
            m_serial.WriteBufferSize = Const_WriteBufferLength;
            m_bufflen = 0;
            // A single attempt, unlike the retry loop in Open.
            try
                {
                m_serial.Open();
                }
            catch (Exception e)
                {
                DebugHelper.Print("Open serial error:" + e.Message, true);
                return false;
                }
            m_AutoCloseCnt = 0;
            System.Threading.Thread.Sleep(Const_SleepDelayAfterOpen);
            if (m_serial.IsOpen)
                {
                ReportStateChanged(true);
                }
            return m_serial.IsOpen;
            }


        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open()
            {
            // Uses ReceiveTimeOutBytes, 10 unless changed, as the number of character times to
            // wait.
            return Open(ReceiveTimeOutBytes);
            }

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <returns></returns>
        public bool Close()
            {
            // Closing a port that is already closed returns true and raises no event.
            if (!m_serial.IsOpen)
                {
                return true;
                }
            // A failure to close is only logged, and the state event below is still raised.
            try
                {
                m_serial.Close();
                }
            catch (Exception e)
                {
                DebugHelper.Print("Close Serial failed" + e.Message, true);
                }
            // Once Dispose has cleared m_inrunning, Close returns false without raising the event.
            if (!m_inrunning)
                return false;

            ReportStateChanged(false);

            return true;
            }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        public bool Send(byte[] data)
            {
            // Holding m_lock across reopen, write and drain keeps the auto-close thread from
            // closing the port mid-send. The receive handler takes the same lock briefly at its
            // start.
            lock (m_lock)
                {
                // A port closed by the auto-close thread is reopened here with the current
                // m_rcvinterval passed as milliseconds, so the pause chosen by the last Open
                // survives the reopen.
                if (!m_serial.IsOpen)
                    OpenWithReceiveTimeout(m_rcvinterval);
                if (!m_serial.IsOpen)
                    return false;

                // Null or empty data returns false, but only after the port has already been
                // opened.
                if (data == null || data.Length < 1)
                    {
                    return false;
                    }
                int len = data.Length;
                bool sendsuccess = true;

                // Waits for the driver's output queue to empty, polling every 25 ms, so the new
                // frame does not queue behind earlier data. With the second wait below, true means
                // the bytes left the output queue, not that the peer received them.
                while (m_serial.BytesToWrite > 0)
                    {
                    System.Threading.Thread.Sleep(Const_DelayForSend);
                    }
                //发送数据
                try
                    {
                    m_serial.Write(data, 0, len);
                    while (m_serial.BytesToWrite > 0)
                        {
                        System.Threading.Thread.Sleep(Const_DelayForSend);
                        }
                    }
                catch (Exception e)
                    {
                    DebugHelper.Print("Send error:" + e.Message, true);
                    sendsuccess = false;
                    }
                //记录发送数据
                m_lastSendData = new byte[len];
                Array.Copy(data, 0, m_lastSendData, 0, len);
                // Sending counts as activity for the auto-close thread.
                m_AutoCloseCnt = 0;
                return sendsuccess;
                }
            }

        /// <summary>
        /// 计算发送N个数据的时间
        /// </summary>
        /// <param name="datalen"></param>
        /// <returns></returns>
        private int GetSendDataTime(int datalen)
            {
            // Uses 8 bits per character, unlike the 9 in Open. Example: 9600 baud gives 1000 /
            // 1200 ≈ 0.833 ms per byte, so 100 bytes give (int)83.3 = 83 ms.
            double charms = 1000d / (m_serial.BaudRate / 8);
            int sendtime = (int)(charms * datalen);
            return sendtime;
            }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <returns></returns>
        public bool Dispose()
            {
            // Clearing the flag first lets the auto-close thread leave its loop by itself; the 600
            // ms wait spans three of its 200 ms sleeps.
            m_inrunning = false;
            System.Threading.Thread.Sleep(600);
            // Abort is tried only if the thread is still reported as Running after that wait.
            if (_AutoCloseThread != null && _AutoCloseThread.ThreadState == System.Threading.ThreadState.Running)
                {
                try
                    {
                    _AutoCloseThread.Abort();
                    }
                catch (Exception e)
                    {
                    DebugHelper.Print("Dispose error:" + e.Message, true);
                    }
                }
            _AutoCloseThread = null;
            // m_serial is null afterwards, so the instance must not be used again.
            m_serial.Close();
            m_serial.Dispose();
            m_serial = null;
            return true;
            }
        #endregion

        #region 内部方法
        /// <summary>
        /// 接收数据事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
            {
            m_AutoCloseCnt = 0;//接收数据的时候重置自动关闭计数器
            int bytestoread = 0;
            // A fresh 4096-byte scratch array for each event; the frame being gathered lives in
            // m_ReadBuffer.
            byte[] tempbuff = new byte[Const_ReceiveBufferLength];

            // Only the checks and the flag setting are under the lock. The read loop runs without
            // it, so m_InReceive is what stops the auto-close thread from closing during a frame.
            lock (m_lock)
                {
                if (!m_serial.IsOpen)
                    {
                    return;
                    }
                if (m_serial.BytesToRead < 1)
                    return;
                // Each event starts a new frame, dropping whatever an earlier event left in
                // m_ReadBuffer.
                m_bufflen = 0;
                // If 4096 or more bytes are already pending, nothing is read and they are dropped
                // from the driver buffer, so later events can receive again.
                if (m_serial.BytesToRead >= Const_ReceiveBufferLength)
                    {
                    m_serial.DiscardInBuffer();
                    return;
                    }
                m_InReceive = true;
                }
            // Reads what has arrived, then sleeps m_rcvinterval ms; if more bytes came in
            // meanwhile, the loop goes round again, so bytes separated by less than that gap join
            // one frame. Example: with a 9 ms pause, chunks of 8 and 22 bytes arriving 5 ms apart
            // are delivered as one 30-byte array.
            while (m_serial.IsOpen && m_serial.BytesToRead > 0)
                {
                if (!m_serial.IsOpen)
                    {
                    return;
                    }
                bytestoread = m_serial.Read(tempbuff, 0, Const_ReceiveBufferLength);
                m_AutoCloseCnt = 0;
                // If the frame would grow past 4096 bytes, everything gathered so far is dropped
                // along with the chunk just read, and gathering restarts with the next read.
                if ((bytestoread + m_bufflen) > Const_ReceiveBufferLength)
                    {
                    m_bufflen = 0;
                    continue;
                    }
                Array.Copy(tempbuff, 0, m_ReadBuffer, m_bufflen, bytestoread);
                m_bufflen += bytestoread;
                System.Threading.Thread.Sleep(m_rcvinterval);
                }
            // The frame is copied into an array of exact length, so handlers get their own array
            // while m_ReadBuffer is reused.
            if (m_bufflen > 0)
                {
                tempbuff = new byte[m_bufflen];
                Array.Copy(m_ReadBuffer, 0, tempbuff, 0, m_bufflen);
                // ReceiveData is raised on the SerialPort event thread while m_InReceive is still
                // true, so auto-close waits for handlers to return.
                ReportReceiveData(tempbuff);
                }
            m_InReceive = false;
            }

        /// <summary>
        /// 去除发送出去的数据
        /// </summary>
        /// <returns></returns>
        private bool RemoveSelfSendData()
            {
            // Returns false only when there is no read buffer. Every other path returns true,
            // whether or not an echo was found and removed.
            if (m_ReadBuffer == null || m_ReadBuffer.Length < 1)
                {
                return false;
                }

            if (m_lastSendData == null || m_lastSendData.Length < 1)
                {
                return true;
                }
            int len = 0;
            int startpos = 0;
            int buflen = m_lastSendData.Length;
            // Searches the first m_bufflen bytes of the frame for the last sent data. At most one
            // match is removed per call.
            startpos = CommonCompute.IndexOfBytes(m_ReadBuffer, m_bufflen, 0, m_lastSendData);
            if (startpos < 0 || startpos > m_bufflen)//发送数据不存在
                {
                return true;
                }
            if (buflen == m_bufflen)//缓存内的字节个数和发送数组相同--表明数据全部是自己发送的
                {
                System.Array.Clear(m_ReadBuffer, 0, m_bufflen);
                m_bufflen = 0;
                return true;
                }
            if (startpos == 0 && m_bufflen > buflen)//发送数据在头部
                {
                len = m_bufflen - buflen;//取得剩余的字节数
                // Example: 10 bytes with a 4-byte echo at position 0 move bytes 4..9 to 0..5,
                // clear 6..9 and leave m_bufflen at 6.
                Array.Copy(m_ReadBuffer, buflen, m_ReadBuffer, 0, len);
                System.Array.Clear(m_ReadBuffer, len, buflen);
                m_bufflen = len;
                return true;
                }
            if (startpos > 0 && (buflen + startpos) == m_bufflen)//发送数据在尾部
                {
                len = m_bufflen - buflen;//取得剩余的字节数
                // The echo is the tail, so clearing it and shortening m_bufflen is enough; nothing
                // needs to move.
                System.Array.Clear(m_ReadBuffer, startpos, buflen);
                m_bufflen = len;
                return true;
                }

            //发送数据在中间
            int lastlen = m_bufflen - (startpos + buflen);//后续数据的长度
            // Example: m_bufflen 10 with a 4-byte echo at position 3 gives lastlen = 10 - 7 = 3.
            // Bytes 7..9 move to 3..5, bytes 6..9 are cleared, and m_bufflen becomes 6.
            Array.Copy(m_ReadBuffer, startpos + buflen, m_ReadBuffer, startpos, lastlen);
            System.Array.Clear(m_ReadBuffer, startpos + lastlen, buflen);
            m_bufflen = startpos + lastlen;
            return true;
            }

        /// <summary>
        /// 关闭串口的线程函数
        /// </summary>
        private void Thread_AutoClose()
            {
            // Five 200 ms sleeps make one tick, so m_AutoCloseCnt counts roughly idle seconds.
            // Open, Send and the receive handler reset it.
            int timecount = 0;
            while (m_inrunning)
                {
                System.Threading.Thread.Sleep(Const_SleepInterval);
                timecount += Const_SleepInterval;
                if (timecount < 1000)
                    {
                    continue;//时间不足1秒
                    }
                timecount = 0;
                m_AutoCloseCnt++;
                if (!m_inrunning)
                    return;
                lock (m_lock)
                    {
                    // An AutoCloseTime below 1, a closed port or a frame being received holds the
                    // counter at zero, so an AutoCloseTime of 0 turns auto-close off.
                    if (m_AutoCloseDelay < 1 || !m_serial.IsOpen || m_InReceive)
                        {
                        m_AutoCloseCnt = 0;
                        continue;
                        }
                    // Example: with AutoCloseTime 5, the port closes on the fifth tick without
                    // activity, about 5 s after the last open, send or receive.
                    if (m_AutoCloseCnt < m_AutoCloseDelay)
                        {
                        continue;
                        }
                    DebugHelper.Print("Auto close serial", true);
                    // Close raises SerialChangedEvent with false on this background thread while
                    // m_lock is held.
                    Close();
                    m_AutoCloseCnt = 0;
                    }
                }
            }

        /// <summary>
        /// 向上汇报收到数据事件
        /// </summary>
        private bool ReportReceiveData(byte[] data)
            {
            if (ReceiveData == null)
                return false;
            // Port comes from the current Setting, not from the name of the open port, so changing
            // Setting while the port is open changes the reported number.
            ReceiveDataEventArgs e = new ReceiveDataEventArgs(m_para.Port, data);
            ReceiveData(this, e);
            return true;
            }

        /// <summary>
        /// 向上汇报物理通道状态变化
        /// </summary>
        private void ReportStateChanged(bool state)
            {
            if (SerialChangedEvent == null)
                {
                return;
                }
            // Same Port source as ReceiveData; state is true after a successful open and false
            // after Close.
            SerialChangedEventArgs e = new SerialChangedEventArgs(m_para.Port, state);
            SerialChangedEvent(this, e);
            }
        #endregion
        }
    }
