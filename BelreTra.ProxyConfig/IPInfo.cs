/*
 * A dialog that shows one searched-for network device in editable fields, checks the user's edits
 * and sends them back to the device. The caller must assign `device` before the form loads,
 * because IPInfo_Load reads its fields straight into the text boxes. On save, the fields are
 * checked in order and the first bad one stops the save with a message. The signing key is then
 * read from the config file, the edited values are copied into `device`, and the object is passed
 * to SerchDeviceHelp.SetNetDevice, where 0 means success and closes the form.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using BelreTra.ProxyService;

namespace BelreTra.ProxyConfig
{
    public partial class IPInfo : Form
    {
        /// <summary>
        /// Built from the application base directory, so the config file must sit next to the
        /// executable; it is read again on every save.
        /// </summary>
        String CONFIG_PATH = AppDomain.CurrentDomain.BaseDirectory + "Proxy.config";

        /// <summary>
        /// 要配置的设备(搜索结果)
        /// </summary>
        public ProxyService.NetDevice device;

        public IPInfo()
        {
            InitializeComponent();
        }

        private void IPInfo_Load(object sender, EventArgs e)
        {
            txtDevId.Text = device.F_DevId;
            txtTermId.Text = device.F_TermId.ToString();
            txtIP.Text = device.F_IP;
            txtSubnet.Text = device.F_Subnet;
            txtGateway.Text = device.F_Gateway;
            txtSerIp.Text = device.F_SerIP;
            txtSerPort.Text = device.F_SerPort.ToString();
            txtWifiName.Text = device.F_WifiName;
            txtWifiPWD.Text = device.F_WifiPWD;
            // Only the value 1 checks the box; any other stored value shows DHCP as off.
            chkDhcp.Checked = device.F_EnableDhcp == 1;
        }

        /// <summary>
        /// 点分十进制的IPv4地址
        /// </summary>
        private bool IsIP(string text)
        {
            IPAddress ip;
            return Regex.IsMatch(text, @"^\d{1,3}(\.\d{1,3}){3}$") && IPAddress.TryParse(text, out ip);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!Regex.IsMatch(txtTermId.Text.Trim(), @"^\d+$"))
            {
                MessageBox.Show("请输入正确的编号");
                return;
            }
            if (!IsIP(txtIP.Text.Trim()))
            {
                MessageBox.Show("请输入正确的IP地址");
                return;
            }
            if (!IsIP(txtSubnet.Text.Trim()))
            {
                MessageBox.Show("请输入正确的子网掩码");
                return;
            }
            if (!IsIP(txtGateway.Text.Trim()))
            {
                MessageBox.Show("请输入正确的网关");
                return;
            }
            if (!IsIP(txtSerIp.Text.Trim()))
            {
                MessageBox.Show("请输入正确的服务器IP");
                return;
            }
            // The short-circuit means int.Parse only runs once the text is known to be all digits;
            // "70000" is rejected, while "0" is accepted.
            if (!Regex.IsMatch(txtSerPort.Text.Trim(), @"^\d+$") || int.Parse(txtSerPort.Text.Trim()) > 65535)
            {
                MessageBox.Show("请输入正确的端口号");
                return;
            }

            // 通讯密钥只从配置文件读取,没有时禁止配置
            device.F_CommSignKey = Util.Config.GetConfigString(CONFIG_PATH, "SIGN_KEY");
            // The key is checked before any device field is changed, so stopping here leaves
            // `device` as it was loaded.
            if (string.IsNullOrEmpty(device.F_CommSignKey))
            {
                MessageBox.Show("通讯密钥错误,禁止配置!");
                return;
            }

            device.F_TermId = int.Parse(txtTermId.Text.Trim());
            device.F_IP = txtIP.Text.Trim();
            device.F_Subnet = txtSubnet.Text.Trim();
            device.F_Gateway = txtGateway.Text.Trim();
            device.F_SerIP = txtSerIp.Text.Trim();
            device.F_SerPort = int.Parse(txtSerPort.Text.Trim());
            // The WiFi name and password are not trimmed, unlike the other fields, so leading or
            // trailing spaces are kept.
            device.F_WifiName = txtWifiName.Text;
            device.F_WifiPWD = txtWifiPWD.Text;
            device.F_EnableDhcp = chkDhcp.Checked ? 1 : 0;

            SerchDeviceHelp help = new SerchDeviceHelp();
            int rev = help.SetNetDevice(device);
            if (rev == 0)
            {
                MessageBox.Show("配置设备成功");
                Close();
            }
            else
            {
                // On a non-zero code the form stays open, and `device` still holds the edited
                // values for another try.
                MessageBox.Show("配置设备失败,错误代码: " + rev);
            }
        }
    }
}
