/*
 * Runs as a Windows service that keeps a UDP link to a configured server and relays the packets it
 * receives. OnStart reads the config, starts a loopback WebSocket server and, when the server
 * settings are valid, enables a 1-second timer whose ConnectSer tries to connect while appState is
 * Stoped. OnConnect and OnClose change appState through SetAppState, which starts or stops the
 * 30-second heartbeat, so a dropped link is retried on the next tick. OnReceive checks each Proxy
 * packet and either relays its payload to a USB device through FCBusiness and FCProtocol and
 * replies to the server, or parses it as JSON monitoring data into the RealPosMsgQueue or
 * RealMJMsgQueue singletons.
 */
using BelreTra.Loger;
using BelreTra.Socket;
using BelreTra.UsbProtocol.Protocol;
using BelreTra.UsbProtocol.Protocol.Proxy;
using BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo;
using BelreTra.Util;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;

namespace BelreTra.ProxyService
{
    /// <summary>
    /// Service host; appState, the timers and client are touched both by System.Timers callbacks,
    /// which run on thread-pool threads, and by the UDP event handlers.
    /// </summary>
    public class ProxyService : ServiceBase
    {
        /// <summary>
        /// Serializes SetAppState so that each state write and its matching heartbeat enable or
        /// disable happen together.
        /// </summary>
        private object _lock = new object(); //线程锁
        /// <summary>
        /// 配置文件
        /// </summary>
        private string CONFIG_PATH = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Proxy.config");

        public static string VERSION = "3"; //软件版本
        /// <summary>
        /// 设备唯一标识(32位)
        /// </summary>
        public static string DEV_SN = "";
        /// <summary>
        /// 服务器IP
        /// </summary>
        public static string SER_IP = "";
        /// <summary>
        /// 服务器端口
        /// </summary>
        public static int SER_PORT = 0;
        /// <summary>
        /// 是否程序输出打印
        /// </summary>
        public static bool PRINT_ISAPP = false;
        /// <summary>
        /// 打印机名称
        /// </summary>
        public static string PRINT_NAME = "";
        /// <summary>
        /// 打印份数
        /// </summary>
        public static int PRINT_COUNT = 1;
        /// <summary>
        /// 走纸行数
        /// </summary>
        public static int PRINT_NULLROW = 2;

        /// <summary>
        /// Starts as Stoped, so the first server-timer tick after OnStart attempts a connection;
        /// only SetAppState changes it.
        /// </summary>
        private AppState appState = AppState.Stoped; //程序状态
        /// <summary>
        /// 1000 ms interval: while disconnected, a connection attempt can start every second.
        /// </summary>
        private System.Timers.Timer tServer = new System.Timers.Timer(1000); // 服务器链接定时器
        /// <summary>
        /// 30000 ms interval; SetAppState enables it only while appState is Started.
        /// </summary>
        private System.Timers.Timer tHeart = new System.Timers.Timer(30000); //心跳定时器

        /// <summary>
        /// UDP link to SER_IP:SER_PORT; its OnConnect, OnReceive and OnClose events drive appState
        /// and packet handling.
        /// </summary>
        private UdpClient client = new UdpClient();

        //Websocket
        private BelreTraWebSocketServer websocket = new BelreTraWebSocketServer();

        /// <summary>
        /// Only sets the service name and component container; timer and event wiring happen in
        /// OnStart.
        /// </summary>
        public ProxyService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Both timers repeat but stay disabled here; tServer is enabled at the end of OnStart
            // and tHeart by SetAppState.
            tServer.Elapsed += ConnectSer;
            tServer.AutoReset = true;
            tHeart.Elapsed += HeartBeat;
            tHeart.AutoReset = true;

            // Handlers are attached before any Connect call, so the first OnConnect cannot fire
            // unhandled.
            client.OnConnect += OnConnect;
            client.OnReceive += OnReceive;
            client.OnClose += OnClose;

            //初始化获取基本配置
            DEV_SN = Config.GetConfigString(CONFIG_PATH, "DEV_SN");
            // A missing or empty DEV_SN is generated once and written back to the config, so the
            // same identifier survives restarts.
            if (DEV_SN == null || DEV_SN.Equals(""))
            {
                // Format "N" gives 32 hex digits with no hyphens, which matches the 32-character
                // identifier described on the field.
                DEV_SN = Guid.NewGuid().ToString("N");
                Config.UpdateConfig(CONFIG_PATH, "DEV_SN", DEV_SN);
            }
            SER_IP = Config.GetConfigString(CONFIG_PATH, "SER_IP");
            SER_PORT = Config.GetConfigInt(CONFIG_PATH, "SER_PORT");

