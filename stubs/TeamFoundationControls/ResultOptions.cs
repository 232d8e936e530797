// Stand-in for the Team Foundation Server query result options (display and sort columns of a query),
// with only the members the Valsato code calls: read from the query text with the WIQL parser of the
// stand-in client, and the columns' fields looked up in the store's field definitions. Not Microsoft code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Controls
{
	public class ResultOptions
	{
		/// <summary>
		/// The SELECT list and the ORDER BY of the query text; throws FormatException when it is not
		/// WIQL and ArgumentException for a field that fieldDefinitions lacks.
		/// </summary>
		public ResultOptions(FieldDefinitionCollection fieldDefinitions, string wiql)
		{
			Wiql query = Wiql.Parse(wiql);
			DisplayFields = new DisplayFieldCollection(query.SelectFields.Select(name => new DisplayField(fieldDefinitions.Find(name))).ToList());
			SortFields = new SortFieldCollection(query.OrderBy.Select(order => new SortField(fieldDefinitions.Find(order.Key).Name, order.Value ? SortType.Ascending : SortType.Descending)).ToList());
		}

		public DisplayFieldCollection DisplayFields { get; private set; }

		public SortFieldCollection SortFields { get; private set; }
	}

	public class SortField
	{
		internal SortField(string fieldName, SortType direction)
		{
			FieldName = fieldName;
			Direction = direction;
		}

		public string FieldName { get; private set; }
		public SortType Direction { get; private set; }
	}

	public class DisplayField
	{
		internal DisplayField(FieldDefinition field)
		{
			FieldName = field.Name;
			Width = DefaultWidth(field.SystemType);
		}

		/// <summary>
		/// The field's name (as WorkItem[...] takes it).
		/// </summary>
		public string FieldName { get; private set; }

		/// <summary>
		/// The column width in pixels, by the field's type: numbers 75, dates 120, text 200.
		/// </summary>
		public int Width { get; private set; }

		static int DefaultWidth(Type type)
		{
			if (type == typeof(int) || type == typeof(double))
				return 75;
			if (type == typeof(DateTime))
				return 120;
			return 200;
		}
	}

	public class DisplayFieldCollection : ItemList<DisplayField>
	{
		internal DisplayFieldCollection(List<DisplayField> fields)
			: base(fields)
		{
		}
	}

	public class SortFieldCollection : ItemList<SortField>
	{
		internal SortFieldCollection(List<SortField> fields)
			: base(fields)
		{
		}
	}
}
