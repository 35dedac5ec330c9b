/*
 * Serializable form of RSSIInfo that keeps the stored signal and timing values but drops the ID,
 * version, radio link and derived display properties.
 */
using System;

namespace Common.MeshDTO
{
    [Serializable]

    public class RSSIInfoDTO
    {
        public RSSIInfoDTO(RadioDTO rd)
        {
        }

        public RSSIInfoDTO()
        {
        }


        public virtual int RSSIGo { get; set; }
        public virtual int RSSIBack { get; set; }

        public virtual DateTime Received { get; set; }

        public virtual TimeSpan ResponseTime { get; set; }

        public virtual uint GatewayID { get; set; }
    }
}
