/*
 * Holds a manually supplied list of server entries.
 */
using System.Collections.Generic;
using Valsato.TeamSystem;
using System.Xml.Serialization;

namespace Valsato.Core
{
    public class ManualConfiguration
    {


        /// <summary>
        /// Null until assigned, since nothing here initializes it.
        /// </summary>
        public List<ServerInfo> ServerList
        {
            get;
            set;
        }
    }


}
