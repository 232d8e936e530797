namespace Valsato.TeamSystem
{
	/// <summary>
	/// A wrapper that stands for the raw value of a work item field (the project name, a node path).
	/// </summary>
	public interface IWorkItemCoreValueTranslator
	{
		object GetWorkItemCoreValue();
	}
}
