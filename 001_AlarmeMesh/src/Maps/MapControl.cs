using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Common.Communication;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;

namespace Common.Maps
{
    /// <summary>
    /// Draws the network on the client's map: a pin per radio (an Image whose Tag is the radio ID,
    /// 0 for the master radio, which is square), coloured by the chosen layer (status, signal or
    /// firmware), and the lines of an RSSI answer (radio to gateway) or of a trace route. While a
    /// firmware partner is chosen, the radios that cannot take part are translucent
    /// (Definitions.OpacityTranslucent), which keeps their context menu closed.
    /// </summary>
    public class MapControl
    {
        private const double PinSize = 22;
        private readonly MapLayer routeLayer = new MapLayer();
        private readonly MapLayer pinLayer = new MapLayer();
        private MeshNetwork lastMesh;

        /// <summary>Pins by the radio's state (Radio.PinStatusStatus, Definitions.PinStatusNames).</summary>
        public void getStatusLayer(MeshNetwork mesh, Map map, Radio selected = null)
        {
            drawPins(mesh, map, selected, StatusBrush, null);
        }

        /// <summary>Pins by the radio's last RSSI reading (Radio.RSSIStatusColor and the weaker direction).</summary>
        public void getSignalLayer(MeshNetwork mesh, Map map, Radio selected = null)
        {
            drawPins(mesh, map, selected, SignalBrush, null);
        }

        /// <summary>Pins by the radio's firmware (Radio.PinFirmwareStatusString).</summary>
        public void getFirmwareLayer(MeshNetwork mesh, Map map, Radio selected = null)
        {
            drawPins(mesh, map, selected, FirmwareBrush, null);
        }

        /// <summary>The firmware layer where only the radios that sender can update stay choosable.</summary>
        public void getCompatibleRadiosToReceiveFirmware(Radio sender, Map map)
        {
            drawPins(lastMesh, map, sender, FirmwareBrush, r => r == sender || sender.canSendFirmware(r));
        }

        /// <summary>The firmware layer where only the radios that can update receiver stay choosable.</summary>
        public void getCompatibleRadiosToSendFirmware(Radio receiver, Map map)
        {
            drawPins(lastMesh, map, receiver, FirmwareBrush, r => r == receiver || receiver.canReceiveFirmware(r));
        }

        /// <summary>A line from the radio to the gateway of its last RSSI reading, in the signal's colour.</summary>
        public void getRSSIRoute(Radio radio, Map map)
        {
            attach(map);
            cleanupEffectsAndPolys(map);
            if (radio == null)
                return;
            lock (Utils._locker)
            {
                BaseRadio gateway = findRadio(radio, (int)radio.GatewayID);
                drawLine(new List<BaseRadio> { gateway, radio }, SignalBrush(radio));
                highlight(radio.RadioID);
                highlight(radio.GatewayID);
            }
        }

        /// <summary>A line along the hops of the radio's last trace route, ending at the master radio (0).</summary>
        public void getTraceRoute(Radio radio, Map map)
        {
            attach(map);
            cleanupEffectsAndPolys(map);
            if (radio == null)
                return;
            lock (Utils._locker)
            {
                List<int> hops = new List<int> { (int)radio.RadioID };
                hops.AddRange(radio.Route.Where(x => x != radio.RadioID));
                if (hops.Last() != 0)
                    hops.Add(0);
                drawLine(hops.Select(x => findRadio(radio, x)).ToList(), Brushes.DodgerBlue);
                foreach (int hop in hops)
                    highlight((uint)hop);
            }
        }

        /// <summary>Removes the route lines and the highlights and makes every pin choosable again.</summary>
        public void cleanupEffectsAndPolys(Map map)
        {
            routeLayer.Children.Clear();
            foreach (UIElement pin in pinLayer.Children)
            {
                pin.Effect = null;
                pin.Opacity = 1;
            }
        }

        private void attach(Map map)
        {
            if (!map.Children.Contains(routeLayer))
                map.Children.Add(routeLayer);
            if (!map.Children.Contains(pinLayer))
                map.Children.Add(pinLayer);
        }

