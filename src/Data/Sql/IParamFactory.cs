using System;
using System.Data.SqlClient;

namespace Common.Data.Sql
{
    /// <summary>
    /// Makes the SqlParameter for one argument value. A null result sends no parameter.
    /// </summary>
    public interface IParamFactory
    {
        SqlParameter Make(IParamTemplateInfo pTemplate, Object pValue);
    }
}
