using System;
using System.Collections.Concurrent;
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
        readonly Process socat;
        static readonly string[] Links = { "COM7", "COM8" };

        public SocatPair()
        {
            foreach (var link in Links) File.Delete(Path.Combine(Environment.CurrentDirectory, link));
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=COM7 pty,raw,echo=0,link=COM8")
            {
                UseShellExecute = false,
                WorkingDirectory = Environment.CurrentDirectory,
            });
            var wait = Stopwatch.StartNew();
            while (!Links.All(l => File.Exists(Path.Combine(Environment.CurrentDirectory, l))))
            {
                if (socat.HasExited || wait.ElapsedMilliseconds > 5000)
                {
                    Dispose();
                    throw new InvalidOperationException("socat did not create COM7/COM8");
                }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!socat.HasExited)
            {
                using (var kill = Process.Start("kill", "-TERM " + socat.Id)) kill.WaitForExit();
                if (!socat.WaitForExit(3000)) socat.Kill();
                socat.WaitForExit();
            }
            socat.Dispose();
            foreach (var link in Links) File.Delete(Path.Combine(Environment.CurrentDirectory, link));
        }
    }

    public class SerialTests : IClassFixture<SocatPair>
    {
        static readonly byte[] Data = Enumerable.Range(0, 200).Select(i => (byte)(i * 7)).ToArray();

        [Fact]
        public void SendOpensThePortReportsItAndWritesTheWholeBuffer()
        {
            var tx = new SerialChannel();
            var peer = new SerialPort("COM8", 9600) { ReadTimeout = 3000 };
            try
            {
                tx.Setting.Port = 7;
                var states = new List<string>();
                tx.SerialChangedEvent += (s, e) => states.Add(e.Port + ":" + e.ChannelState);
                peer.Open();

                Assert.True(tx.Send(Data));
                Assert.False(tx.Send(new byte[0]));
                var got = new byte[Data.Length];
                for (int n = 0; n < got.Length; ) n += peer.Read(got, n, got.Length - n);
                Assert.Equal(Data, got);
                Assert.True(tx.Close());
                Assert.Equal(new[] { "7:True", "7:False" }, states);
            }
            finally
            {
                peer.Close();
                tx.Dispose();
            }
        }

        [Fact]
        public void ReceiveDataRaisesTheSentBytesAsOneBurstWithThePortNumber()
        {
            var rx = new SerialChannel();
            var tx = new SerialChannel();
            try
            {
                rx.Setting.Port = 8;
                tx.Setting.Port = 7;
                rx.Setting.BaudRate = tx.Setting.BaudRate = 9600;
                var bursts = new BlockingCollection<ReceiveDataEventArgs>();
                rx.ReceiveData += (s, e) => bursts.Add(e);

                Assert.True(rx.Open());
                Assert.True(tx.Send(Data));
                ReceiveDataEventArgs got;
                Assert.True(bursts.TryTake(out got, 5000), "ReceiveData was not raised");
                Assert.Equal(8, got.Port);
                Assert.Equal(Data, got.Data);
                Assert.False(bursts.TryTake(out got, 500));
            }
            finally
            {
                tx.Dispose();
                rx.Dispose();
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
            Assert.False(((ISupportStringParameter)new SerialParameter()).SetParameter("COM1,9600,None,8"));
        }

        [Fact]
        public void SettersClampOrIgnoreOutOfRangeValues()
        {
            var p = new SerialParameter { Port = 5 };
            p.Port = 0;
            p.BaudRate = 300;
            p.AutoCloseTime = 99;
            Assert.Equal(5, p.Port);
            Assert.Equal(1200, p.BaudRate);
            Assert.Equal(60, p.AutoCloseTime);
            p.BaudRate = 230400;
            p.AutoCloseTime = -1;
            p.DataBits = 0;
            Assert.Equal(115200, p.BaudRate);
            Assert.Equal(0, p.AutoCloseTime);
            Assert.Equal(1, p.DataBits);
        }
    }
}
