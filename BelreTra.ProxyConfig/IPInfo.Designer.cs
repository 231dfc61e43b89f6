namespace BelreTra.ProxyConfig
{
    partial class IPInfo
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
            this.txtDevId = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTermId = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSubnet = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtGateway = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtSerIp = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtSerPort = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtWifiName = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtWifiPWD = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.chkDhcp = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 18);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "序列号";
            // 
            // txtDevId
            // 
            this.txtDevId.Location = new System.Drawing.Point(100, 15);
            this.txtDevId.Name = "txtDevId";
            this.txtDevId.ReadOnly = true;
            this.txtDevId.Size = new System.Drawing.Size(200, 21);
            this.txtDevId.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 45);
            this.label2.Name = "label2";
            this.label2.TabIndex = 2;
            this.label2.Text = "编号";
            // 
            // txtTermId
            // 
            this.txtTermId.Location = new System.Drawing.Point(100, 42);
            this.txtTermId.Name = "txtTermId";
            this.txtTermId.Size = new System.Drawing.Size(200, 21);
            this.txtTermId.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 72);
            this.label3.Name = "label3";
            this.label3.TabIndex = 4;
            this.label3.Text = "IP地址";
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(100, 69);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(200, 21);
            this.txtIP.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 99);
            this.label4.Name = "label4";
            this.label4.TabIndex = 6;
            this.label4.Text = "子网掩码";
            // 
            // txtSubnet
            // 
            this.txtSubnet.Location = new System.Drawing.Point(100, 96);
            this.txtSubnet.Name = "txtSubnet";
            this.txtSubnet.Size = new System.Drawing.Size(200, 21);
            this.txtSubnet.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 126);
            this.label5.Name = "label5";
            this.label5.TabIndex = 8;
            this.label5.Text = "网关";
            // 
            // txtGateway
            // 
            this.txtGateway.Location = new System.Drawing.Point(100, 123);
            this.txtGateway.Name = "txtGateway";
            this.txtGateway.Size = new System.Drawing.Size(200, 21);
            this.txtGateway.TabIndex = 9;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(20, 153);
            this.label6.Name = "label6";
            this.label6.TabIndex = 10;
            this.label6.Text = "服务器IP";
            // 
            // txtSerIp
            // 
            this.txtSerIp.Location = new System.Drawing.Point(100, 150);
            this.txtSerIp.Name = "txtSerIp";
            this.txtSerIp.Size = new System.Drawing.Size(200, 21);
            this.txtSerIp.TabIndex = 11;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(20, 180);
            this.label7.Name = "label7";
            this.label7.TabIndex = 12;
            this.label7.Text = "服务器端口";
            // 
            // txtSerPort
            // 
            this.txtSerPort.Location = new System.Drawing.Point(100, 177);
            this.txtSerPort.Name = "txtSerPort";
            this.txtSerPort.Size = new System.Drawing.Size(200, 21);
            this.txtSerPort.TabIndex = 13;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(20, 207);
            this.label8.Name = "label8";
            this.label8.TabIndex = 14;
            this.label8.Text = "WIFI名称";
            // 
            // txtWifiName
            // 
            this.txtWifiName.Location = new System.Drawing.Point(100, 204);
            this.txtWifiName.Name = "txtWifiName";
            this.txtWifiName.Size = new System.Drawing.Size(200, 21);
            this.txtWifiName.TabIndex = 15;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(20, 234);
            this.label9.Name = "label9";
            this.label9.TabIndex = 16;
            this.label9.Text = "WIFI密码";
            // 
            // txtWifiPWD
            // 
            this.txtWifiPWD.Location = new System.Drawing.Point(100, 231);
            this.txtWifiPWD.Name = "txtWifiPWD";
            this.txtWifiPWD.Size = new System.Drawing.Size(200, 21);
            this.txtWifiPWD.TabIndex = 17;
            // 
            // chkDhcp
            // 
            this.chkDhcp.AutoSize = true;
            this.chkDhcp.Location = new System.Drawing.Point(100, 258);
            this.chkDhcp.Name = "chkDhcp";
            this.chkDhcp.TabIndex = 18;
            this.chkDhcp.Text = "动态获取IP(DHCP)";
            this.chkDhcp.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(100, 285);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(116, 35);
            this.btnSave.TabIndex = 19;
            this.btnSave.Text = "保存配置";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // IPInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 333);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.chkDhcp);
            this.Controls.Add(this.txtDevId);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtTermId);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtIP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtSubnet);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtGateway);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtSerIp);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtSerPort);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtWifiName);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtWifiPWD);
            this.Controls.Add(this.label9);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IPInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "配置设备通讯";
            this.Load += new System.EventHandler(this.IPInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtDevId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtTermId;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSubnet;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtGateway;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtSerIp;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtSerPort;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtWifiName;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtWifiPWD;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox chkDhcp;
        private System.Windows.Forms.Button btnSave;
    }
}
