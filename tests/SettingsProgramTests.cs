/*
 * Drives the settings program's ProxyConfig and IPInfo forms by showing them and invoking their
 * private event handlers, then checks the message boxes they raise and what reached Proxy.config.
 * The settings assembly is referenced under the extern alias settings, so its types carry the
 * settings:: prefix. Most tests seed Proxy.config through TestEnv.Config before opening a form.
 * One test starts and stops the real service through the form, cleaning up by the process id in
 * ProxyService.lock.
 */
extern alias settings;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using settings::BelreTra.ProxyConfig;
using Xunit;

namespace BelreTra.Tests
{
    /// <summary>
    /// The settings program's forms, driven through their own handlers.
    /// </summary>
    public class SettingsProgramTests
    {
        /// <summary>
        /// Keys are read back after a save; PRINT_ISAPP comes from the chkPrinter box, so Boxes has
        /// one entry fewer and lines up with the other five keys in order.
        /// </summary>
        static readonly string[] Keys = { "SER_IP", "SER_PORT", "PRINT_ISAPP", "PRINT_NAME", "PRINT_COUNT", "PRINT_NULLROW" };
        static readonly string[] Boxes = { "txtSerIp", "txtSerPort", "txtPrinterName", "txtPrintCount", "txtPrintNullRow" };

        public SettingsProgramTests()
        {
            // Proxy.config ships beside the programs.
            Assert.True(File.Exists(TestEnv.ConfigPath));
        }

        /// <summary>
        /// Showing the form runs its load step, after which its fields and title already reflect
        /// Proxy.config.
        /// </summary>
        static settings::BelreTra.ProxyConfig.ProxyConfig Open()
        {
            settings::BelreTra.ProxyConfig.ProxyConfig form = new settings::BelreTra.ProxyConfig.ProxyConfig();
            form.Show();
            return form;
        }

