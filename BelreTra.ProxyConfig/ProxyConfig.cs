/*
 * Edits Proxy.config in the executable's folder and controls the Windows service named
 * "ProxyService". On load it shows the service state in the title, fills the fields from the
 * config, and creates and saves a device GUID if none exists. Saving checks the port and, when
 * receipt printing is enabled, the printer fields, then writes each key separately. The restart
 * and stop buttons act through one shared ServiceController. The network device button opens the
 * Search dialog modally.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using BelreTra.Util;
using PrintHelper.MediaLib;
using System.Text.RegularExpressions;

namespace BelreTra.ProxyConfig
{
    public partial class ProxyConfig : Form
    {
        /// <summary>
        /// Built from the base directory, so the path does not depend on the working directory;
        /// Search builds the same path.
        /// </summary>
        String CONFIG_PATH = AppDomain.CurrentDomain.BaseDirectory + "Proxy.config";
        /// <summary>
        /// Bound by service name; every status check and Stop/Start call goes through this one
        /// controller, and Status is a cached value that the buttons refresh first.
        /// </summary>
        ServiceController service = new ServiceController("ProxyService");

        public ProxyConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every check runs before any write, and the first failed check returns with a message, so
        /// rejected input leaves the file untouched.
        /// </summary>
        private void btnSaveConfig_Click(object sender, EventArgs e)
        {
            

            //端口号判断
            if (!Regex.IsMatch(txtSerPort.Text.Trim(), @"^\d{1,5}$"))
            {
                MessageBox.Show("请输入正确的端口号");
                return;
            }
            // At most five digits, so int.Parse cannot overflow; zero passes this check.
            if (int.Parse(txtSerPort.Text.Trim()) > 65535)
            {
                MessageBox.Show("请输入正确的端口号");
                return;
            }

            //小票打印配置
            if (chkPrinter.Checked)
            {
                // The printer name box is disabled, so it only gets a value from the
                // default-printer button or from the loaded config.
                if (txtPrinterName.Text.Length == 0)
                {
                    MessageBox.Show("请设置默认打印机");
                    return;
                }
                if (!BelreTra.Util.CommonHelper.IsNumeric(txtPrintCount.Text))
                {
                    MessageBox.Show("请输入正确的打印联数");
                    return;
                }
                // The copy count must be from 1 to 10, so "0" and "11" are both rejected.
                if (int.Parse(txtPrintCount.Text.Trim()) == 0 || int.Parse(txtPrintCount.Text.Trim()) > 10)
                {
                    MessageBox.Show("请输入正确的打印联数");
                    return;
                }
                // The blank-row count only has to pass IsNumeric, with no range check. All printer
                // checks are skipped when printing is off, so the fields are then saved as they
                // stand.
                if (!BelreTra.Util.CommonHelper.IsNumeric(txtPrintNullRow.Text))
                {
                    MessageBox.Show("请输入正确的走纸行数");
                    return;
                }
            }



            // The GUID is written untrimmed because the box is read-only and was filled on load.
            Config.UpdateConfig(CONFIG_PATH, "DEV_SN", txtGUID.Text);
            Config.UpdateConfig(CONFIG_PATH, "SER_IP", txtSerIp.Text.Trim());
            Config.UpdateConfig(CONFIG_PATH, "SER_PORT", txtSerPort.Text.Trim());
            // Stored as lowercase "true" or "false" to match the exact "true" comparison made on
            // load.
            Config.UpdateConfig(CONFIG_PATH, "PRINT_ISAPP", chkPrinter.Checked ? "true" : "false");
            Config.UpdateConfig(CONFIG_PATH, "PRINT_NAME", txtPrinterName.Text.Trim());
            Config.UpdateConfig(CONFIG_PATH, "PRINT_COUNT", txtPrintCount.Text.Trim());
            Config.UpdateConfig(CONFIG_PATH, "PRINT_NULLROW", txtPrintNullRow.Text.Trim());
            
            MessageBox.Show("保存配置成功!请立即重新启动服务");
        }

        /// <summary>
        /// Reading Status throws if the service is not installed; the title then shows it stopped
        /// and the settings still load.
        /// </summary>
        private void ProxyConfig_Load(object sender, EventArgs e)
        {
            try
            {
                if (service.Status == ServiceControllerStatus.Running)
                {
                    Text = "USB设备代理服务配置  服务状态:"+"运行中";
                }
                else
                {
                    Text = "USB设备代理服务配置  服务状态:" + "已停止";
                }
            }
            catch (InvalidOperationException)
            {
                Text = "USB设备代理服务配置  服务状态:" + "已停止";
            }

            //设备ID
            String devGuid = Config.GetConfigString(CONFIG_PATH, "DEV_SN");
            // A missing or empty DEV_SN gets a new 32-character hex GUID with no hyphens (format
            // "N"). It is saved at once, so the ID stays the same on later loads even if the user
            // never clicks save.
            if (devGuid == null || devGuid.Equals(""))
            {
                devGuid = Guid.NewGuid().ToString("N");
                Config.UpdateConfig(CONFIG_PATH, "DEV_SN", devGuid);
            }
            txtGUID.Text = devGuid;

            txtSerIp.Text = Config.GetConfigString(CONFIG_PATH, "SER_IP");
            // Overwrites the designer defaults, such as port 14444, with the config value.
            txtSerPort.Text = Config.GetConfigString(CONFIG_PATH, "SER_PORT");

            String printerApp = Config.GetConfigString(CONFIG_PATH, "PRINT_ISAPP");
            // Any value other than exactly "true", including null or "True", leaves printing
            // unchecked.
            if (printerApp != null && printerApp.Equals("true"))
            {
                chkPrinter.Checked = true;
                
            }
            else
            {
                chkPrinter.Checked = false;
            }

            txtPrinterName.Text = Config.GetConfigString(CONFIG_PATH, "PRINT_NAME");
            // These replace the designer defaults of one copy and two blank rows.
            txtPrintCount.Text = Config.GetConfigString(CONFIG_PATH, "PRINT_COUNT");
            txtPrintNullRow.Text = Config.GetConfigString(CONFIG_PATH, "PRINT_NULLROW");
        }

        /// <summary>
        /// Stops only when running, then starts and waits up to 30 seconds for it to run; a
        /// service that drops back to stopped during startup is reported as a failed restart.
        /// </summary>
        private void btnResetService_Click(object sender, EventArgs e)
        {
            try
            {
                // Status is cached since the last read, so it is refreshed before deciding whether
                // to stop.
                service.Refresh();
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    // Has no timeout, so the UI thread blocks until the service reports stopped.
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                service.Start();//启动服务
                // If the service is not running after 30 seconds, WaitForStatus throws a timeout
                // exception, which leads to the failure message.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                MessageBox.Show("重新启动服务成功!!!");
            }
            catch (Exception)
            {
                MessageBox.Show("重新启动服务失败!!!");
            }
        }

        //获取系统中的默认打印机
        private void btnGetDefaultPrintName_Click(object sender, EventArgs e)
        {
            String name = PrinterHelper.GetDefaultPrinter();
            // An empty name means no default printer was found, and the box keeps its current
            // text.
            if (name.Length == 0)
            {
                MessageBox.Show("未找到默认打印机,请检测打印驱动是否正常安装,并将打印机设置为默认");
                return;
            }
            txtPrinterName.Text = name;
        }

        private void btnStopService_Click(object sender, EventArgs e)
        {
            try
            {
                service.Refresh();
                // An already stopped service skips the stop call and is still reported as stopped
                // successfully.
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                MessageBox.Show("停止服务成功!!!");
            }
            catch (Exception)
            {
                MessageBox.Show("停止服务失败!!!");
            }
        }

        private void btnSetNetDev_Click(object sender, EventArgs e)
        {
            // The main form is blocked while the dialog is open, and the dialog is disposed once
            // it closes.
            using (Search search = new Search())
            {
                search.ShowDialog();
            }
        }
    }
}
