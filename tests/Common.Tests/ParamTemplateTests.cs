/*
 * Builds ParamTemplate objects for the parameters of the empty Query method and checks what Make
 * returns. The default factory names the parameter from SqlParamAttribute or copies a supplied
 * SqlParameter, and a null value becomes DBNull.Value. NullParamFactory gives no parameter, and a
 * factory type set on the attribute is the one used.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using Common.Data.Sql;
using Xunit;

namespace Common.Tests
{
    public class ParamTemplateTests
    {
        private class ParameterNameFactory : IParamFactory
        {
            public SqlParameter Make(IParamTemplateInfo pTemplate, Object pValue)
            {
                // Names the parameter after the C# parameter, so pCustom yields @pCustom rather
                // than the attribute's @custom, which shows this factory ran.
                return new SqlParameter("@" + pTemplate.Param.Name, pValue);
            }
        }

        private static void Query(
            [SqlParam("@id")] Int64 pId,
            [SqlParam("@skipped", ParamFactory = typeof(NullParamFactory))] String pSkipped,
            [SqlParam("@custom", ParamFactory = typeof(ParameterNameFactory))] String pCustom)
        {
        }

        private static ParamTemplate Template(Int32 pPosition, SqlParameter pRealParamTemplate)
        {
            // pPosition picks a parameter of Query by position: 0 is pId, 1 is pSkipped, 2 is
            // pCustom.
            ParameterInfo param = typeof(ParamTemplateTests).GetMethod("Query", BindingFlags.NonPublic | BindingFlags.Static).GetParameters()[pPosition];
            return new ParamTemplate(pRealParamTemplate, param, param.GetCustomAttribute<SqlParamAttribute>());
        }

        [Fact]
        public void DefaultFactoryNamesParameterByAttribute()
        {
            SqlParameter made = Template(0, null).Make(5L);
            Assert.Equal("@id", made.ParameterName);
            Assert.Equal(5L, made.Value);
            Assert.Equal(DBNull.Value, Template(0, null).Make(null).Value);
        }

        [Fact]
        public void DefaultFactoryCopiesRealTemplate()
        {
            SqlParameter real = new SqlParameter("@ID", SqlDbType.BigInt);

            SqlParameter made = Template(0, real).Make(7L);

            Assert.NotSame(real, made);
            Assert.Equal(SqlDbType.BigInt, made.SqlDbType);
            Assert.Equal(7L, made.Value);
            // The real template still has no value, so Make set the value on a copy.
            Assert.Null(real.Value);
        }

        [Fact]
        public void RealTemplateOfAnotherNameIsRejected()
        {
            // A real template named other than the attribute is rejected, while "@ID" above is
            // accepted for "@id".
            Assert.Throws<ArgumentException>(() => Template(0, new SqlParameter("@other", SqlDbType.BigInt)));
        }

        [Fact]
        public void NullFactoryMakesNoParameter()
        {
            Assert.Null(Template(1, null).Make("x"));
        }

        [Fact]
        public void FactoryTypeNamedOnAttributeIsUsed()
        {
            Assert.Equal("@pCustom", Template(2, null).Make("x").ParameterName);
        }
    }
}
