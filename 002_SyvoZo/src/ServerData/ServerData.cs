using System.Collections.Generic;

namespace ServerData
{
    //分页对象 
    public class BasePager
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; } = 0;
        /// <summary>
        /// 每页显示数据个数
        /// </summary>
        public int PageSize { get; set; } = 10;
        /// <summary>
        /// 是否分页
        /// </summary>
        public bool IsPager { get; set; } = true;
    }




    public class QueryExpression
    {
        /// <summary>
        /// 属性名
        /// </summary>
        public string PropertyName { get; set; }


        /// <summary>
        /// 表达式
        /// </summary>
        public string Rule { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public object PropertyValue { get; set; }
    }


    /// <summary>
    /// Starts with an empty, non-null condition list so callers can add to it directly.
    /// </summary>
    public class QuerySingleTable : BasePager
    {
        public QuerySingleTable()
        {
            Wheres = new List<QueryExpression>();
        }

        public List<QueryExpression> Wheres { get; set; }
    }
}
