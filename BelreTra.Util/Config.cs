/*
 * Reads and writes application settings in .NET configuration files. GetValue reads the loaded
 * ConfigurationManager.AppSettings. SetValue and UpdateOrCreateConnectionString edit a config file
 * directly as XML and save it. The GetConfig and UpdateConfig methods open a fresh Configuration
 * object on each call, either for the running executable or for a named file, so a read made after
 * a save sees the new value. The typed getters go through GetConfigString and turn a missing,
 * empty or unparsable value into the type's default.
 */
using System;
using System.Xml;
namespace BelreTra.Util
{
    public class Config
    {
        /// <summary>
        /// Returns the trimmed appSettings value, or null when the key is absent. Values come from
        /// the section ConfigurationManager has already loaded, so a file edit shows up only after
        /// that section is refreshed, as UpdateConfig does.
        /// </summary>
        public static string GetValue(string key)
        {
            return System.Configuration.ConfigurationManager.AppSettings[key] != null ? System.Configuration.ConfigurationManager.AppSettings[key].ToString().Trim() : null;
        }

        /// <summary>
        /// The file must contain an appSettings element; otherwise node is null and the lookup
        /// below throws. The running application keeps its loaded values until its section is
        /// refreshed.
        /// </summary>
        public static void SetValue(string path, string key, string value)
        {
            XmlDocument doc = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(path);
            XmlNode node = doc.SelectSingleNode("//appSettings");
            // Only the appSettings children are searched for a matching add element.
            XmlElement ele = (XmlElement)node.SelectSingleNode("add[@key='" + key + "']");
            // An existing add element gets a new value. Otherwise a new add element is appended at
            // the end of appSettings, so this method never writes a key twice.
            if (ele != null)
            {
                ele.SetAttribute("value", value);
            }
            else
            {
                XmlElement element = doc.CreateElement("add");
                element.SetAttribute("key", key);
                element.SetAttribute("value", value);
                node.AppendChild(element);
            }
            doc.Save(path);
        }

        /// <summary>
        /// 添加一个新的连接字符串
        /// Config 文件，不管直接修改文件还是通过 ConfigurationManager 类来更改文件都必须重新启动应用程序（或通知它重新装入受更改影响的节），其中一个简单的方法就是调用 
        /// ConfigurationManager.RefreshSection(cnStrings)。但是这个方法并不是对所有对象都有效。 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        public static bool UpdateOrCreateConnectionString(string configurationFile, string name, string connectionString, string providerName)
        {
            bool result = false;
            string path = AppDomain.CurrentDomain.BaseDirectory + configurationFile;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Load sits outside the try, so a missing or malformed file throws straight to the
            // caller. The file must contain a connectionStrings element.
            doc.Load(path);
            XmlNode node = doc.SelectSingleNode("//connectionStrings");
            try
            {
                // Elements are matched on their name attribute. A match has both connectionString
                // and providerName overwritten; with no match, a new add element carrying all
                // three attributes is appended.
                XmlElement ele = (XmlElement)node.SelectSingleNode("add[@name='" + name + "']");
                if (ele != null)
                {
                    ele.SetAttribute("connectionString", connectionString);
                    ele.SetAttribute("providerName", providerName);
                }
                else
                {
                    XmlElement element = doc.CreateElement("add");
                    element.SetAttribute("name", name);
                    element.SetAttribute("connectionString", connectionString);
                    element.SetAttribute("providerName", providerName);
                    node.AppendChild(element);
                }
                doc.Save(path);
                result = true;
            }
            catch (Exception error)
            {
                // The exception is rethrown, so the method either returns true after saving or
                // throws.
                result = false;
                throw error;
            }
            return result;
        }


        #region 获取配置文件
        public static string GetConfigString(string strKey)
        {
           
            // OpenExeConfiguration opens the .config file that belongs to the running executable.
            // The file is read again on each call, so values saved by UpdateConfig are visible at
            // once.
            var path=System.Windows.Forms.Application.ExecutablePath;

            var oConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(path);

            // Keys are compared with ==, which is an exact, case-sensitive match. An absent key
            // gives null.
            foreach (string str in oConfig.AppSettings.Settings.AllKeys)
            {
                if (str == strKey)
                {
                    return oConfig.AppSettings.Settings[strKey].Value.ToString();
                }
            }
            return null;
        }


        /// <summary>
        /// 返回Boolean类型的配置节点值
        /// </summary>
        /// <param name="key">配置节点名</param>
        public static bool GetConfigBool(string key)
        {
            bool value = false;
            string temp = GetConfigString(key);
            // A null or empty value skips parsing and leaves false. bool.Parse accepts "true" or
            // "false" in any case. Any other text, such as "1", raises a FormatException that is
            // swallowed, so the result is false.
            if ((null != temp) && (string.Empty != temp))
            {
                try
                {
                    value = bool.Parse(temp);
                }
                catch (FormatException) { }
            }

            return value;
        }


