/*
 * Turns an integer reader result code into a readable message by casting it to FCOMM_ERROR and
 * switching on the named values.
 */
using BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo;

namespace BelreTra.UsbProtocol.Protocol
{
    /// <summary>
    /// 读卡器错误代码说明
    /// </summary>
    public class ICCardMage
    {
        public static string GetErrCodeMsg(int code)
        {
            // Casting an int to an enum never throws, so codes with no named member fall through
            // to the default branch.
            switch ((FCOMM_ERROR)code)
            {
                case FCOMM_ERROR.ERR_OK: return "操作成功";
                case FCOMM_ERROR.ERR_FAIL: return "命令执行出错";
                case FCOMM_ERROR.ERR_OPEN: return "打开设备错误";
                case FCOMM_ERROR.ERR_PARM: return "输入参数错误";
                case FCOMM_ERROR.ERR_NOTRET: return "没有命令响应";
                case FCOMM_ERROR.ERR_DATA: return "执行命令没有响应数据";
                case FCOMM_ERROR.ERR_NOCARD: return "不能检测到卡";
                case FCOMM_ERROR.ERR_AUTH: return "卡认证操作失败";
                case FCOMM_ERROR.ERR_READ: return "读卡操作失败";
                case FCOMM_ERROR.ERR_WRITE: return "写卡操作失败";
                case FCOMM_ERROR.ERR_REST: return "还原操作失败";
                case FCOMM_ERROR.ERR_PROCOMM: return "文件记录操作失败";
                case FCOMM_ERROR.ERR_BADCARD: return "无效卡片（不符合规范）";
                // The raw number is appended so that unknown codes can still be traced.
                default: return "未知错误: " + code;
            }
        }
    }
}
