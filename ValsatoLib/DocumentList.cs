/*
 * Models a document library on a project site as a tree. DocumentList holds the library title and
 * root folder name, and builds a root DocumentFolder. That folder queries the lists web service
 * for its items and recursively builds subfolders and Document entries. Each folder makes one
 * GetListItems call, limited by a Folder query option, and all of this runs inside constructors,
 * so creating a DocumentList loads the whole tree with one round trip per folder. A Document
 * composes its UNC and URL paths from the library's paths plus its folder path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ValsatoLib.WSList;
using System.Diagnostics;
using Valsato.owssupp.interop;
using System.Xml;
using System.IO;

namespace ValsatoLib
{
	public class DocumentList
	{
		// fields
		private string _title;
		private Project _project;
		private DocumentFolder _rootFolder;
		private string _rootFolderName;
		private Guid _id;

		// properties
		public string RootFolderName { get { return _rootFolderName; } }

		public string Title { get { return _title; } }

		public string UncName
		{
			get { return _project.ProjectSiteUnc + '\\' + _rootFolderName; }
		}

		public string UrlName
		{
			get { return _project.ProjectSiteUrl + '/' + _rootFolderName; }
		}

		// constructors

		internal DocumentList(Project project, ValsatoLib.WSList.Lists wsList, string title, string rootFolderName, Guid listId)
		{
			_project = project;
			_title = title;

			// Keeps only the segment after the last slash, e.g. "sites/proj/Shared Documents"
			// becomes "Shared Documents"; a name without a slash is kept whole.
			int idx = rootFolderName.LastIndexOf('/');
			if (idx != -1)
				rootFolderName = rootFolderName.Substring(idx + 1);

			_rootFolderName = rootFolderName;
			_id = listId;
			// The empty folder name marks the library root, and constructing it loads the complete
			// folder tree before this constructor returns.
			_rootFolder = new DocumentFolder(this, wsList, String.Empty);
		}

		public DocumentFolder RootFolder
		{
			get { return _rootFolder; }
		}
	}

	// collection of sub-folders and documents
	public class DocumentFolder
	{
		private DocumentList _docList;
		private string _folderName;
		private string _shortName;

		private List<DocumentFolder> _folderList;
		private List<Document> _documentList;

		public string FullName { get { return _folderName; } }

		public string Name { get { return _shortName; } }

		public List<DocumentFolder> FolderList { get { return _folderList; } }

		public List<Document> DocumentList { get { return _documentList; } }

		public bool IsEmpty { get { return ((_folderList.Count == 0) && (_documentList.Count == 0)); } }

		/// <summary>
		/// Folder names are paths relative to the library root, empty for the root itself.
		/// </summary>
		internal DocumentFolder(DocumentList docList, ValsatoLib.WSList.Lists wsList, string folderName)
		{
			if (folderName == null)
				throw new ArgumentNullException("folderName");
			if (docList == null)
				throw new ArgumentNullException("docList");
			_folderList = new List<DocumentFolder>();
			_documentList = new List<Document>();

			_folderName = folderName;

			// strip short name
			int idx = _folderName.LastIndexOf('/');
			if (idx == -1)
				_shortName = _folderName;
			else
				_shortName = _folderName.Substring(idx + 1);

			_docList = docList;

			// fetch entries

			XmlTextReader xml;
			DataSet items;

			try
			{
				// create user-defined query options
				XmlNode xmlOptions = null;
				// The root query passes no options. Any other folder is addressed as the root name
				// plus its relative path, with XML special characters escaped, e.g. library "Docs"
				// and folder "Specs/Old" give <Folder>Docs/Specs/Old</Folder>.
				if (folderName.Length > 0)
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlOptions = xmlDoc.CreateNode(XmlNodeType.Element, "QueryOptions", "");

					// query from library root
					string folderPath = _docList.RootFolderName + "/" + _folderName;
					xmlOptions.InnerXml = @"<Folder>" + System.Security.SecurityElement.Escape(folderPath) + "</Folder>";
				}

				XmlNode result = wsList.GetListItems(_docList.Title, null, null, null, null, xmlOptions);
				xml = new XmlTextReader(result.OuterXml, XmlNodeType.Element, null);
			}
			catch
			{
				// Any failure in the service call or XML setup ends construction with both lists
				// empty, so IsEmpty reports true instead of an exception reaching the caller.
				return;
			}

			items = new DataSet();
			items.ReadXml(xml);

			if (items.Tables["row"] != null)
			{
				foreach (DataRow row in items.Tables["row"].Rows)
				{
					string itemName = row["ows_LinkFilename"].ToString();
					string itemPath = row["ows_FileRef"].ToString();
					itemPath = itemPath.Split(new char[] { '#' })[1].ToString();

					string itemType = String.Empty;
					// A missing DocIcon column makes the indexer throw, and a null value gives an
					// empty string; both leave the type empty, which marks the row as a folder
					// below.
					try
					{
						itemType = row["ows_DocIcon"].ToString();
					}
					catch
					{
						itemType = String.Empty;
					}

					if (itemType.Length > 0)
					{
						// document
						Document doc = new Document(_docList, itemName, _folderName);
						_documentList.Add(doc);
					}
					else
					{
						// folder
						if (_folderName.Length > 0)
							itemName = _folderName + "/" + itemName;

						// Subfolder names accumulate the path from the root, e.g. "Specs" and then
						// "Specs/Old", and constructing the child recurses into its own service
						// query.
						DocumentFolder folder = new DocumentFolder(_docList, wsList, itemName);
						_folderList.Add(folder);
					}
				}
			}
		}
	}

	public class Document
	{
		private string _name;
		private string _path;
		private DocumentList _docList;

		public string Name { get { return _name; } }

		public string Path
		{
			get { return _path; }
			set
			{
				if (_path == value)
					return;

				_path = value;
			}
		}

		public string UncName
		{
			get
			{
				// Slashes become backslashes, e.g. path "Specs/Old" and name "a.doc" give the
				// library UNC followed by "\Specs\Old\a.doc"; an empty path gives "\a.doc".
				return _docList.UncName + '\\' + (_path.Length > 0 ? _path.Replace('/', '\\') + '\\' : string.Empty) + _name;
			}
		}

		public string UrlName
		{
			get
			{
				// Built like UncName but with forward slashes, e.g. path "Specs" and name "a.doc"
				// append "/Specs/a.doc" to the library URL.
				return _docList.UrlName + '/' + (_path.Length > 0 ? _path + '/' : string.Empty) + _name;
			}
		}

		public Document(DocumentList docList, string name, string path)
		{
			if (docList == null)
				throw new ArgumentNullException("docList");
			if (name == null)
				throw new ArgumentNullException("name");
			if (path == null)
				throw new ArgumentNullException("path");
			_docList = docList;
			_name = name;
			_path = path;
		}

		/// <summary>
		/// First tries the edit RPC on the document URL. Only if that throws or returns false does
		/// it start the UNC path through the shell. Exceptions from both attempts are swallowed, so
		/// the caller gets no signal of failure.
		/// </summary>
		public void Open()
		{
			bool handled = false;

			// try custom RPCs
			if (!handled)
			{
				try
				{
					COWSNewDocumentClass ows = new COWSNewDocumentClass();
					handled = ows.EditDocument(this.UrlName, null);
				}
				catch
				{
				}
			}

			// fall back to shell opens
			if (!handled)
			{
				try
				{
					ProcessStartInfo psi = new ProcessStartInfo(this.UncName);
					// Uses the Edit verb when the file type registers one; otherwise the shell's
					// default verb is used.
					foreach (string verb in psi.Verbs)
					{
						if (verb == "Edit")
						{
							psi.Verb = "Edit";
							break;
						}
					}
					Process.Start(psi);
					handled = true;
				}
				catch
				{
				}
			}
		}
	}
}
