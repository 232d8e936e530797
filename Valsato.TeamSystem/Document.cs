using System;
using System.Collections.Generic;
using System.Diagnostics;
using Valsato.owssupp.interop;
using Valsato.TeamSystem.WSList;
using System.Xml;
using System.Runtime.InteropServices;

namespace Valsato.TeamSystem
{
    /// <summary>
    /// Represent a document in a document liste
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Path is relative to the list's root folder and '/'-separated; it is empty for documents
        /// at the root of the list.
        /// </summary>
        private string _name;
        private string _path;
        private DocumentList _docList;

        /// <summary>
        /// Name of the document (short name)
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Path of the document (without the list name)
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path == value) return;
                _path = value;
            }
        }

        /// <summary>
        /// Return the Unc path of the document
        /// </summary>
        public string UncName
        {
            get
            {
                // Example: path "Specs/Old", name "a.doc" gives "<list UNC>\Specs\Old\a.doc"; the
                // '/' separators are turned into backslashes for the file system form. An empty path
                // gives "<list UNC>\a.doc".
                return _docList.UncName + '\\' + (_path.Length > 0 ? _path.Replace('/', '\\') + '\\' : string.Empty) + _name;
            }
        }

        /// <summary>
        /// Return the url path of the document
        /// </summary>
        public string UrlName
        {
            get
            {
                // The URL form keeps '/' as it is, e.g. "<list URL>/Specs/Old/a.doc".
                return _docList.UrlName + '/' + (_path.Length > 0 ? _path + '/' : string.Empty) + _name;
            }
        }

        /// <summary>
        /// All three arguments are required, but an empty path is accepted and is what root-level
        /// documents get.
        /// </summary>
        public Document(DocumentList docList, string name, string path)
        {
            if (docList == null) throw new ArgumentNullException("docList");
            if (name == null) throw new ArgumentNullException("name");
            if (path == null) throw new ArgumentNullException("path");

            _docList = docList;
            _name = name;
            _path = path;
        }

        /// <summary>
        /// Open the document in the corresponding application
        /// </summary>
        public void Open()
        {
            try
            {
                // First try the SharePoint editing control by URL. A false return or any exception
                // falls through to the shell fallback below.
                COWSNewDocumentClass documentEditor = new COWSNewDocumentClass();

                if (documentEditor.EditDocument(UrlName, null))
                    return;
            }
            catch
            {
            }


            try
            {
                // Fallback: open the UNC path through the shell. The "Edit" verb, in any letter case,
                // is used when the file type registers it, otherwise the default verb. All failures
                // are swallowed, so Open never throws and gives no result.
                ProcessStartInfo psi = new ProcessStartInfo(UncName);
                foreach (string verb in psi.Verbs)
                {
                    if (string.Equals(verb, "Edit", StringComparison.OrdinalIgnoreCase))
                    {
                        psi.Verb = verb;
                        break;
                    }
                }
                System.Diagnostics.Process.Start(psi);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Represent a folder inside a document liste
    /// </summary>
    public class DocumentFolder
    {
        DocumentList _docList;
        string _folderName;
        string _shortName;

        /// <summary>
        /// Both lists are created in the constructor and are never null, even when loading fails.
        /// </summary>
        List<DocumentFolder> _folderList;
        List<Document> _documentList;

        /// <summary>
        /// Gets the folder name, with the full path
        /// </summary>
        public string FullName
        {
            get { return _folderName; }
        }

        /// <summary>
        /// Gets the path name
        /// </summary>
        public string Name
        {
            get { return _shortName; }
        }

        /// <summary>
        /// Gets the list of sub folders
        /// </summary>
        public List<DocumentFolder> FolderList
        {
            get { return _folderList; }
        }

        /// <summary>
        /// Gets the list of document in the current folder
        /// </summary>
        public List<Document> DocumentList
        {
            get { return _documentList; }
        }

        /// <summary>
        /// Gets TRUE if the folder is empty
        /// </summary>
        public bool IsEmpty
        {
            get { return (_folderList.Count == 0 && _documentList.Count == 0); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="docList">Parent document list</param>
        /// <param name="folderName">Name of the folder (path)</param>
        internal DocumentFolder(DocumentList docList, Lists wsList, string folderName)
        {
            if (folderName == null) throw new ArgumentNullException("folderName");
            if (docList == null) throw new ArgumentNullException("docList");

            _folderList = new List<DocumentFolder>();
            _documentList = new List<Document>();

            _folderName = folderName;

            // Example: "Specs/Old" gives the short name "Old".
            int n = _folderName.LastIndexOf('/');
            if (n == -1)
            {
                _shortName = _folderName;
            }
            else
            {
                _shortName = _folderName.Substring(n + 1);
            }

            _docList = docList;

            XmlTextReader xtr;

            try
            {
                XmlNode queryOptions = null;
                // For the root no options are sent, so the service returns the list's top-level
                // items. Sub-folders need the Folder option prefixed with the root folder name,
                // e.g. "Docs/Specs/Old".
                if (folderName.Length > 0)
                {
                    // Add the root folder to the folderName
                    XmlDocument tmpDoc = new XmlDocument();
                    queryOptions = tmpDoc.CreateNode(XmlNodeType.Element, "QueryOptions", string.Empty);
                    string fullFolderName = _docList.RootFolderName + "/" + _folderName;
                    queryOptions.InnerXml = "<Folder>" + fullFolderName + "</Folder>";
                }
                XmlNode res = wsList.GetListItems(_docList.Title, null, null, null, null, queryOptions);

                xtr = new XmlTextReader(res.OuterXml, XmlNodeType.Element, null);
            }
            catch
            {
                // Any failure of the web call leaves this folder empty (IsEmpty is true) instead
                // of throwing.
                return;
            }

            System.Data.DataSet ds = new System.Data.DataSet();
            // DataSet infers a "row" table from the returned item elements; the table is absent
            // when the folder has no items.
            ds.ReadXml(xtr);

            if (ds.Tables["row"] != null)
            {
                foreach (System.Data.DataRow dr in ds.Tables["row"].Rows)
                {
                    string virtualFileName = dr["ows_LinkFilename"].ToString();
                    string virtualFileRef = dr["ows_FileRef"].ToString().Split('#')[1];

                    // A non-empty DocIcon marks a file; rows without it are taken as folders and
                    // are recursed into.
                    string docIcon = string.Empty;
                    try
                    {
                        // The DocIcon column can be missing from the inferred table; the indexer
                        // then throws, and this is treated as empty.
                        docIcon = dr["ows_DocIcon"].ToString();
                    }
                    catch { docIcon = string.Empty; }

                    // OK, out friend is a document

                    if (docIcon.Length > 0)
                    {
                        Document doc = new Document(_docList, virtualFileName, _folderName);
                        _documentList.Add(doc);
                    }
                    else
                    {
                        if (_folderName.Length > 0)
                        {
                            // Child paths stay relative to the root: "" and "Old" give "Old";
                            // "Specs" and "Old" give "Specs/Old".
                            virtualFileName = _folderName + "/" + virtualFileName;
                        }
                        DocumentFolder folder = new DocumentFolder(_docList, wsList, virtualFileName);
                        _folderList.Add(folder);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Represent a list of document in a Windows SharePoint Services (WSS)
    /// </summary>
    public class DocumentList
    {
        string _title;

        Project _project;
        DocumentFolder _rootFolder;
        string _rootFolderName;
        Guid _id;

        /// <summary>
        /// Name of the root folder associated with this document liste
        /// </summary>
        public string RootFolderName
        {
            get { return _rootFolderName; }
        }

        /// <summary>
        /// Gets the title of the document list
        /// </summary>
        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Get the unc name of the root folder
        /// </summary>
        public string UncName
        {
            // Example: "<project site UNC>\Docs".
            get { return string.Format("{0}\\{1}", _project.ProjectSiteUnc, _rootFolderName); }
        }

        /// <summary>
        /// Get the full Url name of the root folder
        /// </summary>
        public string UrlName
        {
            get { return string.Format("{0}/{1}", _project.ProjectSiteUrl, _rootFolderName); }
        }

        /// <summary>
        /// The list proxy is used only while the folder tree is built and is not kept. Because the
        /// root folder is built here, the whole folder tree is fetched during construction.
        /// </summary>
        internal DocumentList(Project project, Lists wsList, string title, string rootFolderName, Guid listId)
        {
            _project = project;
            _title = title;

            // Only the last segment of the root folder is kept: "sites/x/Docs" gives "Docs".
            int n = rootFolderName.LastIndexOf('/');
            if (n != -1)
            {
                rootFolderName = rootFolderName.Substring(n + 1);
            }
            _rootFolderName = rootFolderName;
            _id = listId;

            _rootFolder = new DocumentFolder(this, wsList, string.Empty);
        }

        /// <summary>
        /// Gets the root folder of the list
        /// </summary>
        public DocumentFolder RootFolder
        {
            get { return _rootFolder; }
        }
    }
}
