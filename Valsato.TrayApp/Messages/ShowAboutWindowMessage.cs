/*
 * Carries no data; the message type alone is the signal.
 */
namespace Valsato.TrayApp.Messages
{
    internal class ShowAboutWindowMessage
    {
    }
}
