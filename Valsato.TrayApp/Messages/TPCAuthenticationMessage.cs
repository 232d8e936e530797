using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
    /// <summary>
    /// A message for TPC Authentication.
    /// </summary>
    internal class TPCAuthenticationMessage
    {
        /// <summary>
        /// Initializes a new instance of the TPCAuthenticationMessage class.
        /// </summary>
        /// <param name="model">The model involved.</param>
        /// <param name="hasAuthenticated">Whether a model has authenticated or not.</param>
        public TPCAuthenticationMessage(TPCModel model, bool hasAuthenticated)
        {
            this.TPCModel = model;
            this.HasAuthenticated = hasAuthenticated;
        }

        /// <summary>
        /// Gets the model involved.
        /// </summary>
        internal TPCModel TPCModel { get; private set; }

        /// <summary>
        /// Gets whether the TPC has authenticated or not.
        /// </summary>
        internal bool HasAuthenticated { get; private set; }
    }
}
