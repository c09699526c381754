/*
 * Checks that AmbientTransactionQuery.Current is null outside any transaction scope, and inside a
 * TransactionScope wraps the same object as Transaction.Current.
 */
using System;
using System.Transactions;

using Common.Transactions;
using Xunit;

namespace Common.Tests
{
    public class AmbientTransactionQueryTests
    {
        [Fact]
        public void CurrentFollowsTransactionScope()
        {
            AmbientTransactionQuery query = new AmbientTransactionQuery();
            Assert.Null(query.Current);

            using (new TransactionScope())
            {
                Assert.Same(Transaction.Current, query.Current.Transaction);
            }
        }
    }
}
