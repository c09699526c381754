using System;
using System.Reflection;
using System.Data.SqlClient;

namespace Common.Data.Sql
{
    /// <summary>
    /// What an IParamFactory may read of a parameter's template.
    /// </summary>
    public interface IParamTemplateInfo
    {
        ParameterInfo Param { get; }

        SqlParamAttribute ParamAttribute { get; }

        SqlParameter RealParamTemplate { get; }
    }
}