            //打印基本信息
            PRINT_ISAPP = Config.GetConfigBool(CONFIG_PATH, "PRINT_ISAPP");
            PRINT_NAME = Config.GetConfigString(CONFIG_PATH, "PRINT_NAME");
            PRINT_COUNT = Config.GetConfigInt(CONFIG_PATH, "PRINT_COUNT");
            // Zero counts as not configured, so a configured copy count or feed-row count of 0 can
            // never take effect.
            if (PRINT_COUNT == 0) { PRINT_COUNT = 1; } //默认为1
            PRINT_NULLROW = Config.GetConfigInt(CONFIG_PATH, "PRINT_NULLROW");
            if (PRINT_NULLROW == 0) { PRINT_NULLROW = 2; } //默认为2

            //启动WebSocket
            websocket.Run("127.0.0.1", 14445);

            if (SER_IP == null || SER_IP.Equals("") || SER_PORT == 0)
            {
                LogHelper.WriteLogInfo("服务器配置错误");
                return;
            }
            //启动服务器连接定时器
            LogHelper.WriteLogInfo("代理服务已启动");
            // From here ConnectSer runs every second for the life of the service; it stays enabled
            // after disconnects, which is what makes reconnection automatic.
            tServer.Enabled = true;
        }

        /// <summary>
        /// Stops the timers, closes the UDP link to the server and stops the WebSocket server.
        /// </summary>
        protected override void OnStop()
        {
            tHeart.Enabled = false;
            tServer.Enabled = false;
            // Both timers are disabled before the client stops, so no further tick starts a
            // Connect or a heartbeat during shutdown.
            client.Stop();
            websocket.Stop();
            LogHelper.WriteLogInfo("代理服务已停止");
        }

        private delegate void SetAppStateDelegate(AppState state);
        /// <summary>
        /// 设置程序状态
        /// </summary>
        /// <param name="state"></param>
        private void SetAppState(AppState state)
        {
            // Keeps the state write and the timer toggle together when OnConnect and OnClose
            // arrive close together.
            lock (_lock)
            {
                appState = state;
                if (appState == AppState.Started)
                {
                    tHeart.Enabled = true; //开启心跳
                    // Sends the first heartbeat at once instead of after 30 seconds; appState is
                    // already Started, so HeartBeat does send.
                    HeartBeat(null, null); //立即发起心跳
                }
                else if (appState == AppState.Stoped)
                {
                    tHeart.Enabled = false;
                }
            }
        }

        /// <summary>
        /// 链接服务器
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void ConnectSer(object source, ElapsedEventArgs e)
        {
            // Connect is tried only while Stoped; the log line appears only when Connect returns
            // true, and appState stays Stoped until OnConnect fires.
            if (appState == AppState.Stoped && client.Connect(SER_IP, (ushort)SER_PORT, true))//如果已停止则重新链接
            {
                LogHelper.WriteLogInfo("正在连接服务器 " + SER_IP + ":" + SER_PORT);
            }
        }

        private void HeartBeat(object source, ElapsedEventArgs e)
        {
            if (appState == AppState.Started)
            {
                byte[] proxyByte = null;
                // Compared with the relay replies, the heartbeat has no payload and passes 0 where
                // they pass 2; the final result code is 0.
                ProxyBusiness.CreateSendCmd(null, 0, DEV_SN, 1, 0, 0, ref proxyByte);
                client.Send(proxyByte, proxyByte.Length);
            }
        }

