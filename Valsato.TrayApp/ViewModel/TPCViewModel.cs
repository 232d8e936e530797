/*
 * Tracks whether one team project collection is online. The constructor looks up the collection
 * for the configured address. ConnectAsyncCommand runs authentication through the async base
 * class, and when it finishes, IsOnline is read from the collection and a change notification is
 * raised.
 */
using System;
using System.Windows.Input;
using Valsato.Core.Configuration;
using Valsato.UI.Core;
using Microsoft.TeamFoundation.Client;
using Valsato.Core.Repository;
using Unity;
using log4net;

namespace Valsato.TrayApp.ViewModel
{
    class TPCViewModel : AsyncViewModelBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TPCViewModel));

        public TPCViewModel(TPCConfiguration tpcConfig)
        {
            InitializeViewModel(tpcConfig);
        }


        #region Commands

        public ICommand Connect { get; private set; }

        #region Online

        public bool IsOnline { get; private set; }

        #endregion

        #region ConnectCommand


        public ICommand ConnectAsyncCommand { get; private set; }

        #endregion


        #endregion

        #region Init
        TPCConfiguration _tpcConfig;
        TfsTeamProjectCollection _tpc;


        private void InitializeViewModel(TPCConfiguration tpcConfig)
        {
            if (tpcConfig == null)
            {
                throw new ArgumentNullException("tpcConfig", "tpcConfig is null.");
            }

            _tpcConfig = tpcConfig;
            // The collection comes from the shared repository, keyed by the configured Uri.
            _tpc = TPCRepository.Current[tpcConfig.Uri];

            // The command can always run; the completion flag is handed to the finish handler,
            // which ignores it.
            ConnectAsyncCommand = new AsyncRelayCommand<object, object>(this, (p, c) => DoConnect(), p => true, (r, p) => OnConnectCommandFinished(r.Completed));
        }

        private void DoConnect()
        {
            try
            {
                // Failures are logged and swallowed, so IsOnline depends on HasAuthenticated
                // rather than on whether this threw.
                _tpc.Authenticate();
            }
            catch (Exception ex)
            {
                _log.Error("Error during authentication action", ex);
            }
        }

        private void OnConnectCommandFinished(bool connectCommandFinished)
        {
            IsOnline = _tpc.HasAuthenticated;
            // Raised by hand because IsOnline has a plain private setter.
            RaisePropertyChangedSafe(() => IsOnline);
        }
        #endregion
    }
}