        /// <summary>
        /// 返回Decimal类型的配置节点值
        /// </summary>
        /// <param name="key">要取得的节点名</param>
        /// <returns>节点的Decimal类型值</returns>        
        public static decimal GetConfigDecimal(string key)
        {
            decimal value = new decimal(0);
            string temp = GetConfigString(key);
            if ((null != temp) && (string.Empty != temp))
            {
                try
                {
                    // decimal.Parse follows the current culture, so the same text can parse to a
                    // different value, or fail, under another culture. Only FormatException is
                    // caught, so an out-of-range number still throws OverflowException.
                    value = decimal.Parse(temp);
                }
                catch (FormatException) { }
            }

            return value;
        }


        /// <summary>
        /// 返回Int32类型的配置节点值
        /// </summary>
        /// <param name="key">要取得的节点名</param>
        /// <returns>节点的Int32类型值</returns>        
        public static int GetConfigInt(string key)
        {
            int value = 0;
            string temp = GetConfigString(key);
            if ((null != temp) && (string.Empty != temp))
            {
                try
                {
                    // Missing, empty or non-numeric text gives 0. A value outside the Int32 range,
                    // such as "3000000000", throws OverflowException.
                    value = int.Parse(temp);
                }
                catch (FormatException) { }
            }

            return value;
        }

        /// <summary>
        /// 返回String类型的配置节点值
        /// </summary>
        /// <param name="key">要取得的节点名</param>
        /// <returns></returns>        
        public static string GetConfigString(string fileName, string strKey)
        {
            var configPath = new System.Configuration.ExeConfigurationFileMap();
            configPath.ExeConfigFilename = fileName;
            // Opens fileName as a standalone Configuration, so a config file that does not belong
            // to the running executable can be read. The lookup rules are the same as in the
            // one-argument overload.
            var oConfig = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(configPath, System.Configuration.ConfigurationUserLevel.None);
            foreach (string str in oConfig.AppSettings.Settings.AllKeys)
            {
                if (str == strKey)
                {
                    return oConfig.AppSettings.Settings[strKey].Value.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// 返回Int32类型的配置节点值
        /// </summary>
        /// <param name="key">要取得的节点名</param>
        /// <returns>节点的Int32类型值</returns>        
        public static int GetConfigInt(string fileName, string key)
        {
            int value = 0;
            string temp = GetConfigString(fileName, key);
            if ((null != temp) && (string.Empty != temp))
            {
                try
                {
                    value = int.Parse(temp);
                }
                catch (FormatException) { }
            }
            return value;
        }

        /// <summary>
        /// 返回Boolean类型的配置节点值
        /// </summary>
        /// <param name="key">配置节点名</param>
        public static bool GetConfigBool(string fileName, string key)
        {
            bool value = false;
            string temp = GetConfigString(fileName, key);
            if ((null != temp) && (string.Empty != temp))
            {
                try
                {
                    value = bool.Parse(temp);
                }
                catch (FormatException) { }
            }
            return value;
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        public static void UpdateConfig(string newKey, string newValue)
        {
            var path=System.Windows.Forms.Application.ExecutablePath;
            var oConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(path);
            bool exist = false;
            foreach (string str in oConfig.AppSettings.Settings.AllKeys)
            {
                if (str == newKey)
                {
                    exist = true; ;
                }
            }
            if (exist)
            {
                // Removing the key first means the Add below stores newValue alone for that key.
                oConfig.AppSettings.Settings.Remove(newKey);
            }
            oConfig.AppSettings.Settings.Add(newKey, newValue);
            // The Modified save mode writes back only the changed settings. RefreshSection makes
            // the next ConfigurationManager.AppSettings read, such as GetValue, load appSettings
            // from disk again.
            oConfig.Save(System.Configuration.ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }


        /// <summary>
        /// 更新配置文件
        /// </summary>
        public static void UpdateConfig(string fileName, string newKey, string newValue)
        {
            var configPath = new System.Configuration.ExeConfigurationFileMap();
            configPath.ExeConfigFilename = fileName;
            var oConfig = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(configPath, System.Configuration.ConfigurationUserLevel.None);
            bool exist = false;
            foreach (string str in oConfig.AppSettings.Settings.AllKeys)
            {
                if (str == newKey)
                {
                    exist = true; ;
                }
            }
            if (exist)
            {
                oConfig.AppSettings.Settings.Remove(newKey);
            }
            oConfig.AppSettings.Settings.Add(newKey, newValue);
            oConfig.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // This refreshes the running application's own appSettings section, not the mapped
            // file.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }



        #endregion

    }
}
