using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
    class TPCStateMessage
    {
        public TPCStateMessage(TPCModel model, TPCState state)
        {
            TPCModel = model;
            State = state;
        }

        /// <summary>
        /// Gets the <see cref="TPCModel">TPC Model</see> value this messages carries.
        /// </summary>
        internal TPCModel TPCModel { get; private set; }

        /// <summary>
        /// Gets the <see cref="TPCState"/> value this messages carries.
        /// </summary>
        internal TPCState State { get; private set; }
    }
}
