/*
 * Groups master radios under a named network, with timestamps for the last update, backup and
 * cleanup.
 */
using Common.DBSupport;
using System;
using System.Collections.Generic;

namespace Common.MeshDB
{
    public class MeshNetwork : GenericEntity
    {
        public MeshNetwork()
        {
            MasterRadios = new HashSet<MasterRadio>();
            Name = "";
        }
        public virtual string Name { get; set; }
        public virtual int MeshNetworkID { get; set; }
        public virtual ICollection<MasterRadio> MasterRadios { get; set; }
        public virtual void AddMasterRadio(uint id, string name, string ipPort, double? lat = null, double? lon = null)
        {
            // Missing coordinates come from Utils.GetLatNewRadio and Utils.GetLonNewRadio. The
            // MasterRadio constructor throws on a null or empty ipPort, and in that case nothing
            // is added.
            MasterRadios.Add(new MasterRadio(this, id, name, ipPort, lat ?? Utils.GetLatNewRadio(), lon ?? Utils.GetLonNewRadio()));
        }
        public virtual DateTime LastUpdate { get; set; }

        public virtual DateTime LastBackup { get; set; }

        public virtual DateTime LastCleanup { get; set; }

    }
}
