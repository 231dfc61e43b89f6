/*
 * Tests SerialChannel and SerialParameter over a pseudo-terminal pair. SocatPair starts socat so
 * that COM7 and COM8, created as links in the working directory, are wired to each other, and
 * every SerialTests test shares that one pair. The channel tests use port 8 as receiver and port 7
 * as sender, which SerialChannel opens as COM8 and COM7.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using PrintHelper.MediaLib;
using Xunit;

namespace BelreTra.Tests
{
    public sealed class SocatPair : IDisposable
    {
        static readonly string[] Links = { "COM7", "COM8" };
        readonly Process socat;

        public SocatPair()
        {
            // Removes links left by an earlier run so the wait below cannot see stale files;
            // File.Delete does nothing for a file that is not there.
            Array.ForEach(Links, File.Delete);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=COM7 pty,raw,echo=0,link=COM8") { UseShellExecute = false });
            // Polls every 50 ms until both links exist, giving up after about 100 tries (roughly
            // five seconds) or as soon as socat has exited.
            for (int i = 0; !Links.All(File.Exists); i++)
            {
                if (socat.HasExited || i > 100)
                {
                    // Kills socat and removes the links before throwing, since a constructor that
                    // throws leaves no object for anyone to dispose.
                    Dispose();
                    throw new InvalidOperationException("socat did not make COM7 and COM8");
                }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!socat.HasExited) socat.Kill();
            socat.WaitForExit();
            socat.Dispose();
            Array.ForEach(Links, File.Delete);
        }
    }

    public class SerialTests : IClassFixture<SocatPair>
    {
        /// <summary>
        /// 200 bytes of i * 7 truncated to a byte, so values wrap: i = 40 gives 280, stored as 24.
        /// </summary>
        static readonly byte[] Data = Enumerable.Range(0, 200).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void BurstSentOnOnePortIsReceivedAsOneEventOnTheOther()
        {
            var rx = new SerialChannel();
            var tx = new SerialChannel();
            try
            {
                rx.Setting.Port = 8;
                tx.Setting.Port = 7;
                var states = new List<string>();
                tx.SerialChangedEvent += (s, e) => states.Add(e.Port + ":" + e.ChannelState);
                var bursts = new List<ReceiveDataEventArgs>();
                rx.ReceiveData += (s, e) => bursts.Add(e);

                // Only rx is opened here; tx gets no Open call, and its 7:True state entry shows
                // that Send opened it.
                Assert.True(rx.Open());
                Assert.True(tx.Send(Data));
                Assert.False(tx.Send(new byte[0]));

                // Mono's SerialPort never raises DataReceived: raise the channel's own handler as the runtime would.
                SerialPort port = TestEnv.Field<SerialPort>(rx, "m_serial");
                // Waits up to 100 × 20 ms for all 200 bytes to reach the receive buffer, so one
                // handler call reads the whole burst.
                for (int i = 0; i < 100 && port.BytesToRead < Data.Length; i++)
                {
                    Thread.Sleep(20);
                }
                TestEnv.Call(rx, "m_serial_DataReceived", null, null);
                Assert.Equal(8, bursts.Single().Port);
                Assert.Equal(Data, bursts.Single().Data);

                Assert.True(tx.Close());
                // The empty Send added no state change; only the open done by Send and the Close
                // appear.
                Assert.Equal(new[] { "7:True", "7:False" }, states);
            }
            finally
            {
                tx.Dispose();
                rx.Dispose();
            }
        }

        [Fact]
        public void ReceiveTimeoutOpenAppliesSettingAndSendReopensWithTheSameInterval()
        {
            var ch = new SerialChannel();
            try
            {
                ch.Setting.Port = 8;
                ch.Setting.BaudRate = 19200;
                // OpenWithReceiveTimeout applies Setting, so the underlying port shows COM8 at
                // 19200 baud.
                Assert.True(ch.OpenWithReceiveTimeout(100));
                SerialPort port = TestEnv.Field<SerialPort>(ch, "m_serial");
                Assert.Equal(new object[] { "COM8", 19200 }, new object[] { port.PortName, port.BaudRate });

                // The port closed (as auto-close does), Send reopens it with the pause it had.
                Assert.True(ch.Close());
                Assert.True(ch.Send(Data));
                Assert.Equal(100, TestEnv.Field<int>(ch, "m_rcvinterval"));
            }
            finally
            {
                ch.Dispose();
            }
        }
    }

    public class SerialParameterTests
    {
        [Fact]
        public void ParameterTextRoundTripsAndNeedsFiveFields()
        {
            var p = new SerialParameter { Port = 12, BaudRate = 19200, Parity = Parity.Even, DataBits = 7, StopBits = StopBits.Two };
            string text = ((ISupportStringParameter)p).GetParameterString();
            Assert.Equal("COM12,19200,Even,7,2", text);

            var q = new SerialParameter();
            Assert.True(((ISupportStringParameter)q).SetParameter(text));
            Assert.Equal(new object[] { 12, 19200, Parity.Even, 7, StopBits.Two },
                new object[] { q.Port, q.BaudRate, q.Parity, q.DataBits, q.StopBits });
            // Four comma-separated fields are refused; the text needs port, baud rate, parity,
            // data bits and stop bits.
            Assert.False(((ISupportStringParameter)new SerialParameter()).SetParameter("COM1,9600,None,8"));
        }

        [Fact]
        public void SettersClampOrIgnoreOutOfRangeValues()
        {
            var p = new SerialParameter { Port = 5, BaudRate = 300, AutoCloseTime = 99, DataBits = 0 };
            // Port 0 is ignored and 5 is kept, while the other values are pulled into range: baud
            // 300 becomes 1200, auto-close 99 becomes 60 and data bits 0 becomes 1.
            p.Port = 0;
            Assert.Equal(new[] { 5, 1200, 60, 1 }, new[] { p.Port, p.BaudRate, p.AutoCloseTime, p.DataBits });
        }
    }
}
