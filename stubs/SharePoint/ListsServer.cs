// Stand-in for a SharePoint (WSS) team site server: a small lists.asmx SOAP service on localhost that
// serves the document libraries of a folder (one folder per team project's site, one sub-folder per
// document library, files and folders inside), answering GetListCollection, GetList and
// GetListItems as the Lists proxy of Valsato.TeamSystem calls them. Its port is set in its .config;
// at start it registers its address and folder as the team site base of the TFS stand-in's "Wss"
// registration. Not Microsoft code.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace SharePointStandIn
{
	static class ListsServer
	{
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Sp = "http://schemas.microsoft.com/sharepoint/soap/";
		static readonly XNamespace Rs = "urn:schemas-microsoft-com:rowset";
		static readonly XNamespace Z = "#RowsetSchema";

		static string _sites;

		/// <summary>
		/// SharePointStandIn.exe [SITESFOLDER]: serves SITESFOLDER (default: the sample beside the exe)
		/// until stopped.
		/// </summary>
		static int Main(string[] args)
		{
			_sites = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sites"));
			string url = "http://localhost:" + ConfigurationManager.AppSettings["Port"] + "/sites";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(url + "/");
			try
			{
				listener.Start();
			}
			catch (HttpListenerException ex)
			{
				Console.Error.WriteLine("SharePoint stand-in: " + url + ": " + ex.Message);
				return 1;
			}
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Valsato\SharePointStandIn"))
			{
				key.SetValue("BaseSiteUrl", url);
				key.SetValue("BaseSiteUnc", _sites);
			}
			Console.WriteLine("SharePoint stand-in: " + url + " serves " + _sites);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
				}
			}
		}

		static void Answer(HttpListenerContext context)
		{
			// /sites/<project>/_vti_bin/lists.asmx
			string[] path = context.Request.Url.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).ToArray();
			string site = path.Length == 5 && path[3] == "_vti_bin" && path[4].Equals("lists.asmx", StringComparison.OrdinalIgnoreCase)
				? Path.Combine(_sites, path[2]) : null;
			if (site == null || !Directory.Exists(site) || context.Request.HttpMethod != "POST")
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				return;
			}
			XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
			XElement result;
			int status = 200;
			try
			{
				result = new XElement(Sp + (call.Name.LocalName + "Result"), Call(path[2], site, call));
			}
			catch (Exception ex)
			{
				status = 500;
				result = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
			}
			XDocument answer = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
				new XElement(Soap + "Body", status == 200 ? new XElement(Sp + (call.Name.LocalName + "Response"), result) : result)));
			byte[] body = Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting));
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		static XElement Call(string project, string site, XElement call)
		{
			switch (call.Name.LocalName)
			{
				case "GetListCollection":
					return new XElement(Sp + "Lists", Directory.GetDirectories(site).Where(Visible).OrderBy(d => d)
						.Select(directory => List(project, Path.GetFileName(directory))));
				case "GetList":
					return List(project, Library(site, call).Name);
				case "GetListItems":
					DirectoryInfo library = Library(site, call);
					DirectoryInfo folder = library;
					// The Folder option is "<root folder>/<path>"; no option means the library's top.
					string option = (string)call.Descendants(Sp + "Folder").FirstOrDefault() ?? (string)call.Descendants("Folder").FirstOrDefault();
					if (!string.IsNullOrEmpty(option))
						folder = new DirectoryInfo(Path.Combine(library.FullName, string.Join(Path.DirectorySeparatorChar.ToString(), option.Split('/').Skip(1).ToArray())));
					if (!folder.Exists || !folder.FullName.StartsWith(library.FullName))
						throw new ArgumentException("No folder " + option);
					string prefix = "sites/" + project + "/" + library.Name + "/" + folder.FullName.Substring(library.FullName.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
					// Item numbers in ows_FileRef are positions in the sorted listing here, so
					// they shift when entries are added or removed, while SharePoint gives each
					// item a fixed ID; only these few ows_ fields are returned, where SharePoint
					// returns many per item.
					var rows = folder.GetFileSystemInfos().Where(entry => Visible(entry.FullName)).OrderBy(entry => entry.Name).Select((entry, index) =>
						new XElement(Z + "row",
							new XAttribute("ows_LinkFilename", entry.Name),
							new XAttribute("ows_FileRef", (index + 1) + ";#" + prefix.TrimEnd('/') + "/" + entry.Name),
							new XAttribute("ows_FSObjType", entry is DirectoryInfo ? "1" : "0"),
							entry is FileInfo ? new XAttribute("ows_DocIcon", entry.Extension.TrimStart('.')) : null)).ToList();
					return new XElement(Sp + "listitems", new XAttribute(XNamespace.Xmlns + "rs", Rs), new XAttribute(XNamespace.Xmlns + "z", Z),
						new XElement(Rs + "data", new XAttribute("ItemCount", rows.Count), rows));
				default:
					// In this stub any other method gives a SOAP fault with status 500, whereas
					// the SharePoint Lists service implements many more methods.
					throw new NotSupportedException(call.Name.LocalName);
			}
		}

		static bool Visible(string path)
		{
			return !Path.GetFileName(path).StartsWith(".");
		}

		static DirectoryInfo Library(string site, XElement call)
		{
			DirectoryInfo library = new DirectoryInfo(Path.Combine(site, (string)call.Element(Sp + "listName") ?? string.Empty));
			if (!library.Exists || library.Parent.FullName != new DirectoryInfo(site).FullName)
				throw new ArgumentException("No list " + (string)call.Element(Sp + "listName"));
			return library;
		}

		static XElement List(string project, string library)
		{
			// A library's ID stays the same from one start to the next.
			Guid id = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(project + "/" + library)));
			return new XElement(Sp + "List", new XAttribute("ID", id.ToString("B").ToUpperInvariant()), new XAttribute("Title", library),
				new XAttribute("BaseType", "1"), new XAttribute("ServerTemplate", "101"), new XAttribute("RootFolder", "sites/" + project + "/" + library));
		}
	}
}
