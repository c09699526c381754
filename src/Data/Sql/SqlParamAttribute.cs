using System;

namespace Common.Data.Sql
{
    /// <summary>
    /// Names the SQL parameter a method parameter is sent as, and the IParamFactory type that
    /// makes it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class SqlParamAttribute : Attribute
    {
        public SqlParamAttribute(String pParameterName)
        {
            mParameterName = pParameterName;
            mParamFactory = typeof(DefaultParamFactory);
        }

        public String ParameterName
        {
            get
            {
                return mParameterName;
            }
        }

        /// <summary>
        /// Defaults to DefaultParamFactory.
        /// </summary>
        public Type ParamFactory
        {
            get
            {
                return mParamFactory;
            }
            set
            {
                mParamFactory = value;
            }
        }

        #region Data Members
        private String mParameterName;
        private Type mParamFactory;
        #endregion
    }
}