        private void drawPins(MeshNetwork mesh, Map map, Radio selected, Func<Radio, Brush> brush, Func<Radio, bool> choosable)
        {
            if (mesh == null || map == null)
                return;
            lastMesh = mesh;
            attach(map);
            routeLayer.Children.Clear();
            pinLayer.Children.Clear();
            lock (Utils._locker)
            {
                foreach (MasterRadio master in mesh.MasterRadios)
                {
                    foreach (Radio radio in master.Radios)
                    {
                        Brush fill;
                        try
                        {
                            fill = brush(radio);
                        }
                        catch (Exception)
                        {
                            fill = Brushes.Gray;
                        }
                        Image pin = addPin(radio.RadioID, radio.Lat, radio.Lon, fill, false);
                        if (pin != null && choosable != null && !choosable(radio))
                            pin.Opacity = Definitions.OpacityTranslucent;
                        if (pin != null && radio == selected)
                            pin.Effect = new DropShadowEffect { Color = Colors.Black, ShadowDepth = 0, BlurRadius = 12 };
                    }
                    Image masterPin = addPin(0, master.Lat, master.Lon, Brushes.DodgerBlue, true);
                    if (masterPin != null && choosable != null)
                        masterPin.Opacity = Definitions.OpacityTranslucent;
                }
            }
        }

        private Image addPin(uint radioID, double? lat, double? lon, Brush fill, bool master)
        {
            if (!lat.HasValue || !lon.HasValue)
                return null;
            Geometry shape = master ? (Geometry)new RectangleGeometry(new Rect(0, 0, 20, 20)) : new EllipseGeometry(new Point(10, 10), 10, 10);
            Image pin = new Image
            {
                Source = new DrawingImage(new GeometryDrawing(fill, new Pen(Brushes.Black, 1.5), shape)),
                Width = PinSize,
                Height = PinSize,
                Tag = (int)radioID,
                Cursor = Cursors.Hand
            };
            pinLayer.AddChild(pin, new Location(lat.Value, lon.Value), PositionOrigin.Center);
            return pin;
        }

        private void highlight(uint radioID)
        {
            foreach (UIElement pin in pinLayer.Children)
                if (pin is Image && Convert.ToInt32((pin as Image).Tag) == radioID)
                    pin.Effect = new DropShadowEffect { Color = Colors.Yellow, ShadowDepth = 0, BlurRadius = 15 };
        }

        private void drawLine(List<BaseRadio> radios, Brush stroke)
        {
            LocationCollection locations = new LocationCollection();
            foreach (BaseRadio r in radios)
                if (r != null && r.Lat.HasValue && r.Lon.HasValue)
                    locations.Add(new Location(r.Lat.Value, r.Lon.Value));
            if (locations.Count > 1)
                routeLayer.Children.Add(new MapPolyline { Locations = locations, Stroke = stroke, StrokeThickness = 4, Opacity = 0.8 });
        }

        /// <summary>A radio of the same master radio by ID (0 is the master radio itself).</summary>
        private BaseRadio findRadio(Radio radio, int radioID)
        {
            MasterRadio master = radio.MasterRd ?? lastMesh?.MasterRadios.FirstOrDefault();
            if (master == null)
                return null;
            if (radioID == 0)
                return master;
            return master.Radios.FirstOrDefault(x => x.RadioID == radioID);
        }

        private static Brush StatusBrush(Radio radio)
        {
            switch (radio.PinStatusStatus)
            {
                case 1: return Brushes.LimeGreen;   // OK
                case 2: return Brushes.Orange;      // too many E881
                case 3: return Brushes.Gold;        // battery below the minimum
                case 4: return Brushes.Red;         // PP
                case 6: return Brushes.DeepSkyBlue; // test
                default: return Brushes.Gray;       // no test
            }
        }

        private static Brush SignalBrush(Radio radio)
        {
            if (radio.RSSIStatusColor == 2)
                return Brushes.Gray;                // no reading
            if (radio.RSSIStatusColor == 1)
                return Brushes.Purple;              // directions more than 20 dB apart
            int weaker = Math.Max(Math.Abs(radio.RSSIGo), Math.Abs(radio.RSSIBack));
            if (weaker <= 80)
                return Brushes.LimeGreen;
            if (weaker <= 95)
                return Brushes.Gold;
            return Brushes.Red;
        }

        private static Brush FirmwareBrush(Radio radio)
        {
            string status = radio.PinFirmwareStatusString;
            if (status == "2A")
                return Brushes.DeepSkyBlue;         // sending
            if (status == "2B")
                return Brushes.Cyan;                // receiving
            if (status.StartsWith("1"))
                return Brushes.Orange;              // to update
            if (status.StartsWith("0"))
                return Brushes.LimeGreen;           // up to date
            return Brushes.Gray;                    // unknown
        }
    }
}
