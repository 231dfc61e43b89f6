/*
 * Runs door-device search, initialisation and network setup end to end against the device that
 * stubs/lan.sh starts and stops. One test goes through the service's WebSocket commands and the
 * other through the settings program's Search window. Each test gets a new LanTests instance, so
 * the constructor resets the device before every test; both tests change its IP address and rely
 * on that reset.
 */
extern alias settings;
using System;
using System.Linq;
using System.Windows.Forms;
using settings::BelreTra.ProxyConfig;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelreTra.Tests
{
    /// <summary>
    /// LAN door devices: the door-device stand-in answers in namespace landev; these run only inside lanpc.
    /// </summary>
    public class LanTests
    {
        public LanTests()
        {
            // Fails the test at once outside the lanpc network namespace, before any device script
            // runs.
            TestEnv.RequireLan();
            // A fresh device with its starting settings (192.168.77.2).
            TestEnv.DoorDevice(false);
            TestEnv.DoorDevice(true);
        }

        [Fact]
        public void ServiceSearchesSetsUpAndInitialisesDevices()
        {
            using (new RunningService())
            {
                // Single asserts the search found exactly one device; the returned object is then
                // reused as the request body for the next commands.
                JObject device = (JObject)((JArray)RunningService.Ws("SERCH_MJ_DEVICE")["retMsg"]).Single();
                Assert.Equal(new object[] { "2024000000000001", 21, 4, "192.168.77.2" }, new object[] { (string)device["F_DevId"], (int)device["F_TermType"], (int)device["F_DoorType"], (string)device["F_IP"] });
                device["F_CommSignKey"] = TestEnv.SignKey;

                JObject init = RunningService.Ws("INIT_MJ_DEVICE", device.ToString());
                Assert.Equal(new[] { "0", "配置设备成功" }, new[] { (string)init["retCode"], (string)init["retMsg"] });

                // Changing F_IP and searching again shows the device itself took the new address,
                // not only that the service answered.
                device["F_IP"] = "192.168.77.50";
                JObject setting = RunningService.Ws("SETTING_MJ_DEVICE", device.ToString());
                Assert.Equal(new[] { "0", "配置设备成功" }, new[] { (string)setting["retCode"], (string)setting["retMsg"] });
                Assert.Equal("192.168.77.50", (string)RunningService.Ws("SERCH_MJ_DEVICE")["retMsg"][0]["F_IP"]);

                // With the device stopped, the search answers an empty string instead of an array
                // and the setting command reports code 255; the finally restarts the device even
                // when an assertion here fails.
                TestEnv.DoorDevice(false);
                try
                {
                    Assert.Equal("", (string)RunningService.Ws("SERCH_MJ_DEVICE")["retMsg"]);
                    JObject failed = RunningService.Ws("SETTING_MJ_DEVICE", device.ToString());
                    Assert.Equal(new[] { "255", "配置设备失败" }, new[] { (string)failed["retCode"], (string)failed["retMsg"] });
                }
                finally
                {
                    TestEnv.DoorDevice(true);
                }
            }
        }

        [Fact]
        public void SearchWindowFindsInitialisesAndSetsUpTheDevice()
        {
            using (Search search = new Search())
            {
                search.Show();
                ListView list = TestEnv.Field<ListView>(search, "listDevice");
                Assert.Empty(TestEnv.MessageBoxes(() => TestEnv.Click(search, "btnSearch_Click")));
                ListViewItem row = list.Items.Cast<ListViewItem>().Single();
                Assert.Equal(new[] { "2024000000000001", "1", "门禁控制器", "4", "192.168.77.2" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(5).Select(c => c.Text));
                row.Selected = true;

                // An empty SIGN_KEY is refused before any init request; the key is then set back
                // for the successful init.
                TestEnv.Config("SIGN_KEY", "");
                Assert.Equal(new[] { "通讯密钥错误,禁止初始化!" }, TestEnv.MessageBoxes(() => TestEnv.Click(search, "btnInit_Click")));
                TestEnv.Config("SIGN_KEY", TestEnv.SignKey);
                Assert.Equal(new[] { "初始化设备成功" }, TestEnv.MessageBoxes(() => TestEnv.Click(search, "btnInit_Click")));

                // 配置通讯 opens IPInfo on the selected device; its save sends the new settings.
                Assert.Equal(new[] { "配置设备成功" }, TestEnv.MessageBoxes(() => TestEnv.Click(search, "btnSetting_Click"), dialog =>
                {
                    TestEnv.Field<TextBox>(dialog, "txtIP").Text = "192.168.77.60";
                    // BeginInvoke queues the save click so this callback returns first; the
                    // message box the save then shows is caught and closed by a later timer tick.
                    dialog.BeginInvoke((Action)(() => TestEnv.Click(dialog, "btnSave_Click")));
                }));
                TestEnv.Click(search, "btnSearch_Click");
                // Column 4 holds the IP, so this row shows the address saved through the dialog.
                Assert.Equal("192.168.77.60", list.Items[0].SubItems[4].Text);
            }
        }
    }
}
