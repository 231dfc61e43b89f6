namespace BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo
{
    /// <summary>
    /// PC命令和回应结果通常由包头、包数据区（用于存储临时数据）和尾部三部分组成。
    /// </summary>
    public enum FCOMM_ERROR
    {
        /// <summary>
        /// 操作成功
        /// </summary>
        ERR_OK = 0x00,

        /// <summary>
        /// 命令执行出错
        /// </summary>
        ERR_FAIL = 0xFFFF,

        /// <summary>
        /// 打开设备错误
        /// </summary>
        ERR_OPEN = 0x20,

        /// <summary>
        /// 输入参数错误
        /// </summary>
        ERR_PARM = 0x30,

        /// <summary>
        /// 没有命令响应
        /// </summary>
        ERR_NOTRET = 0x40,

        /// <summary>
        /// 执行命令没有响应数据
        /// </summary>
        ERR_DATA = 0x41,

        /// <summary>
        /// 不能检测到卡
        /// </summary>
        ERR_NOCARD = 0x50,

        /// <summary>
        /// 卡认证操作失败
        /// </summary>
        ERR_AUTH = 0x51,

        /// <summary>
        /// 读卡操作失败
        /// </summary>
        ERR_READ = 0x52,

        /// <summary>
        /// 写卡操作失败
        /// </summary>
        ERR_WRITE = 0x53,

        /// <summary>
        /// 还原操作失败
        /// </summary>
        ERR_REST = 0x54,

        /// <summary>
        /// 文件记录操作失败
        /// </summary>
        ERR_PROCOMM = 0x55,

        /// <summary>
        /// 无效卡片（不符合规范）
        /// </summary>
        ERR_BADCARD = 0x80
    };
}
