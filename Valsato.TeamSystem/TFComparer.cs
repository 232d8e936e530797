/*
 * Orders two server addresses with the Team Foundation server-URL string comparer, where zero
 * means the same server.
 */
using System;

namespace Valsato.TeamSystem
{
    public static class TFComparer
    {
        public static int CompareTFSUrl(String urlA, String urlB)
        {
            // A null or malformed string throws from the Uri constructor before any comparison
            // runs.
            return TFComparer.CompareTFSUri(new Uri(urlA), new Uri(urlB));
        }
        public static int CompareTFSUri(Uri urlA, Uri urlB)
        {
            StringComparer comparer = Microsoft.TeamFoundation.TFStringComparer.ServerUrl;
            return comparer.Compare(urlA.ToString(), urlB.ToString());
        }
    }
}
