/*
 * Checks that constructing a PageResult with null items throws ArgumentOutOfRangeException.
 */
using System;

using Common.Patterns.Paging;
using Xunit;

namespace Common.Tests
{
    public class PageResultTests
    {
        [Fact]
        public void NullItemsAreRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new PageResult<String, Int32>(null, false, 0));
        }
    }
}
