/*
 * Finds devices on the local network and acts on the one the user picks. A search fills
 * list_netdevice through SerchDeviceHelp and rebuilds the list view with one row per device. Each
 * row's first column holds the device ID, which listFind uses to map a row back to its device
 * object. A double-click or the settings button opens IPInfo with that device. Initialisation
 * first copies SIGN_KEY from Proxy.config into the device, then calls InitNetDevice, where 0 means
 * success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using BelreTra.Loger;
using BelreTra.ProxyService;

namespace BelreTra.ProxyConfig
{
    public partial class Search : Form
    {
        /// <summary>
        /// Null until the first search and replaced on each search, so the rows always come from
        /// the current list.
        /// </summary>
        List<ProxyService.NetDevice> list_netdevice = null;
        String CONFIG_PATH = AppDomain.CurrentDomain.BaseDirectory + "Proxy.config";

        public Search()
        {
            InitializeComponent();
        }

        private void listDevice_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The hit test ignores double-clicks on empty space below the rows.
            ListViewHitTestInfo info = listDevice.HitTest(e.X, e.Y);
            if (info.Item == null)
            {
                return;
            }
            ListViewItem item = info.Item;
            // Takes the first device whose ID matches the row's first column, so with duplicate
            // IDs the earlier one wins.
            ProxyService.NetDevice device = listFind(item.SubItems[0].Text);
            using (IPInfo ipinfo = new IPInfo())
            {
                ipinfo.device = device;
                ipinfo.ShowDialog();
            }
        }

        private void listDevice_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Cancelling and restoring the old width keeps every column at its designer width.
            e.Cancel = true;
            e.NewWidth = listDevice.Columns[e.ColumnIndex].Width;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            SerchDeviceHelp help = new SerchDeviceHelp();
            list_netdevice = help.SerchNetDevice();
            listDevice.Items.Clear();
            // An empty result leaves the list cleared and shows the message.
            if (list_netdevice.Count > 0)
            {
                foreach (ProxyService.NetDevice dev in list_netdevice)
                {
                    ListViewItem item = listDevice.Items.Add(dev.F_DevId);
                    item.SubItems.Add(dev.F_TermId.ToString());
                    // Type codes 21, 31 and 80 are shown by name; any other code is shown as its
                    // number, so 45 appears as "45".
                    if (dev.F_TermType == 21)
                    {
                        item.SubItems.Add("门禁控制器");
                    }
                    else if (dev.F_TermType == 31)
                    {
                        item.SubItems.Add("门禁一体机");
                    }
                    else if (dev.F_TermType == 80)
                    {
                        item.SubItems.Add("消费机");
                    }
                    else
                    {
                        item.SubItems.Add(dev.F_TermType.ToString());
                    }
                    item.SubItems.Add(dev.F_DoorType.ToString());
                    item.SubItems.Add(dev.F_IP);
                    item.SubItems.Add(dev.F_Gateway);
                    item.SubItems.Add(dev.F_Subnet);
                    item.SubItems.Add(dev.F_WifiName);

                    // Scrolls on each pass, so the last device added ends up visible.
                    item.EnsureVisible();
                }
            }
            else
            {
                MessageBox.Show("未能搜索到设备,请检查本地网络配置!");
            }
        }

        private ProxyService.NetDevice listFind(String devid)
        {
            // A linear scan that returns null before any search or when no ID matches.
            if (list_netdevice != null && list_netdevice.Count > 0)
            {
                foreach(ProxyService.NetDevice dev in list_netdevice)
                {
                    if (dev.F_DevId.Equals(devid))
                    {
                        return dev;
                    }
                }
            }
            return null;
        }

        private void btnInit_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so index 0 is the only possible selection.
            if (listDevice.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选中需要初始化的设备!");
                return;
            }

            String devid = listDevice.SelectedItems[0].Text;
            ProxyService.NetDevice device = listFind(devid);
            if (device == null)
            {
                return;
            }

            SerchDeviceHelp help = new SerchDeviceHelp();

            // The key is read again on each click and stored on the shared device object, so it
            // stays in list_netdevice and a later IPInfo dialog sees it.
            device.F_CommSignKey = Util.Config.GetConfigString(CONFIG_PATH, "SIGN_KEY");

            // A missing or empty key stops here, before any call to the device.
            if(string.IsNullOrEmpty(device.F_CommSignKey))
            {
                MessageBox.Show("通讯密钥错误,禁止初始化!");
                return;
            }

            int rev = help.InitNetDevice(device);


            if (rev == 0)
            {
                MessageBox.Show("初始化设备成功");
            }
            else
            {
                // Any non-zero result is shown as its code, for example "...错误代码: 3".
                MessageBox.Show("初始化设备失败,错误代码: " + rev);
            }

        }

        private void listDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears every row and then paints only the selected ones, so the highlight follows
            // the selection even when the list loses focus.
            foreach (ListViewItem it in listDevice.Items)
            {
                it.BackColor = SystemColors.Window;
                it.ForeColor = Color.Black;
            }
            foreach (ListViewItem item in listDevice.SelectedItems)
            {
                item.BackColor = SystemColors.MenuHighlight;
                item.ForeColor = Color.White;
            }
        }

        private void btnSetting_Click(object sender, EventArgs e)
        {
            if (listDevice.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选中需要配置的设备!");
                return;
            }

            // Uses the same row-to-device lookup as the double-click handler.
            String devid = listDevice.SelectedItems[0].Text;
            ProxyService.NetDevice device = listFind(devid);
            if (device == null)
            {
                return;
            }
            
            using (IPInfo ipinfo = new IPInfo())
            {
                ipinfo.device = device;
                ipinfo.ShowDialog();
            }
        }
    }
}
