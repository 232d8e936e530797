using System;

namespace Valsato.TeamSystem.Model
{
	/// <summary>
	/// Use to characterize a property in a class as a TFS field.
	/// Used by <see cref="WorkItemAdapter"/>
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldAttribute : Attribute
	{
		/// <summary>
		/// A field reference name, e.g. "System.Title".
		/// </summary>
		private string _referenceName;
		/// <summary>
		/// Initialize an instance of the field
		/// </summary>
		/// <param name="referenceName">reference name of the field which shoulb be bound to the property</param>
		public FieldAttribute(string referenceName)
		{
			// Both null and empty are rejected, each with ArgumentNullException.
			if (string.IsNullOrEmpty(referenceName))
				throw new ArgumentNullException("referenceName");
			_referenceName = referenceName;
		}

		/// <summary>
		/// Gets the reference name
		/// </summary>
		public string ReferenceName
		{
			get { return _referenceName; }
		}
	}
}
