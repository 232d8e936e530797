/*
 * Process-wide cache handing out one collection connection object per URI, created on first
 * request and returned unchanged on every later request for that URI.
 */
using System.Collections.Generic;
using Microsoft.TeamFoundation.Client;
using System;

namespace Valsato.Core.Repository
{
    public class TPCRepository
    {
        private Dictionary<Uri, TfsTeamProjectCollection> _tpcDictionary;

        private static TPCRepository _repository;

        private TPCRepository()
        {
            _tpcDictionary = new Dictionary<Uri, TfsTeamProjectCollection>();
        }

        public TfsTeamProjectCollection this[Uri uri]
        {
            get
            {
                TfsTeamProjectCollection tpc;
                // Lookup and add share one lock so two threads asking for the same new URI cannot
                // both add it, which would make Add throw on the duplicate key.
                lock (_tpcDictionary)
                {
                    if (!_tpcDictionary.TryGetValue(uri, out tpc))
                    {
                        tpc = new TfsTeamProjectCollection(uri);
                        _tpcDictionary.Add(uri, tpc);
                    }
                }

                return tpc;
            }
        }

        /// <summary>
        /// Creates the single instance before Current is first read.
        /// </summary>
        static TPCRepository()
        {
            _repository = new TPCRepository();
        }

        public static TPCRepository Current
        {
            get
            {
                return _repository;
            }
        }
    }
}
