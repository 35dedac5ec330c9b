using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
namespace Common.Maps
{
    public class MapControl
    {
        public void getStatusLayer(MeshNetwork mesh, Map map, object x = null) { }
        public void getSignalLayer(MeshNetwork mesh, Map map, object x = null) { }
        public void getFirmwareLayer(MeshNetwork mesh, Map map, object x = null) { }
        public void getRSSIRoute(Radio radio, Map map) { }
        public void getTraceRoute(Radio radio, Map map) { }
        public void cleanupEffectsAndPolys(Map map) { }
        public void getCompatibleRadiosToReceiveFirmware(Radio radio, Map map) { }
        public void getCompatibleRadiosToSendFirmware(Radio radio, Map map) { }
    }
}
