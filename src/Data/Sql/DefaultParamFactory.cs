using System;
using System.Data.SqlClient;

namespace Common.Data.Sql
{
    /// <summary>
    /// Copies the real template when there is one, else makes a parameter named by the attribute.
    /// A null value is sent as DBNull.Value.
    /// </summary>
    public class DefaultParamFactory : IParamFactory
    {
        public static readonly DefaultParamFactory Instance = new DefaultParamFactory();

        public SqlParameter Make(IParamTemplateInfo pTemplate, Object pValue)
        {
            SqlParameter result;
            if (pTemplate.RealParamTemplate != null)
            {
                result = (SqlParameter)((ICloneable)pTemplate.RealParamTemplate).Clone();
            }
            else
            {
                result = new SqlParameter();
                result.ParameterName = pTemplate.ParamAttribute.ParameterName;
            }
            result.Value = pValue ?? DBNull.Value;
            return result;
        }
    }
}
