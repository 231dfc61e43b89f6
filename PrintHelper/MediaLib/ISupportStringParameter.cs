/*
 * Contract for settings that can be written to, and restored from, one string.
 */
namespace PrintHelper.MediaLib
    {
    /// <summary>
    /// 支持字符串序列化的参数
    /// </summary>
    public interface ISupportStringParameter
        {
        string GetParameterString();
        bool SetParameter(string paramstr);
        }
    }
