/*
 * Wraps a query model in a message object; the constructor rejects null, so Query is always set
 * once an instance exists.
 */
using Valsato.TrayApp.Model;
using System;

namespace Valsato.TrayApp.Messages
{
    internal class ShowQueryMessage
    {
        public QueryModel Query { get; private set; }

        public ShowQueryMessage(QueryModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query is null.");
            }

            this.Query = query;
        }
    }
}
