/*
 * Turns integer codes from transaction records into Chinese display labels for transaction type,
 * payment method and payment mode. Each method tests its argument against each known code in turn
 * and returns the first matching label. A code with no label, or a null, falls through to the
 * value's own ToString text, so callers always get a string back.
 */
namespace BelreTra.Util
{
    /// <summary>
    /// 字段值转名称类：如：F_Type 数字10 - 金额消费
    /// </summary>
    public class ColumnDataFormat
    {
        /// <summary>
        /// 交易类型:F_TYPE
        /// </summary>
        public static string FColumnDataForFType(int? F_Type)
        {
            // A null argument compares unequal to every code here, so it drops through to the
            // final ToString.
            if (F_Type == 10) { return "金额消费"; }
            if (F_Type == 11) { return "菜品消费"; }
            if (F_Type == 12) { return "餐段验餐"; }
            if (F_Type == 13) { return "菜品验餐"; }
            if (F_Type == 70) { return "账户充值"; }
            if (F_Type == 71) { return "账户取款"; }
            if (F_Type == 72) { return "退卡退款"; }
            if (F_Type == 80) { return "补助发放"; }
            if (F_Type == 81) { return "补助清零"; }
            if (F_Type == 82) { return "消费冲正"; }
            if (F_Type == 83) { return "充值冲正"; }
            if (F_Type == 84) { return "消费撤消"; }
            if (F_Type == 85) { return "平账消费"; }
            // An unlisted code such as 99 comes back as the text "99".
            return F_Type.ToString();
        }

        /// <summary>
        /// 支付方式:F_PayType
        /// </summary>
        public static string FColumnDataForFPayType(int? F_PayType)
        {
            // Codes 1 through 8 have no label and return as digits, for example 5 gives "5".
            if (F_PayType == 0) { return "一卡通账户支付"; }
            if (F_PayType == 9) { return "银联支付"; }
            if (F_PayType == 10) { return "微信支付"; }
            if (F_PayType == 11) { return "支付宝支付"; }
            if (F_PayType == 12) { return "银行卡支付"; }
            if (F_PayType == 13) { return "微信记帐支付"; }
            if (F_PayType == 14) { return "支付宝记帐支付"; }
            if (F_PayType == 15) { return "银行卡记帐支付"; }
            if (F_PayType == 20) { return "现金支付"; }
            return F_PayType.ToString();
        }

        /// <summary>
        /// 支付模式:F_PayMode
        /// </summary>
        public static string FColumnDataForFPayMode(int? F_PayMode)
        {
            // Only 0 and 1 are named; any other value, such as 2, returns "2".
            if (F_PayMode == 0) { return "扣款"; }
            if (F_PayMode == 1) { return "记账"; }
            return F_PayMode.ToString();
        }
    }
}
