namespace BelreTra.ProxyConfig
{
    partial class ProxyConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxyConfig));
            this.btnSaveConfig = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtGUID = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSerPort = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSerIp = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnGetDefaultPrintName = new System.Windows.Forms.Button();
            this.txtPrintNullRow = new System.Windows.Forms.TextBox();
            this.txtPrintCount = new System.Windows.Forms.TextBox();
            this.txtPrinterName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkPrinter = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btnResetService = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnStopService = new System.Windows.Forms.Button();
            this.btnSetNetDev = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSaveConfig
            // 
            this.btnSaveConfig.Location = new System.Drawing.Point(12, 315);
            this.btnSaveConfig.Name = "btnSaveConfig";
            this.btnSaveConfig.Size = new System.Drawing.Size(116, 35);
            this.btnSaveConfig.TabIndex = 8;
            this.btnSaveConfig.Text = "保存配置";
            this.btnSaveConfig.UseVisualStyleBackColor = true;
            this.btnSaveConfig.Click += new System.EventHandler(this.btnSaveConfig_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtGUID);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtSerPort);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtSerIp);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(525, 139);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "配置信息(保存完配置后,请重新启动服务或重新启动电脑)";
            // 
            // txtGUID
            // 
            this.txtGUID.Location = new System.Drawing.Point(209, 42);
            this.txtGUID.Name = "txtGUID";
            this.txtGUID.ReadOnly = true;
            this.txtGUID.Size = new System.Drawing.Size(247, 21);
            this.txtGUID.TabIndex = 17;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(104, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 16;
            this.label3.Text = "代理GUID";
            // 
            // txtSerPort
            // 
            this.txtSerPort.Location = new System.Drawing.Point(209, 96);
            this.txtSerPort.Name = "txtSerPort";
            this.txtSerPort.Size = new System.Drawing.Size(247, 21);
            this.txtSerPort.TabIndex = 15;
            this.txtSerPort.Text = "14444";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(68, 99);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 12);
            this.label2.TabIndex = 14;
            this.label2.Text = "远程服务器端口";
            // 
            // txtSerIp
            // 
            this.txtSerIp.Location = new System.Drawing.Point(209, 69);
            this.txtSerIp.Name = "txtSerIp";
            this.txtSerIp.Size = new System.Drawing.Size(247, 21);
            this.txtSerIp.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(80, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 12);
            this.label1.TabIndex = 12;
            this.label1.Text = "远程服务器IP";
            // 
            // btnGetDefaultPrintName
            // 
            this.btnGetDefaultPrintName.Location = new System.Drawing.Point(352, 48);
            this.btnGetDefaultPrintName.Name = "btnGetDefaultPrintName";
            this.btnGetDefaultPrintName.Size = new System.Drawing.Size(99, 20);
            this.btnGetDefaultPrintName.TabIndex = 27;
            this.btnGetDefaultPrintName.Text = "获取默认打印机";
            this.btnGetDefaultPrintName.UseVisualStyleBackColor = true;
            this.btnGetDefaultPrintName.Click += new System.EventHandler(this.btnGetDefaultPrintName_Click);
            // 
            // txtPrintNullRow
            // 
            this.txtPrintNullRow.Location = new System.Drawing.Point(205, 97);
            this.txtPrintNullRow.Name = "txtPrintNullRow";
            this.txtPrintNullRow.Size = new System.Drawing.Size(247, 21);
            this.txtPrintNullRow.TabIndex = 26;
            this.txtPrintNullRow.Text = "2";
            // 
            // txtPrintCount
            // 
            this.txtPrintCount.Location = new System.Drawing.Point(205, 72);
            this.txtPrintCount.Name = "txtPrintCount";
            this.txtPrintCount.Size = new System.Drawing.Size(247, 21);
            this.txtPrintCount.TabIndex = 25;
            this.txtPrintCount.Text = "1";
            // 
            // txtPrinterName
            // 
            this.txtPrinterName.Enabled = false;
            this.txtPrinterName.Location = new System.Drawing.Point(205, 48);
            this.txtPrinterName.Name = "txtPrinterName";
            this.txtPrinterName.Size = new System.Drawing.Size(148, 21);
            this.txtPrinterName.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(52, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 12);
            this.label4.TabIndex = 23;
            this.label4.Text = "打印完成走纸行数";
            // 
            // chkPrinter
            // 
            this.chkPrinter.AutoSize = true;
            this.chkPrinter.Location = new System.Drawing.Point(205, 27);
            this.chkPrinter.Name = "chkPrinter";
            this.chkPrinter.Size = new System.Drawing.Size(96, 16);
            this.chkPrinter.TabIndex = 22;
            this.chkPrinter.Text = "启用小票打印";
            this.chkPrinter.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(100, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 20;
            this.label5.Text = "打印联数";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(88, 51);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 19;
            this.label6.Text = "默认打印机";
            // 
            // btnResetService
            // 
            this.btnResetService.Location = new System.Drawing.Point(134, 315);
            this.btnResetService.Name = "btnResetService";
            this.btnResetService.Size = new System.Drawing.Size(116, 35);
            this.btnResetService.TabIndex = 18;
            this.btnResetService.Text = "重启服务";
            this.btnResetService.UseVisualStyleBackColor = true;
            this.btnResetService.Click += new System.EventHandler(this.btnResetService_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnGetDefaultPrintName);
            this.groupBox2.Controls.Add(this.txtPrintNullRow);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.txtPrintCount);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtPrinterName);
            this.groupBox2.Controls.Add(this.chkPrinter);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 157);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(525, 142);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "打印设置";
            // 
            // btnStopService
            // 
            this.btnStopService.Location = new System.Drawing.Point(256, 315);
            this.btnStopService.Name = "btnStopService";
            this.btnStopService.Size = new System.Drawing.Size(116, 35);
            this.btnStopService.TabIndex = 19;
            this.btnStopService.Text = "停止服务";
            this.btnStopService.UseVisualStyleBackColor = true;
            this.btnStopService.Click += new System.EventHandler(this.btnStopService_Click);
            // 
            // btnSetNetDev
            // 
            this.btnSetNetDev.Location = new System.Drawing.Point(420, 315);
            this.btnSetNetDev.Name = "btnSetNetDev";
            this.btnSetNetDev.Size = new System.Drawing.Size(116, 35);
            this.btnSetNetDev.TabIndex = 20;
            this.btnSetNetDev.Text = "网络设备配置";
            this.btnSetNetDev.UseVisualStyleBackColor = true;
            this.btnSetNetDev.Click += new System.EventHandler(this.btnSetNetDev_Click);
            // 
            // ProxyConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 364);
            this.Controls.Add(this.btnSetNetDev);
            this.Controls.Add(this.btnStopService);
            this.Controls.Add(this.btnResetService);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSaveConfig);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxyConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "USB设备代理服务配置";
            this.Load += new System.EventHandler(this.ProxyConfig_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnSaveConfig;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnResetService;
        private System.Windows.Forms.TextBox txtGUID;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSerPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSerIp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkPrinter;
        private System.Windows.Forms.TextBox txtPrintNullRow;
        private System.Windows.Forms.TextBox txtPrintCount;
        private System.Windows.Forms.TextBox txtPrinterName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnGetDefaultPrintName;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnStopService;
        private System.Windows.Forms.Button btnSetNetDev;
    }
}
