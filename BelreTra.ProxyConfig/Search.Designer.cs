namespace BelreTra.ProxyConfig
{
    partial class Search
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
            this.btnSearch = new System.Windows.Forms.Button();
            this.listDevice = new System.Windows.Forms.ListView();
            this.F_DevId = new System.Windows.Forms.ColumnHeader();
            this.F_TermId = new System.Windows.Forms.ColumnHeader();
            this.F_TermType = new System.Windows.Forms.ColumnHeader();
            this.F_DoorType = new System.Windows.Forms.ColumnHeader();
            this.F_IP = new System.Windows.Forms.ColumnHeader();
            this.F_Gateway = new System.Windows.Forms.ColumnHeader();
            this.F_Subnet = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSearchPassword = new System.Windows.Forms.TextBox();
            this.btnInit = new System.Windows.Forms.Button();
            this.btnSetting = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(172, 12);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(116, 35);
            this.btnSearch.TabIndex = 21;
            this.btnSearch.Text = "搜索";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // listDevice
            // 
            this.listDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.F_DevId,
            this.F_TermId,
            this.F_TermType,
            this.F_DoorType,
            this.F_IP,
            this.F_Gateway,
            this.F_Subnet});
            this.listDevice.FullRowSelect = true;
            this.listDevice.Location = new System.Drawing.Point(16, 63);
            this.listDevice.MultiSelect = false;
            this.listDevice.Name = "listDevice";
            this.listDevice.Size = new System.Drawing.Size(718, 316);
            this.listDevice.TabIndex = 22;
            this.listDevice.UseCompatibleStateImageBehavior = false;
            this.listDevice.View = System.Windows.Forms.View.Details;
            this.listDevice.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listDevice_ColumnWidthChanging);
            this.listDevice.SelectedIndexChanged += new System.EventHandler(this.listDevice_SelectedIndexChanged);
            this.listDevice.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listDevice_MouseDoubleClick);
            // 
            // F_DevId
            // 
            this.F_DevId.Text = "序列号";
            this.F_DevId.Width = 150;
            // 
            // F_TermId
            // 
            this.F_TermId.Text = "编号";
            // 
            // F_TermType
            // 
            this.F_TermType.Text = "类型";
            this.F_TermType.Width = 100;
            // 
            // F_DoorType
            // 
            this.F_DoorType.Text = "控门数";
            // 
            // F_IP
            // 
            this.F_IP.Text = "IP地址";
            this.F_IP.Width = 100;
            // 
            // F_Gateway
            // 
            this.F_Gateway.Text = "网关";
            this.F_Gateway.Width = 100;
            // 
            // F_Subnet
            // 
            this.F_Subnet.Text = "子网";
            this.F_Subnet.Width = 100;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 23;
            this.label1.Text = "搜索密码";
            // 
            // txtSearchPassword
            // 
            this.txtSearchPassword.Location = new System.Drawing.Point(73, 20);
            this.txtSearchPassword.Name = "txtSearchPassword";
            this.txtSearchPassword.Size = new System.Drawing.Size(93, 21);
            this.txtSearchPassword.TabIndex = 24;
            // 
            // btnInit
            // 
            this.btnInit.Location = new System.Drawing.Point(618, 12);
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new System.Drawing.Size(116, 35);
            this.btnInit.TabIndex = 25;
            this.btnInit.Text = "初始化";
            this.btnInit.UseVisualStyleBackColor = true;
            this.btnInit.Click += new System.EventHandler(this.btnInit_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.Location = new System.Drawing.Point(496, 12);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(116, 35);
            this.btnSetting.TabIndex = 26;
            this.btnSetting.Text = "配置通讯";
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // Search
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 395);
            this.Controls.Add(this.btnSetting);
            this.Controls.Add(this.btnInit);
            this.Controls.Add(this.txtSearchPassword);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listDevice);
            this.Controls.Add(this.btnSearch);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Search";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "内网设置IP";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.ListView listDevice;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSearchPassword;
        private System.Windows.Forms.ColumnHeader F_DevId;
        private System.Windows.Forms.ColumnHeader F_TermId;
        private System.Windows.Forms.ColumnHeader F_TermType;
        private System.Windows.Forms.ColumnHeader F_DoorType;
        private System.Windows.Forms.ColumnHeader F_IP;
        private System.Windows.Forms.ColumnHeader F_Gateway;
        private System.Windows.Forms.ColumnHeader F_Subnet;
        private System.Windows.Forms.Button btnInit;
        private System.Windows.Forms.Button btnSetting;
    }
}