        #region 通讯端口通知方法
        /// <summary>
        /// Entering Started through SetAppState enables the heartbeat and sends one immediately.
        /// </summary>
        private HandleResult OnConnect(UdpClient sender)
        {
            SetAppState(AppState.Started);
            LogHelper.WriteLogInfo("代理服务连接服务器成功,正常工作中...");
            return HandleResult.Ok;
        }

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private HandleResult OnReceive(UdpClient sender, byte[] bytes)
        {
            //服务端发过来的是Proxy协议
            Package_Header proxyHeader = default(Package_Header);
            Package_End proxyEnd = default(Package_End);
            // CheckPack fills proxyHeader and proxyEnd; a packet it rejects is only logged.
            bool isCheck = ProxyBusiness.CheckPack(bytes, ref proxyHeader, ref proxyEnd);
            if (isCheck)
            {
                // Direction 0 is ignored without a log entry, 1 is handled below, and any other
                // value is logged as a direction error.
                if (proxyHeader.uDirection != 0)
                {
                    if (proxyHeader.uDirection == 1)
                    {
                        //数据长度超出接收数据
                        if (bytes.Length - Marshal.SizeOf(proxyHeader) < proxyHeader.wLength)
                        {
                            // Reached when the bytes after the header are fewer than wLength: for
                            // example, 40 received bytes with a 12-byte header leave 28, so a
                            // wLength of 30 is rejected before Array.Copy could read past the end.
                            LogHelper.WriteLogInfo("错误的协议数据包");
                            return HandleResult.Ok;
                        }

                        // Type 1 relays the payload to a USB device and always answers the server;
                        // the two monitoring types below only queue data and send no reply.
                        if (proxyHeader.uDevType == 1)//中转发卡器
                        {

                            byte[] sendByte = null;
                            int ret;
                            byte[] proxyByte = null;
                            //1.0打开发卡器
                            int handle = FCBusiness.FC_UsbInit();

                            //没找到设备或未知错误
                            if (handle <= 0)
                            {
                                // A handle of zero or below means no usable device: reply at once
                                // with ERR_NOT_DEVICE and skip the relay.
                                ProxyBusiness.CreateSendCmd(null, 0, DEV_SN, 1, 2, (int)COMM_ERROR.ERR_NOT_DEVICE, ref proxyByte);
                                client.Send(proxyByte, proxyByte.Length);
                                LogHelper.WriteLogInfo("发卡器末找到,请检查发卡器是否已经连接");
                            }
                            else
                            {
                                //2.0中转发卡器协议
                                try
                                {

                                    // The payload is the wLength bytes right after the header; any
                                    // bytes after them are not forwarded.
                                    byte[] data = new byte[proxyHeader.wLength];
                                    //2.1 拆解包
                                    Array.Copy(bytes, Marshal.SizeOf(proxyHeader), data, 0, proxyHeader.wLength);
                                    //2.2发送包到发卡器
                                    ret = FCProtocol.SendPackUsbAck(handle, data, ref sendByte);
                                    // Both 0x9000 and 0 count as success; any other ret is passed
                                    // back to the server unchanged as the result code.
                                    switch (ret)
                                    {
                                        case 0x9000:
                                        case 0:
                                            //2.3收到数据返回服务器
                                            FC_RespHeader responseHeader = (FC_RespHeader)ConvertObject.BytesToStruct(sendByte, typeof(FC_RespHeader));
                                            // Reply length is response header plus the Length
                                            // field it carries plus the end block, e.g. a header
                                            // of 6, Length 20 and end of 3 gives 29 bytes taken
                                            // from sendByte.
                                            ProxyBusiness.CreateSendCmd(sendByte, Marshal.SizeOf(typeof(FC_RespHeader)) + responseHeader.Length + Marshal.SizeOf(typeof(FC_End)), DEV_SN, 1, 2, 0, ref proxyByte);
                                            client.Send(proxyByte, proxyByte.Length);
                                            break;
                                        default:
                                            ProxyBusiness.CreateSendCmd(null, 0, DEV_SN, 1, 2, ret, ref proxyByte);
                                            client.Send(proxyByte, proxyByte.Length);
                                            LogHelper.WriteLogInfo("发卡器通讯错误,请检查发卡器版本");
                                            break;
                                    }
                                    // The handle is released on the normal path and again in the
                                    // catch path, so each successful FC_UsbInit is followed by
                                    // FC_UsbExit.
                                    FCBusiness.FC_UsbExit(handle); //释放发卡器连接
                                }
                                catch (Exception ex)
                                {
                                    FCBusiness.FC_UsbExit(handle); //释放发卡器连接
                                    LogHelper.WriteLogError(ex);
                                    // Any exception while relaying is logged and reported to the
                                    // server as ERR_FAIL.
                                    ProxyBusiness.CreateSendCmd(null, 0, DEV_SN, 1, 2, (int)FCOMM_ERROR.ERR_FAIL, ref proxyByte);
                                    client.Send(proxyByte, proxyByte.Length);
                                }
                            }
                        }
                        else if (proxyHeader.uDevType == DefineTermType.MSG_POS_REAL)//实时POS监控数据
                        {
                            // The payload is decoded as UTF-8 JSON into Real_Pos_Msg_Info and
                            // added to RealPosMsgQueue.Instance; a decode or parse failure logs
                            // the whole packet as hex and sends nothing back.
                            try
                            {
                                //1.拆解包
                                byte[] data = new byte[proxyHeader.wLength];
                                Array.Copy(bytes, Marshal.SizeOf(proxyHeader), data, 0, proxyHeader.wLength);
                                var jsonMsg = Encoding.UTF8.GetString(data);
                                LogHelper.WriteLogInfo("POS监控数据: " + jsonMsg);
                                Real_Pos_Msg_Info dModel = BelreTraWebSocketServer.JsonToObject<Real_Pos_Msg_Info>(jsonMsg);
                                RealPosMsgQueue.Instance.AddQueue(dModel);
                            }
                            catch
                            {
                                LogHelper.WriteLogInfo("POS监控数据错误: " + ConvertHelper.BytesToHexString(bytes));
                            }
                        }
                        else if (proxyHeader.uDevType == DefineTermType.MSG_MJ_REAL)//实时门禁监控数据
                        {
                            // Same handling as the POS branch, with Real_MJ_Msg_Info records going
                            // to RealMJMsgQueue.Instance.
                            try
                            {
                                //1.拆解包
                                byte[] data = new byte[proxyHeader.wLength];
                                Array.Copy(bytes, Marshal.SizeOf(proxyHeader), data, 0, proxyHeader.wLength);
                                var jsonMsg = Encoding.UTF8.GetString(data);
                                LogHelper.WriteLogInfo("MJ监控数据: " + jsonMsg);
                                Real_MJ_Msg_Info dModel = BelreTraWebSocketServer.JsonToObject<Real_MJ_Msg_Info>(jsonMsg);
                                RealMJMsgQueue.Instance.AddQueue(dModel);
                            }
                            catch
                            {
                                LogHelper.WriteLogInfo("MJ监控数据错误: " + ConvertHelper.BytesToHexString(bytes));
                            }
                        }
                    }
                    else
                    {
                        LogHelper.WriteLogInfo("通讯协议方向错误");
                    }
                }
            }
            else
            {
                LogHelper.WriteLogInfo("错误的协议数据包");
            }
            // Ok is returned on every path, including rejected packets and relay failures.
            return HandleResult.Ok;
        }

