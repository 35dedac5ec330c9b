/*
 * Serializable root of a mesh network: a name, an ID, an update time and its master radios. The
 * radios are held in a HashSet that compares by reference.
 */
using System;
using System.Collections.Generic;

namespace Common.MeshDTO
{
    [Serializable]
    public class MeshNetworkDTO
    {
        public MeshNetworkDTO()
        {
            MasterRadios = new HashSet<MasterRadioDTO>();

            // Name starts empty rather than null.
            Name = "";
        }
        public virtual string Name { get; set; }
        public virtual int MeshNetworkID { get; set; }
        public virtual HashSet<MasterRadioDTO> MasterRadios { get; set; }
        public virtual DateTime LastUpdate { get; set; }

    }
}
