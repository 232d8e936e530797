/*
 * Lists the five TPCState values, from Disconnected through Dirty.
 */
namespace Valsato.TrayApp.Model
{
    internal enum TPCState
    {
        Disconnected,
        Connecting,
        Updating,
        UpToDate,
        Dirty
    }
}
