using System;
using System.Collections.Generic;
using log4net;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TrayApp.Model {
	/// <summary>
	/// Dummy class for query folders
	/// No querymodel available because we don't have to execute them
	/// </summary>
	internal class QueryFolderModel {
		private static readonly ILog _log
			= LogManager.GetLogger(typeof(QueryFolderModel));

		/// <summary>
		/// Separator constant to use in pathnames
		/// </summary>
		private const string Separator = "/";

		/// <summary>
		/// ProjectModel the current folder belongs to
		/// </summary>
		private ProjectModel _project;

		/// <summary>
		/// Gets/sets the name of the folder
		/// </summary>
		public string Name {get; set;}

		/// <summary>
		/// Gets a list of all sub folders within the current folder
		/// </summary>
		public List<QueryFolderModel> SubFolderList {get; private set;}

		/// <summary>
		/// Gets a list of all queries within the current folder
		/// </summary>
		public List<QueryModel> QueryList {get; private set;}

		/// <summary>
		/// Gets/sets the full name of the folder
		/// </summary>
		public string FullName {get; set;}

		/// <summary>
		/// Initializes a new instance of the QueryFolderModel class
		/// </summary>
		/// <param name="project">ProjectModel the folder belongs to</param>
		/// <param name="qf">QueryFolder definition</param>
		/// <param name="parent">Parent QueryFolder</param>
		/// <exception cref="ArgumentNullException">project is a null reference</exception>
		public QueryFolderModel(ProjectModel project, QueryFolder qf, QueryFolderModel parent){
			if (project == null) {
				throw new ArgumentNullException("project", "project is null.");
			}
			// A null QueryFolder stands for the root folder, whose full name is just the
			// separator.
			if (qf != null) {
				Name = qf.Name;
				if (parent != null) {
					// A child's full name is the parent's full name, then its own name, then a
					// separator, e.g. "/" + "Shared" + "/" gives "/Shared/".
					FullName = string.Format(
						"{0}{1}{2}",
						parent.FullName,
						Name,
						Separator
					);
				} else {
					// A named folder without a parent gets its name and a separator, so its
					// subfolders' full names stay separated: "Shared/" gives "Shared/Sub/".
					FullName = Name + Separator;
				}
			} else {
				Name = string.Empty;
				FullName = Separator;
			}
			_project = project;
			SubFolderList = new List<QueryFolderModel>();
			QueryList = new List<QueryModel>();
		}
	}
}
