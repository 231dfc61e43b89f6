namespace BelreTra.ProxyService
{
    /// <summary>
    ///  所有类型设备模型
    /// </summary>
    public class NetDevice
    {
        /// <summary>
        ///设备编号
        /// </summary>
        public string F_DevId;

        /// <summary>
        /// 终端识别类型
        /// </summary>
        public int F_TermType;
        /// <summary>
        /// 门类型0：进门，1：出门
        /// </summary>
        public int F_DoorType;

        /// <summary>
        /// 终端号
        /// </summary>
        public int F_TermId;


        /// <summary>
        /// 联机方式
        /// </summary>
        public int F_OnlineWay;


        /// <summary>
        /// 动态获取IP
        /// </summary>
        public int F_EnableDhcp;

        /// <summary>
        ///IP地址
        /// </summary>
        public string F_IP;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string F_Subnet;

        /// <summary>
        /// 网关
        /// </summary>
        public string F_Gateway;

        /// <summary>
        /// 服务器IP
        /// </summary>
        public string F_SerIP;
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int F_SerPort;

        /// <summary>
        /// Wifi名称
        /// </summary>
        public string F_WifiName;
        /// <summary>
        /// Wifi密码
        /// </summary>
        public string F_WifiPWD;

        /// <summary>
        /// GPRS联网
        /// </summary>
        public int F_EnableGprsNet;

        /// <summary>
        ///软件公司
        /// </summary>
        public int F_CompanyId;
        /// <summary>
        /// 通讯验签KEY,公司索引
        /// </summary>
        public string F_CommSignKey;

    }
}
