// Stand-in for the interop assembly of Office's "SharePoint.OpenDocuments" control (OWSSUPP.DLL),
// which this machine lacks. It opens nothing and answers false, so callers go on to the shell.
namespace Valsato.owssupp.interop
{
	public class COWSNewDocumentClass
	{
		public virtual bool EditDocument(string bstrDocumentLocation, object varProgID)
		{
			return false;
		}
	}
}
