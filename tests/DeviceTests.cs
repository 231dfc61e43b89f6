/*
 * Each test puts the simulated reader or printer into a known state through TestEnv, runs the code
 * under test, and compares what came back with exact codes or bytes: a status code, a packed
 * buffer, or the last document sent to the printer. WithReader pairs every FC_UsbInit with
 * FC_UsbExit, so the reader handle is freed even when an assertion inside the action fails. The
 * reader tests set the reader state themselves before each use instead of relying on an earlier
 * test. The proxy packet test runs entirely in memory, and one test reaches the non-public
 * USBConnect through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using BelreTra.ProxyService;
using BelreTra.UsbProtocol.Protocol;
using BelreTra.UsbProtocol.Protocol.Proxy;
using BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo;
using BelreTra.Util;
using Xunit;

namespace BelreTra.Tests
{
    /// <summary>
    /// The USB card reader (FCBusiness/FCProtocol as CardOpterHelp calls them) and the receipt printer
    /// (ReceiptPrinter_USB as the service's PrintHelper.Print drives it), through their stand-ins.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Init must give a positive handle; the unplugged case below shows that values at or below
        /// zero mean failure. The helper passes the handle to action and returns its result, and
        /// the finally block closes the handle even if action throws.
        /// </summary>
        static int WithReader(string state, Func<int, int> action)
        {
            TestEnv.Reader(state);
            int handle = FCBusiness.FC_UsbInit();
            Assert.True(handle > 0);
            try
            {
                return action(handle);
            }
            finally
            {
                FCBusiness.FC_UsbExit(handle);
            }
        }

        [Fact]
        public void NoCardUnpluggedAndBadRepliesAreReported()
        {
            // serial starts at 7 so the test can see that a failed FC_Card, with no card present,
            // leaves it unchanged.
            uint serial = 7;
            int noCard = WithReader("nocard", handle => FCBusiness.FC_Card(handle, 0x52, ref serial));
            Assert.Equal(0x50, noCard);
            Assert.Equal(7u, serial);
            Assert.Equal("不能检测到卡", ICCardMage.GetErrCodeMsg(noCard));

            // With the reader unplugged, init gives no handle, and the code CardOpterHelp.CardRing
            // returns maps to the general command-error message.
            TestEnv.Reader("unplugged");
            Assert.True(FCBusiness.FC_UsbInit() <= 0);
            Assert.Equal("命令执行出错", ICCardMage.GetErrCodeMsg(CardOpterHelp.CardRing()));

            // In the "badreply" state the reader answers with data that FC_Ring rejects with
            // ERR_DATA.
            Assert.Equal((int)FCOMM_ERROR.ERR_DATA, WithReader("card 1 2 badreply", handle => FCBusiness.FC_Ring(handle, 50)));
        }

        [Fact]
        public void ConnectHandsBackTheHandleItOpens()
        {
            TestEnv.Reader("nocard");
            // args[1] is the out-parameter slot. Invoke writes the opened handle back into it, and
            // the test then rings with that handle and closes it.
            object[] args = { DefineTermType.CREAD_DEV_TYPE, 0 };
            Assert.True((bool)typeof(FCBusiness).Assembly.GetType("BelreTra.UsbProtocol.Protocol.UsbDev.UsbProtocol")
                .GetMethod("USBConnect", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args));
            Assert.Equal(0, FCBusiness.FC_Ring((int)args[1], 50));
            FCBusiness.FC_UsbExit((int)args[1]);
        }

        [Fact]
        public void RequestsArePackedWithHeadChecksumAndEnd()
        {
            byte[] packet = null;
            FCProtocol.SetPackedData(0x2222, 3, new byte[] { 1, 2, 3 }, ref packet);
            // The expected packet is head AA55, then length 3 little-endian (0300), command 2222,
            // the three data bytes, checksum B4 and end 55AA. The checksum makes the byte sum from
            // the head through the checksum zero mod 256: AA+55+03+00+22+22+01+02+03 is 0x14C, and
            // 0x100 minus 0x4C is 0xB4.
            Assert.Equal("AA5503002222010203B455AA", ConvertHelper.BytesToHexString(packet));

            // A command the reader doesn't know comes back 0x9000 with its data.
            byte[] reply = null;
            Assert.Equal(0x9000, WithReader("nocard", handle => FCProtocol.SendPackUsbAck(handle, packet, ref reply)));
            // The reply has the same layout, with status 0x9000 stored little-endian as 0090. Its
            // checksum follows the same rule: the bytes before it sum to 0x198, and 0x100 minus
            // 0x98 is 0x68.
            Assert.Equal("AA550300009001020368" + "55AA", ConvertHelper.BytesToHexString(reply, 0, 12));
            // This two-byte buffer is refused with ERR_PARM; it is shorter than the smallest
            // packet above, which is nine bytes with no data.
            Assert.Equal((int)FCOMM_ERROR.ERR_PARM, FCProtocol.SendPackUsbAck(1, new byte[2], ref reply));
        }

        [Fact]
        public void ProxyPacketsCarryTheDevSnAndACheckedMac()
        {
            byte[] first = null;
            byte[] second = null;
            // first carries two data bytes, devType 200, direction 1 and error code 5. second
            // carries no data and is used only to check that the sequence number rises by one
            // between packets.
            ProxyBusiness.CreateSendCmd(new byte[] { 9, 8 }, 2, "0123456789abcdef0123456789abcdef", 200, 1, 5, ref first);
            ProxyBusiness.CreateSendCmd(null, 0, "0123456789abcdef0123456789abcdef", 1, 0, 0, ref second);
            Package_Header header = default(Package_Header);
            Package_End end = default(Package_End);

            // The packet is 34 header bytes, then the 2 data bytes, then 8 trailing bytes that end
            // with "SPXE". wLength holds the data length, and rgTermSN reads back as the 32-digit
            // SN in upper-case hex.
            Assert.Equal(34 + 2 + 8, first.Length);
            Assert.True(ProxyBusiness.CheckPack(first, ref header, ref end));
            Assert.Equal("0123456789ABCDEF0123456789ABCDEF", ConvertHelper.BytesToHexString(header.rgTermSN));
            Assert.Equal(new object[] { 200, 1, 5, 2, "SPXE" }, new object[] { (int)header.uDevType, (int)header.uDirection, (int)header.wErrCode, (int)header.wLength, Encoding.ASCII.GetString(end.rgEnd) });
            ulong seq = header.rgReqSeqNo;
            Assert.True(ProxyBusiness.CheckPack(second, ref header, ref end));
            Assert.Equal(seq + 1, header.rgReqSeqNo);

            // Flipping offset 34, the first data byte just past the header, must fail the MAC
            // check. Changing byte 0 must fail the head mark, and 41 zero bytes must be rejected
            // as well.
            byte[] badMac = (byte[])first.Clone();
            badMac[34] ^= 1;
            byte[] badMark = (byte[])first.Clone();
            badMark[0] = (byte)'X';
            Assert.False(ProxyBusiness.CheckPack(badMac, ref header, ref end));
            Assert.False(ProxyBusiness.CheckPack(badMark, ref header, ref end));
            Assert.False(ProxyBusiness.CheckPack(new byte[41], ref header, ref end));
        }

        [Fact]
        public void ReceiptGoesToThePrinterAsEscPos()
        {
            ProxyService.ProxyService.PRINT_NAME = "POS-58";
            List<PrintFormat> lines = new List<PrintFormat>
            {
                new PrintFormat { PrintTxt = "一卡通\n", FontSize = 2, FontBold = true, AlignMode = 1 },
                new PrintFormat { PrintTxt = "账户姓名: 张三\n", FontSize = 1, FontBold = false, AlignMode = 0 }
            };
            string msg = "";
            Assert.True(new BelreTra.ProxyService.PrintHelper().Print(lines, 1, ref msg));

            byte[] doc = TestEnv.LastDocument();
            byte[] bigBoldCentred = { 0x1D, 0x21, 0x11, 0x1B, 0x45, 0x01, 0x1B, 0x61, 0x01 };
            // ESC/POS: the document opens with ESC @ (reset) and ESC p 0 100 100 (drawer pulse),
            // which take 7 bytes. The first line's settings therefore start at offset 7: GS ! 0x11
            // for double width and height from FontSize 2, ESC E 1 for bold, and ESC a 1 for
            // centring from AlignMode 1.
            Assert.Equal(0, TestEnv.IndexOf(doc, new byte[] { 0x1B, 0x40, 0x1B, 0x70, 0x00, 100, 100 }));
            Assert.Equal(7, TestEnv.IndexOf(doc, bigBoldCentred));
            // The text is written as Encoding.Default bytes after the first line's settings, and
            // the document's last four bytes are GS V 66 0, the ESC/POS feed-and-cut command.
            Assert.True(TestEnv.IndexOf(doc, Encoding.Default.GetBytes("账户姓名: 张三\n")) > 7);
            Assert.Equal(doc.Length - 4, TestEnv.IndexOf(doc, new byte[] { 0x1D, 0x56, 0x42, 0x00 }));
        }
    }
}
