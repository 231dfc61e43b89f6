/*
 * Runs ProxyService in process through RunningService and checks it from both sides. The test acts
 * as the central UDP server, receiving heartbeats and sending framed commands, and as a WebSocket
 * client sending JSON commands to port 14445. Each test starts and stops its own service, and the
 * card reader and printer behaviour is set through TestEnv.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelreTra.Util;
using BelreTra.UsbProtocol.Protocol.Proxy;
using BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelreTra.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Reader state text: the word card, then the serial number and bank number that
        /// CARD_GET_SN and CARD_BANK_NO report.
        /// </summary>
        const string Card = "card 3735928559 6222020200112233445";

        [Fact]
        public void StartGeneratesDevSnAndSendsAHeartbeatAtOnce()
        {
            // DEV_SN is blanked so that starting has to generate a new one.
            using (RunningService s = new RunningService("DEV_SN", ""))
            {
                Package_Header header;
                byte[] payload = s.Receive(out header);
                string devSn = TestEnv.Config("DEV_SN");
                Assert.Matches("^[0-9a-f]{32}$", devSn);
                // The 32 hex digits of DEV_SN travel as 16 bytes in rgTermSN, which hex-encode in
                // upper case.
                Assert.Equal(devSn.ToUpper(), ConvertHelper.BytesToHexString(header.rgTermSN));
                // A heartbeat is device type 1, direction 0, no error code and an empty payload.
                Assert.Equal(new object[] { 1, 0, 0, 0 }, new object[] { (int)header.uDevType, (int)header.uDirection, (int)header.wErrCode, payload.Length });

                JObject sn = RunningService.Ws("GET_TELVEZO_SN");
                Assert.Equal(devSn, (string)sn["retMsg"]);
                Assert.Equal("3", (string)sn["version"]);
                Assert.Equal("3", (string)RunningService.Ws("GET_TELVEZO_VER")["retMsg"]);
                JObject unknown = RunningService.Ws("NO_SUCH_CMD");
                Assert.Equal("255", (string)unknown["retCode"]);
                Assert.Equal("错误的命令号", (string)unknown["retMsg"]);

                // The API answers on this machine's loopback only, not on its LAN address.
                IPAddress lan = Dns.GetHostAddresses(Dns.GetHostName()).First(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                // Connecting to port 14445 on the first non-loopback IPv4 address must be refused;
                // First throws if the machine has no such address.
                using (TcpClient other = new TcpClient())
                {
                    Assert.Throws<SocketException>(() => other.Connect(lan, 14445));
                }
            }
        }

        [Fact]
        public void ConnectsAgainAfterTheServerComesBack()
        {
            using (RunningService s = new RunningService())
            {
                Package_Header header;
                s.Receive(out header);
                int firstPort = s.Pc.Port;

                // The server goes away; the next heartbeat is refused, which closes the link.
                s.Central.Close();
                // HeartBeat is invoked directly instead of waiting for its timer; with nothing
                // listening, the send to the closed port is what gets refused.
                TestEnv.Call(s.Service, "HeartBeat", null, null);
                Thread.Sleep(500);
                s.Central = new UdpClient(new IPEndPoint(IPAddress.Loopback, s.Port));

                // Waits up to 10 s for the next heartbeat (direction 0), which must come from a
                // different local port than before.
                s.Receive(out header, 10000);
                Assert.Equal(0, header.uDirection);
                Assert.NotEqual(firstPort, s.Pc.Port);
            }
        }

        [Fact]
        public void RelaysCardIssuerCommandsAndReportsAMissingIssuer()
        {
            using (RunningService s = new RunningService())
            {
                byte[] ring = null;
                // Packs a card issuer ring command with a two-byte argument; the result is sent as
                // the payload of a device type 1 packet.
                FCProtocol.SetPackedData(FCBusiness.FC_CMD_RING, 2, new byte[] { 50, 0 }, ref ring);
                Package_Header header;

                TestEnv.Reader(Card);
                s.SendToPc(1, ring);
                byte[] reply = s.Receive(out header);
                Assert.Equal(new object[] { 1, 2, 0 }, new object[] { (int)header.uDevType, (int)header.uDirection, (int)header.wErrCode });
                Assert.Equal("AA55000000000155AA", ConvertHelper.BytesToHexString(reply));

                TestEnv.Reader("unplugged");
                s.SendToPc(1, ring);
                reply = s.Receive(out header);
                // With the reader unplugged the reply still has direction 2, but error code 2 and
                // no payload.
                Assert.Equal(new object[] { 2, 2, 0 }, new object[] { (int)header.uDirection, (int)header.wErrCode, reply.Length });
            }
        }

        [Theory]
        [InlineData("POS", 200, "{\"F_AccNo\":42,\"F_AccName\":\"张三\",\"F_Amount\":150,\"F_TermId\":3,\"F_Type\":10,\"F_DateTime\":\"2026-12-14 10:00:00\"}")]
        [InlineData("MJ", 210, "{\"F_AccNo\":42,\"F_AccName\":\"张三\",\"F_TermId\":5,\"F_DoorId\":1,\"F_InOutFlag\":0,\"F_Operation\":1,\"F_PassStatus\":0,\"F_Confidence\":90,\"F_Temperature\":365,\"F_DateTime\":\"2026-12-14 10:00:00\"}")]
        public void QueuesLiveRecordsFromTheServer(string kind, byte devType, string record)
        {
            using (RunningService s = new RunningService())
            {
                // Monitoring must be switched on first; the record is then sent from the server
                // with device type 200 (POS) or 210 (MJ) and its JSON as payload.
                Assert.Equal("开启" + kind + "监控成功", (string)RunningService.Ws("START_" + kind + "_REAL_MSG")["retMsg"]);
                s.SendToPc(devType, Encoding.UTF8.GetBytes(record));

                JToken msg = null;
                // Polls up to 50 × 100 ms while retMsg is still a string, since a string means
                // nothing is queued yet and a queued record comes back as an object.
                for (int i = 0; i < 50 && (msg == null || msg.Type == JTokenType.String); i++)
                {
                    Thread.Sleep(100);
                    msg = RunningService.Ws("GET_" + kind + "_REAL_MSG")["retMsg"];
                }
                Assert.True(JToken.DeepEquals(JObject.Parse(record), msg), msg.ToString());
                Assert.Equal("", (string)RunningService.Ws("GET_" + kind + "_REAL_MSG")["retMsg"]);
            }
        }

        [Theory]
        [InlineData("PRINT_RECH_TICKET", "\"payType\":\"现金\",\"rechAmt\":12345,\"giveAmt\":500,\"operatorId\":7,\"operatorTime\":\"2026-12-14 10:00:00\",\"balanceP\":100,\"balanceB\":250,\"balanceG\":0", "充值金额: RMB 123.45 元")]
        [InlineData("PRINT_WITH_TICKET", "\"withAmt\":5000,\"giveClearAmt\":0,\"operatorId\":7,\"operatorTime\":\"2026-12-14 10:00:00\",\"balanceP\":100,\"balanceB\":250,\"balanceG\":0", "取款金额: RMB 50.00 元")]
        [InlineData("PRINT_CONS_TICKET", "\"devNo\":12,\"type\":\"金额消费\",\"dateTime\":\"2026-12-14 10:00:00\",\"payType\":\"一卡通\",\"payAmt\":1500,\"balance\":8800", "支付金额: RMB 15.00 元")]
        public void PrintsTicketsOnTheConfiguredPrinter(string cmdKey, string fields, string amountLine)
        {
            // A footer wider than the 32-byte line is printed as it is.
            const string endRow = "谢谢惠顾，欢迎再次光临本校一卡通服务中心";
            string ticket = "{\"headRow\":\"一卡通\",\"endRow\":\"" + endRow + "\",\"accNo\":42,\"name\":\"张三\"," + fields + "}";
            using (new RunningService("PRINT_ISAPP", "true", "PRINT_NAME", "POS-58"))
            {
                JObject answer = RunningService.Ws(cmdKey, ticket);
                Assert.Equal("小票打印完成", (string)answer["retMsg"]);
                byte[] doc = TestEnv.LastDocument();
                // The document is searched as Encoding.Default bytes; account number 42 is padded
                // to ten digits.
                Assert.True(TestEnv.IndexOf(doc, Encoding.Default.GetBytes("账户编号: 0000000042")) > 0);
                // Amounts are in hundredths: 12345 prints as 123.45, 5000 as 50.00 and 1500 as
                // 15.00.
                Assert.True(TestEnv.IndexOf(doc, Encoding.Default.GetBytes(amountLine)) > 0);
                // Matching the footer with the newline directly after it shows it was not broken
                // across lines.
                Assert.True(TestEnv.IndexOf(doc, Encoding.Default.GetBytes(endRow + "\n")) > 0);
            }
        }

        [Fact]
        public void PrintingOffOrAnUnknownPrinterIsAnswered()
        {
            string ticket = "{\"headRow\":\"一卡通\",\"endRow\":\"\",\"accNo\":1,\"name\":\"\",\"devNo\":1,\"type\":\"\",\"dateTime\":\"\",\"payType\":\"\"}";
            using (new RunningService("PRINT_ISAPP", "false", "PRINT_NAME", "POS-58"))
            {
                JObject off = RunningService.Ws("PRINT_CONS_TICKET", ticket);
                Assert.Equal(new[] { "0", "未开启小票打印" }, new[] { (string)off["retCode"], (string)off["retMsg"] });
            }
            using (new RunningService("PRINT_ISAPP", "true", "PRINT_NAME", "NoSuchPrinter"))
            {
                JObject failed = RunningService.Ws("PRINT_CONS_TICKET", ticket);
                Assert.Equal(new[] { "255", "连接打印机(NoSuchPrinter)失败" }, new[] { (string)failed["retCode"], (string)failed["retMsg"] });
            }
        }

        [Theory]
        [InlineData(Card, "0:3735928559", "0:6222020200112233445", "0:成功")]
        [InlineData("nocard", "80:不能检测到卡", "80:不能检测到卡", "0:成功")]
        [InlineData("unplugged", "65535:命令执行出错", "65535:命令执行出错", "65535:命令执行出错")]
        public void CardCommandsAnswerFromTheReader(string state, string sn, string bankNo, string ring)
        {
            TestEnv.Reader(state);
            using (new RunningService())
            {
                // Each command opens its own WebSocket and is reduced to retCode:retMsg; without a
                // card only the ring still succeeds, and unplugged fails all three with 65535.
                Assert.Equal(new[] { sn, bankNo, ring }, new[] { "CARD_GET_SN", "CARD_BANK_NO", "CARD_RING" }.Select(cmd =>
                {
                    JObject answer = RunningService.Ws(cmd);
                    return answer["retCode"] + ":" + answer["retMsg"];
                }));
            }
        }
    }
}
