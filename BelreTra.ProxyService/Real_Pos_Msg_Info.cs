namespace BelreTra.ProxyService
{
    /// <summary>
    /// 实时POS流水数据
    /// </summary>
    public class Real_Pos_Msg_Info
    {
        /// <summary>
        ///  卡号
        /// </summary>
        public int F_AccNo { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string F_AccName { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public int F_Amount { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public int F_TermId { get; set; }
        /// <summary>
        /// 消费类型
        /// </summary>
        public int F_Type { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string F_DateTime { get; set; }

    }
}
