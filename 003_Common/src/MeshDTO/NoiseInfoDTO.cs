/*
 * Serializable noise sample holding minimum, maximum and average readings and the time they were
 * received.
 */
using System;

namespace Common.MeshDTO
{
    [Serializable]
    public class NoiseInfoDTO
    {
        public NoiseInfoDTO()
        {
        }

        public virtual int NoiseMin { get; set; }
        public virtual int NoiseMax { get; set; }
        public virtual int NoiseAvg { get; set; }
        public virtual DateTime Received { get; set; }
    }
}
