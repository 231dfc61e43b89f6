/*
 * Shared plumbing for the tests. TestEnv points the programs at the test folder's Proxy.config and
 * at environment variables, edits settings, reads printed documents and reaches private members by
 * reflection. RunningService hosts ProxyService, with the test acting as central UDP server and
 * WebSocket client. Parallel runs are off for the assembly, as all tests share one config file,
 * fixed ports such as 14445, the COM links and process-wide environment variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BelreTra.UsbProtocol.Protocol.Proxy;
using BelreTra.Util;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelreTra.Tests
{
    /// <summary>
    /// The test folder stands for the install folder: Proxy.config, the stand-ins' state and settings.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Dir = AppBase();
        public static readonly string ConfigPath = Path.Combine(Dir, "Proxy.config");
        public static readonly string ReaderState = Path.Combine(Dir, "fc_reader.state");
        public static readonly string SpoolDir = Path.Combine(Dir, "spool");
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Dir, "../../../.."));
        public const string SignKey = "00112233445566778899AABBCCDDEEFF";

        static TestEnv()
        {
            // Read by the native stand-ins on every call (getenv), and inherited by a service that mono-service starts.
            Environment.SetEnvironmentVariable("FC_READER_STATE", ReaderState);
            Environment.SetEnvironmentVariable("SPOOL_DIR", SpoolDir);
            Environment.SetEnvironmentVariable("SPOOL_PRINTERS", "POS-58");
        }

        /// <summary>
        /// The test domain's base, with the trailing separator that the programs' own
        /// BaseDirectory + "Proxy.config" expects (xunit's domain under Mono has none).
        /// </summary>
        static string AppBase()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (!dir.EndsWith("/"))
            {
                // BaseDirectory has no setter, so the base is written into the domain's non-public
                // setup object; the value read back below is what Dir and every path built on it
                // use.
                AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
                setup.ApplicationBase = dir + "/";
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Arguments are key, value pairs written one at a time; an odd count throws on the absent
        /// last value after the earlier pairs are already saved.
        /// </summary>
        public static void Config(params string[] keyValues)
        {
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                BelreTra.Util.Config.UpdateConfig(ConfigPath, keyValues[i], keyValues[i + 1]);
            }
        }

        public static string Config(string key)
        {
            return BelreTra.Util.Config.GetConfigString(ConfigPath, key);
        }

        /// <summary>
        /// Overwrites the file named by FC_READER_STATE; card commands that follow see the new
        /// state.
        /// </summary>
        public static void Reader(string state)
        {
            File.WriteAllText(ReaderState, state);
        }

        public static void DefaultPrinter(string name)
        {
            Environment.SetEnvironmentVariable("SPOOL_DEFAULT", name);
        }

        /// <summary>
        /// The newest document the spooler stand-in saved.
        /// </summary>
        public static byte[] LastDocument()
        {
            // Newest by write time; on a tie the shorter, then alphabetically lower name counts as
            // older, so 10.prn wins over 9.prn. Throws if no .prn file exists.
            return File.ReadAllBytes(new DirectoryInfo(SpoolDir).GetFiles("*.prn").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name.Length).ThenBy(f => f.Name).Last().FullName);
        }

        public static int IndexOf(byte[] haystack, byte[] needle)
        {
            return PrintHelper.CommonBLL.CommonCompute.IndexOfBytes(haystack, haystack.Length, 0, needle);
        }

        public static string Run(string file, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// The LAN search broadcasts to 255.255.255.255: only ever inside the lanpc namespace (stubs/lan.sh).
        /// </summary>
        public static void RequireLan()
        {
            // ip netns identify prints the name of the namespace the given process id runs in.
            Assert.True(Run("ip", "netns identify " + Process.GetCurrentProcess().Id) == "lanpc", "LAN tests run only inside the lanpc namespace (bash stubs/lan.sh ...)");
        }

        public static void DoorDevice(bool running)
        {
            Run("bash", Path.Combine(Repo, "stubs/lan.sh") + (running ? " --start-device" : " --stop-device"));
        }

        public static T Field<T>(object owner, string name)
        {
            // Looks up the runtime type's instance field by name, public or not; an unknown name
            // gives null from GetField and then a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void Call(object owner, string method, params object[] args)
        {
            // Only non-public instance methods are found, such as OnStart or a form's event
            // handlers; exceptions thrown inside arrive wrapped in TargetInvocationException.
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }

        public static void Click(object form, string handler)
        {
            // Event handlers take (sender, EventArgs), so they get a null sender and
            // EventArgs.Empty.
            Call(form, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs action while a WinForms timer closes every MessageBox it opens (returning their texts)
        /// and hands any other modal dialog, once, to onDialog.
        /// </summary>
        public static List<string> MessageBoxes(Action action, Action<Form> onDialog = null)
        {
            List<string> texts = new List<string>();
            List<Form> handled = new List<Form>();
            // A WinForms timer ticks on the UI thread only while messages are pumped, which a
            // modal dialog opened inside action does; with no dialog the tick may never run.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Message boxes are recognised by their type name, and their text is read
                        // from the private field msgbox_text.
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            texts.Add(Field<string>(form, "msgbox_text"));
                            form.Close();
                        }
                        else if (form.Modal && onDialog != null && !handled.Contains(form))
                        {
                            // Recording the dialog keeps onDialog to one call per dialog, although
                            // ticks repeat every 50 ms while it stays open.
                            handled.Add(form);
                            onDialog(form);
                        }
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }

    /// <summary>
    /// The service as its host runs it (OnStart/OnStop), with the test playing the central server over UDP
    /// and a browser over ws://127.0.0.1:14445/.
    /// </summary>
    sealed class RunningService : IDisposable
    {
        public readonly ProxyService.ProxyService Service = new ProxyService.ProxyService();
        /// <summary>
        /// Tests replace Central to rebind the same Port; Dispose closes whichever socket is
        /// current.
        /// </summary>
        public UdpClient Central;
        public IPEndPoint Pc;
        public readonly int Port;

        public RunningService(params string[] config)
        {
            // Port 0 lets the system choose a free loopback port, which is then written into
            // SER_PORT.
            Central = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Port = ((IPEndPoint)Central.Client.LocalEndPoint).Port;
            // Every service starts from the same baseline with printing off; the caller's pairs
            // then override it.
            TestEnv.Config("SER_IP", "127.0.0.1", "SER_PORT", Port.ToString(), "PRINT_ISAPP", "false", "PRINT_NAME", "", "PRINT_COUNT", "1", "PRINT_NULLROW", "2");
            TestEnv.Config(config);
            // OnStart takes a string array, so it is wrapped in an object array to arrive as one
            // argument.
            TestEnv.Call(Service, "OnStart", new object[] { new string[0] });
        }

        /// <summary>
        /// Next packet from the PC, which must pass CheckPack; its payload.
        /// </summary>
        public byte[] Receive(out Package_Header header, int timeoutMs = 5000)
        {
            Central.Client.ReceiveTimeout = timeoutMs;
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            byte[] bytes = Central.Receive(ref from);
            Package_End end = default(Package_End);
            header = default(Package_Header);
            Assert.True(ProxyBusiness.CheckPack(bytes, ref header, ref end));
            Pc = from;
            // The payload is the wLength bytes right before the 8-byte end: a 30-byte packet with
            // wLength 4 yields bytes 18 to 21.
            return bytes.Skip(bytes.Length - 8 - header.wLength).Take(header.wLength).ToArray();
        }

        /// <summary>
        /// Waits for the PC's heartbeat, then sends it a command as the central server does (direction 1).
        /// </summary>
        public void SendToPc(byte devType, byte[] data)
        {
            Package_Header header;
            // The PC's address is only known after its first packet, so a heartbeat is awaited if
            // none has been received yet.
            while (Pc == null)
            {
                Receive(out header);
            }
            byte[] packet = null;
            ProxyBusiness.CreateSendCmd(data, data.Length, TestEnv.Config("DEV_SN"), devType, 1, 0, ref packet);
            Central.Send(packet, packet.Length, Pc);
        }

        /// <summary>
        /// Opens a new connection for every command and parses only what the first receive returns,
        /// at most 64 KiB.
        /// </summary>
        public static JObject Ws(string cmdKey, string cmdData = null)
        {
            JObject cmd = new JObject { ["cmdKey"] = cmdKey };
            if (cmdData != null)
            {
                cmd["cmdData"] = cmdData;
            }
            using (ClientWebSocket ws = new ClientWebSocket())
            {
                ws.ConnectAsync(new Uri("ws://127.0.0.1:14445/"), CancellationToken.None).Wait();
                byte[] request = Encoding.UTF8.GetBytes(cmd.ToString());
                ws.SendAsync(new ArraySegment<byte>(request), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                byte[] buffer = new byte[65536];
                Task<WebSocketReceiveResult> receive = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                Assert.True(receive.Wait(10000), cmdKey + " got no answer");
                return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, receive.Result.Count));
            }
        }

        public void Dispose()
        {
            TestEnv.Call(Service, "OnStop");
            Central.Close();
        }
    }
}
