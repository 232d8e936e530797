/*
 * Carries no data; the message type alone is the signal.
 */
namespace Valsato.TrayApp.Messages
{
    class ShowDebugWindowMessage
    {
    }
}
