using System.Collections.Generic;

namespace BelreTra.Util
{
    //拼接SQL查询条件常使用的助手方法，需配合SqlParameter或OracleParameter使用
    public class DbWhere
    {
        public string sql { get; set; }//where里的部分 比如：and a=:a 这里的a是唯一的 不能和insert字段重复
        public List<FieldValueParam> dbParameters { get; set; }//与where里a值对应的参数,如果传空的话 就防止用固定默认值
    }

    /// <summary>
    /// One bound value for DbWhere.sql. name must match the placeholder used there.
    /// </summary>
    public class FieldValueParam
    {
        public string name { get; set; }//a
        public object value { get; set; }//a传递的参数值
        public int type { get; set; }//a的数据类型 对应SqlDbType
    }
}
