/*
 * Binds a method parameter's reflection data to its SqlParamAttribute and an optional SqlParameter
 * template, and resolves the IParamFactory that Make hands off to when it turns a value into a
 * SqlParameter.
 */
using System;
using System.Reflection;
using System.Data.SqlClient;

namespace Common.Data.Sql
{
    internal class ParamTemplate : IParamTemplateInfo
    {
        public ParameterInfo Param { get; protected set; }
        public SqlParamAttribute ParamAttribute { get; protected set; }
        public IParamFactory ParamFactory { get; protected set; }
        public SqlParameter RealParamTemplate { get; protected set; }

        public ParamTemplate(SqlParameter pRealParamTemplate, ParameterInfo pParam, SqlParamAttribute pParamAttribute)
        {
            RealParamTemplate = pRealParamTemplate;
            Param = pParam;

            // The name check runs only when a template is given and ignores case, so "@Id" against
            // "@ID" passes but "@Id" against "@Key" throws.
            if ((RealParamTemplate != null) && !string.Equals(pParamAttribute.ParameterName, RealParamTemplate.ParameterName, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(string.Format("Inconsistent Parameter names, RealParamTemplate:={0}, ParamAttribute:={1}", pRealParamTemplate.ParameterName, pParamAttribute.ParameterName));
            }

            ParamAttribute = pParamAttribute;
            // The two built-in factory types reuse their shared Instance; any other type is
            // created anew for each template through its parameterless constructor, and a type
            // that is not an IParamFactory leaves ParamFactory null.
            if (ParamAttribute.ParamFactory == typeof(DefaultParamFactory))
            {
                ParamFactory = DefaultParamFactory.Instance;
            }
            else if (ParamAttribute.ParamFactory == typeof(NullParamFactory))
            {
                ParamFactory = NullParamFactory.Instance;
            }
            else
            {
                ParamFactory = Activator.CreateInstance(ParamAttribute.ParamFactory) as IParamFactory;
            }
        }


        public SqlParameter Make(Object pValue)
        {
            return ParamFactory.Make(this, pValue);
        }
    }
}
