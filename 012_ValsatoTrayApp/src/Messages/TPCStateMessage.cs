using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
    class TPCStateMessage
    {
        public TPCStateMessage(TPCModel model, TPCState state)
        {
            // The property is spelled TCPModel while the type is TPCModel; code that reads this
            // message must use the property name as it is.
            TCPModel = model;
            State = state;
        }

        /// <summary>
        /// Gets the <see cref="TPCModel">TPC Model</see> value this messages carries.
        /// </summary>
        internal TPCModel TCPModel { get; private set; }

        /// <summary>
        /// Gets the <see cref="TPCState"/> value this messages carries.
        /// </summary>
        internal TPCState State { get; private set; }
    }
}
