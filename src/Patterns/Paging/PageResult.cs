using System;
using System.Collections.Generic;

namespace Common.Patterns.Paging
{
    /// <summary>
    /// Data about a result page returned by an IPageableSource
    /// </summary>
    public sealed class PageResult<TItem, TToken>
    {
        /// <summary>
        /// A null sequence is rejected, but an empty one is allowed. NextToken is stored as given
        /// even when pIsMore is false.
        /// </summary>
        public PageResult(IEnumerable<TItem> pItems, bool pIsMore, TToken pNextToken)
        {
            if (pItems == null)
            {
                throw new ArgumentOutOfRangeException("pItems");
            }

            Items = pItems;
            IsMore = pIsMore;
            NextToken = pNextToken;
        }


        /// <summary>
        /// Gets the items returned in this page of the result from a query
        /// </summary>
        public IEnumerable<TItem> Items { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether or not there are more pages to retrieve for this query
        /// </summary>
        public bool IsMore { get; protected set; }

        /// <summary>
        /// Gets the next token to continue paging through results
        /// </summary>
        public TToken NextToken { get; protected set; }
    }
}
