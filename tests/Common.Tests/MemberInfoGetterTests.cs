/*
 * Checks that MemberInfoGetter returns the same PropertyInfo, FieldInfo and MethodInfo that
 * reflection finds by name, given a lambda that reads the property, reads the field or calls the
 * method.
 */
using System;

using Common.Reflection;
using Xunit;

namespace Common.Tests
{
    public class MemberInfoGetterTests
    {
        private class Sample
        {
            public String Name { get; set; }
            public Int32 mCount = 1;
            public void Run() {}
        }

        [Fact]
        public void MembersComeBackFromTheirLambdas()
        {
            Sample sample = new Sample();

            Assert.Equal(typeof(Sample).GetProperty("Name"), MemberInfoGetter.GetProperty(() => sample.Name));
            Assert.Equal(typeof(Sample).GetField("mCount"), MemberInfoGetter.GetField(() => sample.mCount));
            Assert.Equal(typeof(Sample).GetMethod("Run"), MemberInfoGetter.GetMethod(() => sample.Run()));
        }
    }
}
