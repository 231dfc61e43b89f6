/*
 * Runs a WebSocket endpoint that accepts JSON commands and answers each one on the same connection
 * with a JSON reply holding retCode and retMsg. Run builds the server, attaches the header, body
 * and complete handlers and starts it, and Stop shuts it down. The body handler decodes each
 * message into a command, switches on its cmdKey, and calls out to version and serial values,
 * ticket printing, the POS and MJ message queues, MJ device search and setup, or the card reader.
 * The header handler disconnects a connection when a Close frame arrives. ObjectToJson and
 * JsonToObject are the JSON helpers used to read command data and to escape reply values.
 */
using BelreTra.Loger;
using BelreTra.Socket;
using BelreTra.UsbProtocol.Protocol;
using PrintHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BelreTra.ProxyService
{
    /// <summary>
    /// Wraps a single WebSocket server instance and holds the command dispatch that the body
    /// handler runs for every incoming message.
    /// </summary>
    public class BelreTraWebSocketServer
    {
        /// <summary>
        /// Assigned only in Run and shared by Stop and all three handlers, so Stop and the handlers
        /// depend on Run having been called first.
        /// </summary>
        private WebSocketServer wsServer;

        /// <summary>
        /// Starts listening on bindAddress and port; failures are logged rather than thrown, so the
        /// caller cannot tell from the return whether the server is up.
        /// </summary>
        public void Run(string bindAddress, ushort port)
        {
            LogHelper.WriteLogInfo("WEBSOCKET启动中...");
            // Each call to Run replaces the previous server object without stopping it here, so
            // Stop acts only on the most recent one.
            wsServer = new WebSocketServer();
            wsServer.IpAddress = bindAddress;
            wsServer.Port = port;

            // The handlers are attached before Start, so the server already has them when the
            // first connection arrives.
            wsServer.OnWSMessageBody += OnWSMessageBody;
            wsServer.OnWSMessageComplete += OnWSMessageComplete;
            wsServer.OnWSMessageHeader += OnWSMessageHeader;

            // A failed first start is followed by Stop and exactly one more attempt; only when the
            // second attempt also fails is the error code and message logged.
            if (wsServer.Start() == false)
            {
                // Stop runs before the retry so the second Start begins from a stopped server
                // rather than from a half-started one.
                wsServer.Stop();

                if (wsServer.Start() == false)
                {
                    // The error code and message are read from the server after the second failed
                    // Start, so they describe that attempt, not the first.
                    LogHelper.WriteLogInfo(string.Format("WEBSOCKET启动失败,错误码:{0},错误信息:{1}", wsServer.ErrorCode, wsServer.ErrorMessage));
                    return;
                }
                else
                {
                    LogHelper.WriteLogInfo("WEBSOCKET启动成功");
                }
            }
            else
            {
                LogHelper.WriteLogInfo("WEBSOCKET启动成功");
            }
        }

        public void Stop()
        {
            // A failed stop is only logged; nothing is thrown and the field keeps the same server
            // object.
            if (wsServer.Stop() == false)
            {
                LogHelper.WriteLogInfo(string.Format("WEBSOCKET停止失败,错误码:{0},错误信息:{1}", wsServer.ErrorCode, wsServer.ErrorMessage));
            }
        }

        private HandleResult OnPointerDataBody(IntPtr connId, IntPtr data, int length)
        {
            return HandleResult.Ok;
        }

        /// <summary>
        /// 实体类转换成Json
        /// </summary>
        public static string ObjectToJson(object item)
        {
            // The serializer is built from the runtime type of item, so a null item throws here;
            // passing a string yields a quoted, escaped JSON string, for example abc becomes
            // "abc".
            DataContractJsonSerializer json = new DataContractJsonSerializer(item.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                // The serializer writes UTF-8 bytes into the stream, and they are decoded back
                // with the same encoding so non-ASCII text such as the Chinese messages survives
                // the round trip.
                json.WriteObject(stream, item);
                StringBuilder sb = new StringBuilder();
                sb.Append(Encoding.UTF8.GetString(stream.ToArray()));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Json解析成对象
        /// </summary>
        public static T JsonToObject<T>(string jsonString)
        {
            // Reads jsonString as UTF-8 and deserializes it into T; malformed input makes
            // ReadObject throw, which the body handler catches and turns into a 255 reply.
            DataContractJsonSerializer ds = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            T obj = (T)ds.ReadObject(ms);
            ms.Close();
            return obj;
        }

        /// <summary>
        /// Handles one complete message body: it parses it as a command, runs the matching action,
        /// and sends exactly one reply, or none when the connection has no message state. It always
        /// returns Ok, even after an exception, so a bad command never makes the handler refuse the
        /// connection.
        /// </summary>
        private HandleResult OnWSMessageBody(IntPtr connId, byte[] data)
        {
            try
            {
                string retData;
                Real_Pos_Msg_Info retInfo = null;
                Real_MJ_Msg_Info retMJInfo = null;
                // The whole body is treated as UTF-8 JSON text, so binary frames are decoded the
                // same way and will usually fail to parse.
                string str = Encoding.UTF8.GetString(data);
                // A new device helper is created for every message, so no search or setup state
                // carries over from one command to the next.
                SerchDeviceHelp serchMJ = new SerchDeviceHelp();

                // The message state is needed to send the reply; when it is null, nothing in the
                // switch runs and the client gets no answer.
                WSMessageState state = wsServer.GetWSMessageState(connId);
                if (state != null)
                {
                    #region 处理接收到数据
                    // A body such as {"cmdKey":"CARD_RING"} selects a case; if the body is the
                    // JSON null, cmd is null and reading cmdKey throws, which ends up in the catch
                    // below.
                    RevCmdEntity cmd = JsonToObject<RevCmdEntity>(str);
                    RetCmdEntity entity = new RetCmdEntity();

                    // Every case builds its reply by string concatenation: retCode is always
                    // written as a quoted string such as "0" or "255", while retMsg is either a
                    // quoted raw string or JSON produced by ObjectToJson.
                    switch (cmd.cmdKey)
                    {
                        case "GET_TELVEZO_VER":
                            //获取服务程序版本
                            entity.retCode = 0;
                            entity.retMsg = ProxyService.VERSION;
                            // The version text is inserted without JSON escaping, so it must
                            // contain no quotes or backslashes for the reply to stay valid JSON.
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);

                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        case "GET_TELVEZO_SN":
                            //获取服务程序SN
                            entity.retCode = 0;
                            entity.retMsg = ProxyService.DEV_SN;
                            // This reply adds a third field, version, next to the serial number in
                            // retMsg.
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\", \"version\":\"" + ProxyService.VERSION + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);

                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        case "PRINT_RECH_TICKET":
                            //打印充值小票
                            if (ProxyService.PRINT_ISAPP)
                            {
                                // cmdData holds the ticket as a nested JSON string, which is
                                // parsed into the recharge ticket type before printing.
                                RechTicketEntity ticket = JsonToObject<RechTicketEntity>(cmd.cmdData);
                                string ret = "";
                                PrintHelper helper = new PrintHelper();

                                // The printer helper reports failure through the bool result and
                                // writes the error text into ret, which becomes retMsg.
                                if (helper.PrintRechTicket(ticket, ref ret))
                                {
                                    entity.retCode = 0;
                                    entity.retMsg = "小票打印完成";
                                }
                                else
                                {   
                                    // A failed print is reported as 255 with the printer's own
                                    // error text.
                                    entity.retCode = 255;
                                    entity.retMsg = ret;
                                }
                                // retMsg goes through ObjectToJson here because the printer error
                                // text is arbitrary and may contain quotes; ObjectToJson returns
                                // it already quoted.
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + ObjectToJson(entity.retMsg) + "}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            else
                            {
                                // With printing disabled the reply still carries retCode 0, so the
                                // client can tell it apart from a real print only by the message
                                // text.
                                entity.retCode = 0;
                                entity.retMsg = "未开启小票打印";

                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            break;

                        case "PRINT_WITH_TICKET":
                            //打印提款小票
                            if (ProxyService.PRINT_ISAPP)
                            {
                                // The withdrawal ticket follows the same parse, print and reply
                                // steps as the recharge case, differing only in the ticket type
                                // and print method.
                                WithTicketEntity ticket = JsonToObject<WithTicketEntity>(cmd.cmdData);
                                string ret = "";
                                PrintHelper helper = new PrintHelper();

                                if (helper.PrintWithTicket(ticket, ref ret))
                                {
                                    entity.retCode = 0;
                                    entity.retMsg = "小票打印完成";
                                }
                                else
                                {
                                    entity.retCode = 255;
                                    entity.retMsg = ret;
                                }
                                // As with the recharge ticket, the message is escaped through
                                // ObjectToJson because it may hold printer error text.
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + ObjectToJson(entity.retMsg) + "}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            else
                            {
                                entity.retCode = 0;
                                entity.retMsg = "未开启小票打印";

                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            break;

                        case "PRINT_CONS_TICKET":
                            //打印消费小票
                            if (ProxyService.PRINT_ISAPP)
                            {
                                // The consumption ticket repeats the same pattern with its own
                                // ticket type and print method.
                                ConsTicketEntity ticket = JsonToObject<ConsTicketEntity>(cmd.cmdData);
                                string ret = "";
                                PrintHelper helper = new PrintHelper();

                                if (helper.PrintConsTicket(ticket, ref ret))
                                {
                                    entity.retCode = 0;
                                    entity.retMsg = "小票打印完成";
                                }
                                else
                                {
                                    entity.retCode = 255;
                                    entity.retMsg = ret;
                                }
                                // The printer's error text is escaped here too, so the reply stays
                                // valid JSON whatever the printer returns.
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + ObjectToJson(entity.retMsg) + "}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            else
                            {
                                entity.retCode = 0;
                                entity.retMsg = "未开启小票打印";

                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                                data = Encoding.UTF8.GetBytes(retData);
                                wsServer.SendWSMessage(connId, state, data);
                            }
                            break;

                        // Clearing the POS queue at start means later GET_POS_REAL_MSG calls
                        // return only entries added after this command.
                        case "START_POS_REAL_MSG":
                            //开启监控POS,返回开启状态
                            RealPosMsgQueue.Instance.ClearQueue();

                            entity.retCode = 0;
                            entity.retMsg = "开启POS监控成功";

                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Takes one entry from the POS queue per request, so a client polls with
                        // repeated commands to read several messages.
                        case "GET_POS_REAL_MSG":
                            //监控POS获取返回消息
                            retInfo = RealPosMsgQueue.Instance.GetQueue();

                            entity.retCode = 0;

                            // The shape of retMsg depends on the queue: a JSON object when an
                            // entry exists, an empty string otherwise, and clients have to handle
                            // both.
                            if (retInfo != null)
                            {
                                entity.retMsg = ObjectToJson(retInfo);
                                // retMsg is inserted unquoted because ObjectToJson already
                                // produced a complete JSON object.
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + entity.retMsg + "}";
                            }
                            else
                            {
                                entity.retMsg = "";
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            }

                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);

                            break;

                        // Searches for MJ network devices and returns the list found.
                        case "SERCH_MJ_DEVICE":
                            //查找门禁设备
                            List<NetDevice> reList = serchMJ.SerchNetDevice();

                            entity.retCode = 0;

                            // A non-empty list is sent as a JSON array in retMsg; an empty list
                            // gives an empty string, and a null list would throw and be caught
                            // below.
                            if (reList.Count > 0)
                            {
                                entity.retMsg = ObjectToJson(reList);
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + entity.retMsg + "}";
                            }
                            else
                            {
                                entity.retMsg = "";
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            }

                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);

                            break;

                        // Applies the settings in cmdData to an MJ device, using the helper's
                        // integer result as retCode.
                        case "SETTING_MJ_DEVICE":
                            //配置门禁设备
                            NetDevice inputInfo = JsonToObject<NetDevice>(cmd.cmdData);
                            entity.retCode = serchMJ.SetNetDevice(inputInfo);

                            // Only 0 counts as success; any other value from the helper is passed
                            // through unchanged as retCode with a generic failure message.
                            if (entity.retCode == 0)
                            {
                                entity.retMsg = "配置设备成功";
                            }
                            else
                            {
                                entity.retMsg = "配置设备失败";
                            }
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Initializes an MJ device described by cmdData, in the same way as
                        // SETTING_MJ_DEVICE.
                        case "INIT_MJ_DEVICE":
                            //初始化门禁设备
                            NetDevice iniInfo = JsonToObject<NetDevice>(cmd.cmdData);
                            entity.retCode = serchMJ.InitNetDevice(iniInfo);

                            if (entity.retCode == 0)
                            {
                                // Initialization reuses the same success and failure texts as
                                // device setup, so the message alone does not show which command
                                // produced it.
                                entity.retMsg = "配置设备成功";
                            }
                            else
                            {
                                entity.retMsg = "配置设备失败";
                            }
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Reads the card's physical id through the reader; the id comes back
                        // through the ref argument and the status through the return value.
                        case "CARD_GET_SN":
                            //读卡器,读取卡物理id
                            long physicalId = 0;

                            // physicalId starts at 0 and is only used when the call returns 0, so
                            // a failed read never sends the 0 back as an id.
                            entity.retCode = CardOpterHelp.CardReadPhy(ref physicalId);
                            if (entity.retCode == 0)
                            {
                                entity.retMsg = physicalId.ToString();
                            }
                            else
                            {
                                // Nonzero reader codes are translated to text by the card error
                                // lookup, while retCode keeps the raw number.
                                entity.retMsg = ICCardMage.GetErrCodeMsg(entity.retCode);
                            }
                            // Both the id and the error text go in without escaping, so this reply
                            // depends on them holding no quotes.
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Reads the card's bank number into bankNo through the ref argument; only
                        // a 0 result sends the number back.
                        case "CARD_BANK_NO":
                            //读卡器,读取卡索引
                            string bankNo = "";

                            // On a nonzero code bankNo is left unused and retMsg gets the mapped
                            // error text instead.
                            entity.retCode = CardOpterHelp.CardBankNo(ref bankNo);
                            if (entity.retCode == 0)
                            {
                                entity.retMsg = bankNo;
                            }
                            else
                            {
                                entity.retMsg = ICCardMage.GetErrCodeMsg(entity.retCode);
                            }
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Sounds the reader's buzzer; the reply carries only the status code and
                        // either a success word or the mapped error text.
                        case "CARD_RING":
                            //读卡器,让读卡器发出铃声提示
                            entity.retCode = CardOpterHelp.CardRing();
                            if (entity.retCode == 0)
                            {
                                entity.retMsg = "成功";
                            }
                            else
                            {
                                entity.retMsg = ICCardMage.GetErrCodeMsg(entity.retCode);
                            }
                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Clearing the MJ queue mirrors the POS start: later GET_MJ_REAL_MSG calls
                        // see only entries added after this command.
                        case "START_MJ_REAL_MSG":
                            //开启监控MJ,返回开启状态
                            RealMJMsgQueue.Instance.ClearQueue();

                            entity.retCode = 0;
                            entity.retMsg = "开启MJ监控成功";

                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);
                            break;

                        // Takes one entry from the MJ queue per request, and the reply follows the
                        // same rules as GET_POS_REAL_MSG.
                        case "GET_MJ_REAL_MSG":
                            //监控MJ获取返回消息
                            retMJInfo = RealMJMsgQueue.Instance.GetQueue();

                            entity.retCode = 0;

                            // A queued entry is sent as an unquoted JSON object; no entry gives an
                            // empty string.
                            if (retMJInfo != null)
                            {
                                entity.retMsg = ObjectToJson(retMJInfo);
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":" + entity.retMsg + "}";
                            }
                            else
                            {
                                entity.retMsg = "";
                                retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            }

                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);

                            break;

                        // An unrecognized cmdKey, including a missing one that deserializes to
                        // null, is answered with 255.
                        default:
                            //错误命令

                            entity.retCode = 255;
                            entity.retMsg = "错误的命令号";

                            retData = "{\"retCode\":\"" + entity.retCode + "\", \"retMsg\":\"" + entity.retMsg + "\"}";
                            // This is the only reply that is written to the log.
                            LogHelper.WriteLogInfo(string.Format("回复结果: {0}", retData));
                            data = Encoding.UTF8.GetBytes(retData);
                            wsServer.SendWSMessage(connId, state, data);

                            break;
                    }
                    #endregion
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from parsing, printing, devices or the card reader is logged and
                // answered with 255, so the client still receives a reply.
                LogHelper.WriteLogError(ex);
                // The state is looked up again because the local from the try block is out of
                // scope here; the exception message is escaped with ObjectToJson since it is
                // arbitrary text.
                wsServer.SendWSMessage(connId, wsServer.GetWSMessageState(connId), Encoding.UTF8.GetBytes("{\"retCode\":\"255\", \"retMsg\":" + ObjectToJson(ex.Message) + "}"));
            }
            // Returning Ok on both paths keeps the connection open after a failed command.
            return HandleResult.Ok;
        }

        /// <summary>
        /// Nothing needs to happen at message end because the body handler already sent the reply.
        /// </summary>
        private HandleResult OnWSMessageComplete(IntPtr connId)
        {
            return HandleResult.Ok;
        }

        /// <summary>
        /// Watches incoming frame headers so that a Close frame ends the connection.
        /// </summary>
        private HandleResult OnWSMessageHeader(IntPtr connId, bool final, byte reserved, byte operationCode, byte[] mask, ulong bodyLength)
        {
            WSMessageState state = wsServer.GetWSMessageState(connId);

            if (state != null)
            {
                // The check uses the operation code stored in the connection's message state, not
                // the operationCode argument.
                if (state.OperationCode == WSOpcode.Close)
                {
                    // Passing true to Disconnect closes the connection as soon as the Close frame
                    // is seen.
                    wsServer.Disconnect(connId, true);
                }
            }

            return HandleResult.Ok;
        }
    }
}
