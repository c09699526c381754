using System;
using System.Data.SqlClient;

namespace Common.Data.Sql
{
    /// <summary>
    /// Makes no parameter, so the argument is not sent.
    /// </summary>
    public class NullParamFactory : IParamFactory
    {
        public static readonly NullParamFactory Instance = new NullParamFactory();

        public SqlParameter Make(IParamTemplateInfo pTemplate, Object pValue)
        {
            return null;
        }
    }
}
