/*
 * Lets the server's decode path, which holds MeshDB.Radio objects, reuse the cloud responders
 * written for Mesh.Radio. Each overload builds a separate Mesh.Radio copy with cloudRadio and
 * passes its other arguments through unchanged. A responder never writes back to the MeshDB radio.
 * Fields the copy does not carry keep their Mesh.Radio defaults.
 */
namespace Common
{
    public static partial class UtilsServer
    {
        // The cloud responders for the server's decode path (CodecSrv, MeshDB.Radio): each answers
        // through the Mesh.Radio responder with the radio's ID and its Lorrevio panel's statuses.
        public static void enviaRespPartSetCloud(MeshDB.Radio radio, int partMasc, string ms) { enviaRespPartSetCloud(cloudRadio(radio), partMasc, ms); }
        public static void enviaRespBypassSetCloud(MeshDB.Radio radio, byte[] data, string ms) { enviaRespBypassSetCloud(cloudRadio(radio), data, ms); }
        public static void enviaRespPGMsSetCloud(MeshDB.Radio radio, byte[] data, string ms) { enviaRespPGMsSetCloud(cloudRadio(radio), data, ms); }
        public static void enviaRespPartitionsCloud(MeshDB.Radio radio, int npart) { enviaRespPartitionsCloud(cloudRadio(radio), npart); }
        public static void enviaRespZonasCloud(MeshDB.Radio radio, int nzonas) { enviaRespZonasCloud(cloudRadio(radio), nzonas); }
        public static void enviaRespPGMsCloud(MeshDB.Radio radio, int npgm) { enviaRespPGMsCloud(cloudRadio(radio), npgm); }
        public static void enviaRespPartitionGetCloud(MeshDB.Radio radio, byte[] data) { enviaRespPartitionGetCloud(cloudRadio(radio), data); }
        public static void enviaRespZonaGetCloud(MeshDB.Radio radio, byte[] data) { enviaRespZonaGetCloud(cloudRadio(radio), data); }
        public static void enviaRespTroubleCloud(MeshDB.Radio radio, byte[] data) { enviaRespTroubleCloud(cloudRadio(radio), data); }
        public static void enviaRespCentralInfoCloud(MeshDB.Radio radio, byte[] data) { enviaRespCentralInfoCloud(cloudRadio(radio), data); }
        public static void enviaRespEmergenciasCloud(MeshDB.Radio radio, byte[] data) { enviaRespEmergenciasCloud(cloudRadio(radio), data); }
        public static void enviaRespSireneCloud(MeshDB.Radio radio, byte[] data) { enviaRespSireneCloud(cloudRadio(radio), data); }

        /// <summary>
        /// Copies the radio ID, the panel's LastMessage, and the partition, zone and PGM statuses
        /// into a new Mesh.Radio with a new Mesh.AlarmCentral.
        /// </summary>
        private static Mesh.Radio cloudRadio(MeshDB.Radio radio)
        {
            var r = new Mesh.Radio() { RadioID = radio.RadioID, LorrevioCentral = new Mesh.AlarmCentral() };
            // A radio without a panel falls back to a new MeshDB.AlarmCentral, so the copy gets
            // that object's default values instead of throwing.
            var from = radio.LorrevioCentral ?? new MeshDB.AlarmCentral();
            r.LorrevioCentral.LastMessage = from.LastMessage;
            // Each list is copied by index up to the shorter of the two lists, so extra entries on
            // either side are skipped. The status enums are converted by their numeric values, so
            // the two enum types must keep the same numbering.
            for (int i = 0; i < from.Partitions.Count && i < r.LorrevioCentral.Partitions.Count; i++)
                r.LorrevioCentral.Partitions[i].Status = (Mesh.PartitionStatus)from.Partitions[i].Status;
            for (int i = 0; i < from.Zones.Count && i < r.LorrevioCentral.Zones.Count; i++)
                r.LorrevioCentral.Zones[i].Status = (Mesh.ZoneStatus)from.Zones[i].Status;
            for (int i = 0; i < from.PGMs.Count && i < r.LorrevioCentral.PGMs.Count; i++)
                r.LorrevioCentral.PGMs[i].Status = (Mesh.PGMStatus)from.PGMs[i].Status;
            return r;
        }
    }
}
