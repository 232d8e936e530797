namespace Valsato.TrayApp.Messages {
	/// <summary>
	/// Message to indicate that a query is being executed
	/// </summary>
	internal class QueryExecutedMessage {
	}
}
