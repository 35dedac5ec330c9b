/*
 * Records one noise reading (minimum, maximum and average) with the time it was received. The
 * reading is attached to a child Radio or to a MasterRadio, depending on which constructor runs;
 * the parameterless constructor leaves both null.
 */
using Common.DBSupport;
using System;

namespace Common.MeshDB
{
    public class NoiseInfo : GenericEntity
    {
        public NoiseInfo(Radio rd)
        {
           lock(Utils._locker)
           {
                Radio = rd;
           }           
        }
        public NoiseInfo(MasterRadio rd)
        {
            lock (Utils._locker)
            {
                MasterRadio = rd;
            }            
        }
        public NoiseInfo()
        {
        }
        public virtual int NoiseMin { get; set; }
        public virtual int NoiseMax { get; set; }
        public virtual int NoiseAvg { get; set; }

        /// <summary>
        /// ReceivedDate keeps only the day of Received, and ReceivedTime keeps only its hour,
        /// minute and second, dropping fractions of a second.
        /// </summary>
        public virtual DateTime ReceivedDate { get { return Received.Date; } }
        public virtual TimeSpan ReceivedTime { get { return new TimeSpan(Received.Hour,Received.Minute,Received.Second); } }
        public virtual DateTime Received { get; set; }
        public virtual Radio Radio { get; set; }
        public virtual MasterRadio MasterRadio { get; set; }
        /// <summary>
        /// Shows the receipt time, then the maximum and average noise separated by a slash.
        /// </summary>
        public override string ToString()
        {
            return Received.ToString("dd/MM/yy HH:mm:ss") + " - " + NoiseMax.ToString() + " / " + NoiseAvg.ToString() + " db";
        }
    }
}