        /// <summary>
        /// Going to Stoped disables the heartbeat; tServer keeps running, so its next tick
        /// reconnects.
        /// </summary>
        private HandleResult OnClose(UdpClient sender, SocketOperation enOperation, int errorCode)
        {
            SetAppState(AppState.Stoped);
            return HandleResult.Ok;
        }
        #endregion

        #region 组件
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Standard dispose pattern: the component container is disposed only when called with
        /// disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
        #endregion
    }


    /// <summary>
    /// 实时门禁流水数据
    /// </summary>
    public class Real_MJ_Msg_Info
    {
        /// <summary>
        ///  卡号
        /// </summary>
        public int F_AccNo { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string F_AccName { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public int F_TermId { get; set; }
        /// <summary>
        /// 门号
        /// </summary>
        public int F_DoorId { get; set; }
        /// <summary>
        /// 进出标志
        /// </summary>
        public int F_InOutFlag { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public int F_Operation { get; set; }
        /// <summary>
        /// 通行状态
        /// </summary>
        public int F_PassStatus { get; set; }

        /// <summary>
        /// AF识别时100-AF判断值，指纹识别时显示为百毫秒识别所用时间；人脸表示可信度（0-100）
        /// </summary>
        public int F_Confidence { get; set; }

        /// <summary>
        /// 人脸测温值
        /// </summary>
        public int F_Temperature { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string F_DateTime { get; set; }

    }

    /// <summary>
    /// 实时门禁消息队列
    /// </summary>
    public class RealMJMsgQueue
    {

        /// <summary>
        /// 单例对象
        /// </summary>
        public static readonly RealMJMsgQueue Instance = new RealMJMsgQueue();

        /// <summary>
        /// 支持入队和出队操作
        /// </summary>
        private ConcurrentQueue<Real_MJ_Msg_Info> ListQueue = new ConcurrentQueue<Real_MJ_Msg_Info>();

        /// <summary>
        /// Drains the queue by dequeuing until TryDequeue fails; the loop body is empty because
        /// each test removes one item.
        /// </summary>
        public void ClearQueue()
        {
            Real_MJ_Msg_Info msg;
            do
            {
            } while (ListQueue.TryDequeue(out msg));
        }

        /// <summary>
        /// 添加在队列末尾
        /// </summary>
        public void AddQueue(Real_MJ_Msg_Info msg)
        {
            try
            {
                //当队列做累计超过10万则清空队列
                if (ListQueue.Count > 100000)
                {
                    // Once Count exceeds 100000, every queued record is dropped before the new one
                    // is added, so the queue restarts at a single entry; any exception here is
                    // swallowed and AddQueue never throws.
                    ClearQueue();
                }
                ListQueue.Enqueue(msg);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 移除在队列首部位置的值
        /// </summary>
        public Real_MJ_Msg_Info GetQueue()
        {
            try
            {
                Real_MJ_Msg_Info msg;
                // Returns null when the queue is empty, so callers cannot tell an empty queue from
                // a null record that was enqueued.
                if (ListQueue.TryDequeue(out msg))
                {
                    return msg;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
