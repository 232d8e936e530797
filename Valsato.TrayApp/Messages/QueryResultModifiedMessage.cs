/*
 * Declares a message type with no members, so an instance carries no data beyond its type.
 */
using Valsato.TrayApp.Model;

namespace Valsato.TrayApp.Messages
{
    internal class QueryResultModifiedMessage
    {
    }
}
