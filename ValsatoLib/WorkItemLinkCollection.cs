/*
 * Wraps a Team Foundation link collection, refusing null with ArgumentNullException at
 * construction.
 */
using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace ValsatoLib
{
	public class WorkItemLinkCollection
	{
		private LinkCollection _collection;

		internal WorkItemLinkCollection(LinkCollection collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			_collection = collection;
		}
	}
}
