namespace BelreTra.Util
{
    /// <summary>
    /// 模板赋值Model 
    /// </summary>
    public class TemplateDataModel
    {
        /// <summary>
        /// 行
        /// </summary>
        public int row { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public int cell { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string value { get; set; }
    }
}
