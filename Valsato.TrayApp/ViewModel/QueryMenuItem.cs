using Valsato.Core.Repository;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.Menu;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Unity;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TrayApp.ViewModel {
	/// <summary>
	/// MenuItem implementation for a query
	/// </summary>
	public class QueryMenuItem
		: MenuItemBase {
		private static readonly ILog _log
			= LogManager.GetLogger(typeof(QueryMenuItem));

		/// <summary>
		/// QueryModel associated with this menu item
		/// </summary>
		private QueryModel _queryModel;

		/// <summary>
		/// Initializes a new instance of the QueryMenuItem class
		/// </summary>
		/// <param name="queryModel">QueryModel instance</param>
		internal QueryMenuItem(QueryModel queryModel) {
			_queryModel = queryModel;
			Command = new RelayCommand(() => DoOpenQuery());
            // Query types not listed here get no icon.
            switch (queryModel.Definition.QueryType) {
				case QueryType.List:
                    Icon = Program.Application.QueryTypeList16Image;
					break;
                case QueryType.OneHop:
                    Icon = Program.Application.QueryTypeOneHop16Image;
					break;
                case QueryType.Tree:
                    Icon = Program.Application.QueryTypeTree16Image;
					break;
				default:
					Icon = null;
					break;
			}
		}

		/// <summary>
		/// Actual call to open the query
		/// </summary>
		private void DoOpenQuery() {
			var messenger = UnityRepository.Container.Resolve<Messenger>();
			messenger.Send(new ShowQueryMessage(_queryModel));
		}

		/// <summary>
		/// Gets the query name
		/// </summary>
		public string QueryName {
			get {
				return _queryModel.Definition.Name;
			}
		}
	}
}