        /// <summary>
        /// values must have at least as many entries as boxes, or the indexer throws.
        /// </summary>
        static void Fill(Form form, string[] boxes, params string[] values)
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                TestEnv.Field<TextBox>(form, boxes[i]).Text = values[i];
            }
        }

        [Fact]
        public void OpeningLoadsTheSettingsAndGeneratesADevSn()
        {
            // A blank DEV_SN makes opening generate one, which is written back to Proxy.config.
            TestEnv.Config("DEV_SN", "", "SER_IP", "127.0.0.1", "SER_PORT", "14444", "PRINT_ISAPP", "true", "PRINT_NAME", "POS-58", "PRINT_COUNT", "2", "PRINT_NULLROW", "3");
            using (settings::BelreTra.ProxyConfig.ProxyConfig form = Open())
            {
                Assert.Equal("USB设备代理服务配置  服务状态:已停止", form.Text);
                string devSn = TestEnv.Config("DEV_SN");
                Assert.Matches("^[0-9a-f]{32}$", devSn);
                Assert.Equal(new[] { devSn, "127.0.0.1", "14444", "POS-58", "2", "3" }, new[] { "txtGUID" }.Concat(Boxes).Select(b => TestEnv.Field<TextBox>(form, b).Text));
                Assert.True(TestEnv.Field<CheckBox>(form, "chkPrinter").Checked);
            }
        }

        [Fact]
        public void SaveWritesEveryKey()
        {
            // PRINT_ISAPP starts false, so a saved true can only come from the ticked box.
            TestEnv.Config("PRINT_ISAPP", "false");
            using (settings::BelreTra.ProxyConfig.ProxyConfig form = Open())
            {
                Fill(form, Boxes, "127.0.0.1", "15000", "POS-58", "3", "4");
                TestEnv.Field<CheckBox>(form, "chkPrinter").Checked = true;
                Assert.Equal(new[] { "保存配置成功!请立即重新启动服务" }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnSaveConfig_Click")));
                // Keys.Select(TestEnv.Config) binds to the one-argument read overload.
                Assert.Equal(new[] { "127.0.0.1", "15000", "true", "POS-58", "3", "4" }, Keys.Select(TestEnv.Config));
                // DEV_SN is saved from the txtGUID field.
                Assert.Equal(TestEnv.Field<TextBox>(form, "txtGUID").Text, TestEnv.Config("DEV_SN"));
            }
        }

        /// <summary>
        /// Each row breaks one rule: a non-numeric or too large port, printing on without a
        /// printer, 0 or 11 copies, or a non-numeric feed row count.
        /// </summary>
        [Theory]
        [InlineData("abc", false, "", "1", "2", "请输入正确的端口号")]
        [InlineData("70000", false, "", "1", "2", "请输入正确的端口号")]
        [InlineData("14444", true, "", "1", "2", "请设置默认打印机")]
        [InlineData("14444", true, "POS-58", "0", "2", "请输入正确的打印联数")]
        [InlineData("14444", true, "POS-58", "11", "2", "请输入正确的打印联数")]
        [InlineData("14444", true, "POS-58", "1", "x", "请输入正确的走纸行数")]
        public void SaveRefusesBadValuesAndWritesNothing(string port, bool printing, string printer, string copies, string feedRows, string message)
        {
            // The file text is compared before and after, so a refused save must not touch it at
            // all.
            string before = File.ReadAllText(TestEnv.ConfigPath);
            using (settings::BelreTra.ProxyConfig.ProxyConfig form = Open())
            {
                Fill(form, Boxes, "127.0.0.1", port, printer, copies, feedRows);
                TestEnv.Field<CheckBox>(form, "chkPrinter").Checked = printing;
                Assert.Equal(new[] { message }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnSaveConfig_Click")));
            }
            Assert.Equal(before, File.ReadAllText(TestEnv.ConfigPath));
        }

        [Fact]
        public void DefaultPrinterFillsThePrinterField()
        {
            using (settings::BelreTra.ProxyConfig.ProxyConfig form = Open())
            {
                TextBox printer = TestEnv.Field<TextBox>(form, "txtPrinterName");
                // TestEnv.DefaultPrinter sets SPOOL_DEFAULT; passing null below removes it,
                // leaving no default printer.
                TestEnv.DefaultPrinter("POS-58");
                Assert.Empty(TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnGetDefaultPrintName_Click")));
                Assert.Equal("POS-58", printer.Text);

                TestEnv.DefaultPrinter(null);
                printer.Text = "kept";
                Assert.Equal(new[] { "未找到默认打印机,请检测打印驱动是否正常安装,并将打印机设置为默认" }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnGetDefaultPrintName_Click")));
                // With no default printer the field keeps what was typed.
                Assert.Equal("kept", printer.Text);
            }
        }

        [Fact]
        public void RestartAndStopControlTheService()
        {
            // ProxyService.lock holds the running service's process id; the finally kills that
            // process if the lock is still there.
            string lockFile = Path.Combine(TestEnv.Dir, "ProxyService.lock");
            TestEnv.Config("SER_PORT", "0");
            try
            {
                using (settings::BelreTra.ProxyConfig.ProxyConfig form = Open())
                {
                    Assert.Equal(new[] { "重新启动服务成功!!!" }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnResetService_Click")));
                    using (settings::BelreTra.ProxyConfig.ProxyConfig second = Open())
                    {
                        // A second form opened while the service runs shows the running state in
                        // its title.
                        Assert.Equal("USB设备代理服务配置  服务状态:运行中", second.Text);
                    }
                    // The service under mono-service answers the WebSocket API once it has started.
                    string version = null;
                    // Polls up to 40 × 250 ms; until the service listens, Ws throws
                    // AggregateException from the failed connect.
                    for (int i = 0; i < 40 && version == null; i++)
                    {
                        try
                        {
                            version = (string)RunningService.Ws("GET_TELVEZO_VER")["retMsg"];
                        }
                        catch (AggregateException)
                        {
                            Thread.Sleep(250);
                        }
                    }
                    Assert.Equal("3", version);

                    Assert.Equal(new[] { "停止服务成功!!!" }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnStopService_Click")));
                    // Stopping removes the lock file.
                    Assert.False(File.Exists(lockFile));

                    // Bad saved settings: the service quits during startup, and the restart is reported as failed.
                    string saved = File.ReadAllText(TestEnv.ConfigPath);
                    // Truncated XML that the service cannot start with; the finally puts the saved
                    // file back so later tests read valid settings.
                    File.WriteAllText(TestEnv.ConfigPath, "<configuration><appSettings>");
                    try
                    {
                        Assert.Equal(new[] { "重新启动服务失败!!!" }, TestEnv.MessageBoxes(() => TestEnv.Click(form, "btnResetService_Click")));
                    }
                    finally
                    {
                        File.WriteAllText(TestEnv.ConfigPath, saved);
                    }
                }
            }
            finally
            {
                if (File.Exists(lockFile))
                {
                    // TestEnv.Run passes the trimmed process id to kill.
                    TestEnv.Run("kill", File.ReadAllText(lockFile).Trim());
                }
            }
        }

        [Theory]
        [InlineData("txtIP", "", "请输入正确的IP地址")]
        [InlineData("txtGateway", "192.168.77.300", "请输入正确的网关")]
        [InlineData("txtSerPort", "70000", "请输入正确的端口号")]
        [InlineData("txtTermId", "a1", "请输入正确的编号")]
        [InlineData(null, null, "通讯密钥错误,禁止配置!")]
        public void IPInfoRefusesBadSettingsBeforeSending(string box, string value, string message)
        {
            TestEnv.RequireLan();
            // The last row keeps every field valid and blanks SIGN_KEY instead.
            TestEnv.Config("SIGN_KEY", box == null ? "" : TestEnv.SignKey);
            settings::BelreTra.ProxyService.NetDevice device = new settings::BelreTra.ProxyService.NetDevice
            {
                F_DevId = "2024000000000001", F_TermId = 1, F_IP = "192.168.77.2", F_Subnet = "255.255.255.0", F_Gateway = "192.168.77.1",
                F_SerIP = "192.168.77.1", F_SerPort = 14444, F_WifiName = "", F_WifiPWD = ""
            };
            // The device object is handed to the dialog through its public device field before
            // Show.
            using (IPInfo dialog = new IPInfo { device = device })
            {
                dialog.Show();
                if (box != null)
                {
                    TestEnv.Field<TextBox>(dialog, box).Text = value;
                }
                Assert.Equal(new[] { message }, TestEnv.MessageBoxes(() => TestEnv.Click(dialog, "btnSave_Click")));
            }
            // A refused save leaves the device's fields as they were.
            Assert.Equal(new object[] { 1, "192.168.77.2", "192.168.77.1", 14444 }, new object[] { device.F_TermId, device.F_IP, device.F_Gateway, device.F_SerPort });
        }
    }
}
