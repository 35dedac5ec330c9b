/*
 * Refreshes the Paradox and Compatec panels of the main window so they show the state of the
 * selected radio's alarm central. Each update method first checks that a radio and the matching
 * central exist. If none of that central's items has been read yet, every icon gets a grey or "not
 * read" look and a shared hint. Otherwise each Image in the panel grid is mapped to an item
 * through its Tag and gets that item's icon and hint. Zones and partitions get a new SVG image,
 * loaded from the Icons folder beside the executable on every call. PGMs keep their current image
 * and only have its fill brush changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Mesh;

namespace AlarmeMesh
{
    /// <summary>
    /// Lógica interna para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region Visual Update Methods

        /// <summary>
        /// Updates the Paradox zone grid from selectedRadio.ParadoxCentral.Zones. Every Image child
        /// of grdParadoxZones must carry a Tag that converts to a valid index into that list. If no
        /// radio or no Paradox central is selected, the method returns without changing anything.
        /// </summary>
        private void updateParadoxZones()
        {
            // Builds the icon folder as the "Icons" subfolder of the directory holding the running
            // process's main module. For example, an executable in C:\App gives C:\App\Icons. The
            // path is rebuilt on every call.
            string iconsPath = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");
            // Holds the path of the icon being opened so the error messages below can include it.
            // After the loading block it holds the last path assigned, not one tied to a
            // particular image.
            string currentIcon = "";
            // If no radio is selected, the method returns and the grid keeps whatever it showed
            // before.
            if (selectedRadio != null)
            {
                if (selectedRadio.ParadoxCentral != null)
                {
                    // The per-zone icons are used as soon as at least one zone has a status other
                    // than NotRead. Zones still unread in that case fall into the final else below
                    // and get the not-read icon. Only when every zone is unread, or the list is
                    // empty, does the else branch further down run.
                    if (selectedRadio.ParadoxCentral.Zones.Exists(x => x.Status != ZoneStatus.NotRead))
                    {
                        // Each icon is read through a read-only FileStream that the using block
                        // disposes once SvgReader.Load has built the DrawingImage. These loads sit
                        // outside the per-image try, so a missing or unreadable file throws out of
                        // this method instead of being logged here.
                        currentIcon = System.IO.Path.Combine(iconsPath, "Zone2.svg");
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Zone1.svg");
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            Svg2Xaml.SvgReader.Load(stream);
                        // Fallback image for any zone whose status matches none of the eight open
                        // or closed states tested in the loop.
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneNotRead.svg");
                        DrawingImage lblNotRead;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblNotRead = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpened.svg");
                        DrawingImage lblOpened;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpened = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedTriggered.svg");
                        DrawingImage lblOpenedTriggered;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedTriggered = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedBypassed.svg");
                        DrawingImage lblOpenedBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedTriggByp.svg");
                        DrawingImage lblOpenedTriggeredBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedTriggeredBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosed.svg");
                        DrawingImage lblClosed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedTriggered.svg");
                        DrawingImage lblClosedTriggered;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedTriggered = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedBypassed.svg");
                        DrawingImage lblClosedBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedTriggByp.svg");
                        DrawingImage lblClosedTriggeredBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedTriggeredBypassed = Svg2Xaml.SvgReader.Load(stream);

                        // Walks every child of the grid. Children that are not Image controls,
                        // such as labels, are skipped.
                        foreach (var item in grdParadoxZones.Children)
                        {
                            if (item is Image)
                            {
                                // Each image has its own try, so a bad Tag or an index beyond the
                                // zone list only skips that image and logs the error; the
                                // remaining images are still updated.
                                try
                                {
                                    (item as Image).ToolTip = selectedRadio.ParadoxCentral.Zones[Convert.ToInt32((item as Image).Tag)].HintStatus;
                                    // The Tag is converted with Convert.ToInt32, so a Tag of the
                                    // string "3" selects Zones[3], and a null Tag selects
                                    // Zones[0]. An index past the end of the list throws, and that
                                    // image is left as it was.
                                    ZoneStatus status = selectedRadio.ParadoxCentral.Zones[Convert.ToInt32((item as Image).Tag)].Status;
                                    // Chooses one of the eight preloaded images by exact status.
                                    // Every other value, NotRead included, reaches the final else
                                    // and shows lblNotRead. The same DrawingImage instance is
                                    // shared by all images with the same status.
                                    if (status == ZoneStatus.Opened)
                                        (item as Image).Source = lblOpened;
                                    else if (status == ZoneStatus.OpenedTriggered)
                                        (item as Image).Source = lblOpenedTriggered;
                                    else if (status == ZoneStatus.OpenedBypassed)
                                        (item as Image).Source = lblOpenedBypassed;
                                    else if (status == ZoneStatus.OpenedTriggeredBypassed)
                                        (item as Image).Source = lblOpenedTriggeredBypassed;
                                    else if (status == ZoneStatus.Closed)
                                        (item as Image).Source = lblClosed;
                                    else if (status == ZoneStatus.ClosedTriggered)
                                        (item as Image).Source = lblClosedTriggered;
                                    else if (status == ZoneStatus.ClosedBypassed)
                                        (item as Image).Source = lblClosedBypassed;
                                    else if (status == ZoneStatus.ClosedTriggeredBypassed)
                                        (item as Image).Source = lblClosedTriggeredBypassed;
                                    else
                                        (item as Image).Source = lblNotRead;
                                }
                                catch (Exception ex)
                                {
                                    // Reports through the shared app event source. The message
                                    // carries currentIcon, which here is the last path assigned in
                                    // the loading block, plus the exception text.
                                    Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Paradox images " + currentIcon + " " + ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when no zone has been read. Only the not-read icon is loaded,
                        // and every image gets it together with the localized HintNotReaded
                        // tooltip, whatever its Tag.
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneNotRead.svg");
                        DrawingImage lblNotRead;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblNotRead = Svg2Xaml.SvgReader.Load(stream);
                        // The Tag is not read in this branch, so images whose Tag would be invalid
                        // are still updated.
                        foreach (var item in grdParadoxZones.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = AlarmeMesh.Properties.Resources.HintNotReaded;
                                    (item as Image).Source = lblNotRead;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Paradox images " + currentIcon + " " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the Paradox PGM grid. It does not replace each image's Source. Instead it
        /// recolours the first shape inside the image's existing drawing, so the grid images must
        /// already hold a DrawingImage with the nesting used below.
        /// </summary>
        private void updateParadoxPGMs()
        {
            if (selectedRadio != null)
            {
                if (selectedRadio.ParadoxCentral != null)
                {
                    // As with zones, one read PGM is enough to switch every image to its own
                    // colour and hint taken from the PGM list.
                    if (selectedRadio.ParadoxCentral.PGMs.Exists(x => x.Status != PGMStatus.NotRead))
                    {
                        foreach (var item in grdParadoxPGMs.Children)
                        {
                            if (item is Image)
                            {
                                // Drills from the image's DrawingImage into its root DrawingGroup,
                                // then the first child group, then that group's first
                                // GeometryDrawing, and sets that drawing's Brush to the PGM's
                                // ColorStatus. If any step is not of the expected type, the
                                // as-cast yields null and the resulting exception is caught below.
                                // The same happens for a bad Tag index. If several images share
                                // one drawing, recolouring it changes all of them.
                                try
                                {
                                    (item as Image).ToolTip = selectedRadio.ParadoxCentral.PGMs[Convert.ToInt32((item as Image).Tag)].HintStatus;
                                    (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = selectedRadio.ParadoxCentral.PGMs[Convert.ToInt32((item as Image).Tag)].ColorStatus;
                                }
                                catch (Exception ex)
                                {
                                    // Logged as a visual component error with only the exception
                                    // message; no icon path is involved for PGMs.
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No PGM has been read: every PGM image gets the not-read hint and its
                        // first shape is painted with Brushes.Gray, using the same drawing path as
                        // above.
                        foreach (var item in grdParadoxPGMs.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = AlarmeMesh.Properties.Resources.HintNotReaded;
                                    (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = Brushes.Gray;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the three Compatec panels, but only while the Compatec tab is the selected tab
        /// of tabControlMesh. When another tab is shown, nothing on the Compatec tab changes until
        /// a later call runs while it is selected.
        /// </summary>
        private void updateCompatec()
        {
            // Compares the selected item by reference with the tabCompatec control itself.
            if (tabControlMesh.SelectedItem == tabCompatec)
            {
                updateCompatecPGMs();
                updateCompatecPartitions();
                updateCompatecZones();
            }
        }

        /// <summary>
        /// Updates grdCompatecPartitions from selectedRadio.CompatecCentral.Partitions. Each
        /// Image's Tag is an index into that list. It returns with no change when there is no radio
        /// or no Compatec central.
        /// </summary>
        private void updateCompatecPartitions()
        {
            string iconsPath = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");
            if (selectedRadio != null)
            {
                if (selectedRadio.CompatecCentral != null)
                {
                    // The per-partition icons are used once any partition has a status other than
                    // PartitionStatus.NotRead; otherwise every image gets the LED not-read icon.
                    if (selectedRadio.CompatecCentral.Partitions.Exists(x => x.Status != PartitionStatus.NotRead))
                    {
                        // Loads eleven partition icons, Partition0.svg to Partition10.svg, and
                        // three LED icons, each freshly from disk. Unlike the zone methods, the
                        // path is combined inline, so no path variable is kept for the error log.
                        // A missing file throws out of the method, because these loads are outside
                        // the per-image try.
                        DrawingImage lblSetOff;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition0.svg"), FileMode.Open, FileAccess.Read))
                            lblSetOff = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSet3;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition1.svg"), FileMode.Open, FileAccess.Read))
                            lblSet3 = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetIn;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition2.svg"), FileMode.Open, FileAccess.Read))
                            lblSetIn = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetOut;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition3.svg"), FileMode.Open, FileAccess.Read))
                            lblSetOut = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetHome;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition4.svg"), FileMode.Open, FileAccess.Read))
                            lblSetHome = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetTotal;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition5.svg"), FileMode.Open, FileAccess.Read))
                            lblSetTotal = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetNight;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition6.svg"), FileMode.Open, FileAccess.Read))
                            lblSetNight = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetPerimeter;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition7.svg"), FileMode.Open, FileAccess.Read))
                            lblSetPerimeter = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblAlarmMemory;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition8.svg"), FileMode.Open, FileAccess.Read))
                            lblAlarmMemory = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblAlarmHappened;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition9.svg"), FileMode.Open, FileAccess.Read))
                            lblAlarmHappened = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblSetPartial;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "Partition10.svg"), FileMode.Open, FileAccess.Read))
                            lblSetPartial = Svg2Xaml.SvgReader.Load(stream);
                        // The LED icons let a partition slot show a plain on, off or not-read
                        // light instead of an arming picture.
                        DrawingImage lblLedOn;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "LedOn.svg"), FileMode.Open, FileAccess.Read))
                            lblLedOn = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblLedOff;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "LedOff.svg"), FileMode.Open, FileAccess.Read))
                            lblLedOff = Svg2Xaml.SvgReader.Load(stream);
                        DrawingImage lblLedNotRead;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "LedNotRead.svg"), FileMode.Open, FileAccess.Read))
                            lblLedNotRead = Svg2Xaml.SvgReader.Load(stream);

                        // Only Image children are updated; every other child of the grid is
                        // ignored.
                        foreach (var item in grdCompatecPartitions.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    // Looks the partition up once and reuses it for both the hint
                                    // and the status. For example, a Tag of 2 reads Partitions[2],
                                    // and an index outside the list is caught and logged below.
                                    Partition p = selectedRadio.CompatecCentral.Partitions[Convert.ToInt32((item as Image).Tag)];
                                    (item as Image).ToolTip = p.HintStatus;
                                    // Maps each status to its icon. SetTotalOut uses lblSet3, the
                                    // image loaded from Partition1.svg. There is no final else, so
                                    // a partition whose status matches none of these fourteen
                                    // values keeps the Source it already had, while its tooltip is
                                    // still updated.
                                    if (p.Status == PartitionStatus.SetOff)
                                        (item as Image).Source = lblSetOff;
                                    else if (p.Status == PartitionStatus.SetIn)
                                        (item as Image).Source = lblSetIn;
                                    else if (p.Status == PartitionStatus.SetOut)
                                        (item as Image).Source = lblSetOut;
                                    else if (p.Status == PartitionStatus.SetHome)
                                        (item as Image).Source = lblSetHome;
                                    else if (p.Status == PartitionStatus.SetTotal)
                                        (item as Image).Source = lblSetTotal;
                                    else if (p.Status == PartitionStatus.SetTotalOut)
                                        (item as Image).Source = lblSet3;
                                    else if (p.Status == PartitionStatus.SetNight)
                                        (item as Image).Source = lblSetNight;
                                    else if (p.Status == PartitionStatus.SetPerimeter)
                                        (item as Image).Source = lblSetPerimeter;
                                    else if (p.Status == PartitionStatus.AlarmMemory)
                                        (item as Image).Source = lblAlarmMemory;
                                    else if (p.Status == PartitionStatus.AlarmHappened)
                                        (item as Image).Source = lblAlarmHappened;
                                    else if (p.Status == PartitionStatus.LedOn)
                                        (item as Image).Source = lblLedOn;
                                    else if (p.Status == PartitionStatus.LedOff)
                                        (item as Image).Source = lblLedOff;
                                    else if (p.Status == PartitionStatus.SetPartial)
                                        (item as Image).Source = lblSetPartial;
                                    else if (p.Status == PartitionStatus.NotRead)
                                        (item as Image).Source = lblLedNotRead;
                                }
                                catch (Exception ex)
                                {
                                    // Failures for one image are logged with only the exception
                                    // message, and the loop goes on with the next image.
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No partition has been read: the LED not-read icon and the HintNotReaded
                        // text go on every image, with no Tag lookup.
                        DrawingImage lblLedNotRead;
                        using (var stream = new FileStream(Path.Combine(iconsPath, "LedNotRead.svg"), FileMode.Open, FileAccess.Read))
                            lblLedNotRead = Svg2Xaml.SvgReader.Load(stream);
                        foreach (var item in grdCompatecPartitions.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = AlarmeMesh.Properties.Resources.HintNotReaded;
                                    (item as Image).Source = lblLedNotRead;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates grdCompatecZones from selectedRadio.CompatecCentral.Zones. It mirrors
        /// updateParadoxZones, but also handles the extra ZoneStatus values that this grid shows
        /// with partition and LED pictures.
        /// </summary>
        private void updateCompatecZones()
        {
            string iconsPath = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");
            string currentIcon = "";
            if (selectedRadio != null)
            {
                if (selectedRadio.CompatecCentral != null)
                {
                    // One zone with a status other than NotRead is enough to use per-zone icons;
                    // unread zones then fall to the final else and get ZoneNotRead.svg.
                    if (selectedRadio.CompatecCentral.Zones.Exists(x => x.Status != ZoneStatus.NotRead))
                    {
                        currentIcon = System.IO.Path.Combine(iconsPath, "Zone2.svg");
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Zone1.svg");
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneNotRead.svg");
                        DrawingImage lblNotRead;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblNotRead = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpened.svg");
                        DrawingImage lblOpened;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpened = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedTriggered.svg");
                        DrawingImage lblOpenedTriggered;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedTriggered = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedBypassed.svg");
                        DrawingImage lblOpenedBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneOpenedTriggByp.svg");
                        DrawingImage lblOpenedTriggeredBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblOpenedTriggeredBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosed.svg");
                        DrawingImage lblClosed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedTriggered.svg");
                        DrawingImage lblClosedTriggered;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedTriggered = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedBypassed.svg");
                        DrawingImage lblClosedBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedBypassed = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "ZoneClosedTriggByp.svg");
                        DrawingImage lblClosedTriggeredBypassed;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblClosedTriggeredBypassed = Svg2Xaml.SvgReader.Load(stream);
                        // Some partition pictures are reused here for zone statuses, each read
                        // again from disk. Partition0 is used for SetOff, Partition1 for Set3,
                        // Partition2 for Set2, Partition6 for Set4 and Partition7 for Set5.
                        currentIcon = System.IO.Path.Combine(iconsPath, "Partition0.svg");
                        DrawingImage lblSetOff;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblSetOff = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Partition1.svg");
                        DrawingImage lblSet3;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblSet3 = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Partition2.svg");
                        DrawingImage lblSetIn;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblSetIn = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Partition6.svg");
                        DrawingImage lblSetNight;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblSetNight = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "Partition7.svg");
                        DrawingImage lblSetPerimeter;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblSetPerimeter = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "LedOn.svg");
                        DrawingImage lblLedOn;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblLedOn = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "LedOff.svg");
                        DrawingImage lblLedOff;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblLedOff = Svg2Xaml.SvgReader.Load(stream);
                        currentIcon = System.IO.Path.Combine(iconsPath, "LedNotRead.svg");
                        DrawingImage lblLedNotRead;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblLedNotRead = Svg2Xaml.SvgReader.Load(stream);

                        // The loop walks all children but touches only Image controls, one try per
                        // image.
                        foreach (var item in grdCompatecZones.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = selectedRadio.CompatecCentral.Zones[Convert.ToInt32((item as Image).Tag)].HintStatus;
                                    // The Tag-to-index conversion follows the same rule as the
                                    // Paradox zones: Convert.ToInt32 of the Tag, with null giving
                                    // index 0.
                                    ZoneStatus status = selectedRadio.CompatecCentral.Zones[Convert.ToInt32((item as Image).Tag)].Status;
                                    // The eight open and closed states come first, followed by the
                                    // partition-style and LED states. Any remaining value, NotRead
                                    // included, reaches the final else and shows the ZoneNotRead
                                    // image. LedNotRead has its own branch and shows the LED
                                    // not-read picture instead.
                                    if (status == ZoneStatus.Opened)
                                        (item as Image).Source = lblOpened;
                                    else if (status == ZoneStatus.OpenedTriggered)
                                        (item as Image).Source = lblOpenedTriggered;
                                    else if (status == ZoneStatus.OpenedBypassed)
                                        (item as Image).Source = lblOpenedBypassed;
                                    else if (status == ZoneStatus.OpenedTriggeredBypassed)
                                        (item as Image).Source = lblOpenedTriggeredBypassed;
                                    else if (status == ZoneStatus.Closed)
                                        (item as Image).Source = lblClosed;
                                    else if (status == ZoneStatus.ClosedTriggered)
                                        (item as Image).Source = lblClosedTriggered;
                                    else if (status == ZoneStatus.ClosedBypassed)
                                        (item as Image).Source = lblClosedBypassed;
                                    else if (status == ZoneStatus.ClosedTriggeredBypassed)
                                        (item as Image).Source = lblClosedTriggeredBypassed;
                                    else if (status == ZoneStatus.SetOff)
                                        (item as Image).Source = lblSetOff;
                                    else if (status == ZoneStatus.Set3)
                                        (item as Image).Source = lblSet3;
                                    else if (status == ZoneStatus.Set2)
                                        (item as Image).Source = lblSetIn;
                                    else if (status == ZoneStatus.Set4)
                                        (item as Image).Source = lblSetNight;
                                    else if (status == ZoneStatus.Set5)
                                        (item as Image).Source = lblSetPerimeter;
                                    else if (status == ZoneStatus.LedOff)
                                        (item as Image).Source = lblLedOff;
                                    else if (status == ZoneStatus.LedOn)
                                        (item as Image).Source = lblLedOn;
                                    else if (status == ZoneStatus.LedNotRead)
                                        (item as Image).Source = lblLedNotRead;
                                    else
                                        (item as Image).Source = lblNotRead;
                                }
                                catch (Exception ex)
                                {
                                    // The message names the Compatec images and the last icon path
                                    // assigned above, followed by the exception message.
                                    Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Compatec images " + currentIcon + " " + ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When no zone has been read, this grid shows LedNotRead.svg, whereas the
                        // Paradox zone grid uses ZoneNotRead.svg in the same situation.
                        currentIcon = System.IO.Path.Combine(iconsPath, "LedNotRead.svg");
                        DrawingImage lblNotRead;
                        using (var stream = new FileStream(currentIcon, FileMode.Open, FileAccess.Read))
                            lblNotRead = Svg2Xaml.SvgReader.Load(stream);
                        foreach (var item in grdCompatecZones.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = AlarmeMesh.Properties.Resources.HintNotReaded;
                                    (item as Image).Source = lblNotRead;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Compatec images " + currentIcon + " " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recolours the Compatec PGM images in place, like updateParadoxPGMs, using
        /// selectedRadio.CompatecCentral.PGMs. It returns with no change when no radio or no
        /// Compatec central is selected.
        /// </summary>
        private void updateCompatecPGMs()
        {
            if (selectedRadio != null)
            {
                if (selectedRadio.CompatecCentral != null)
                {
                    // Per-PGM colours and hints are applied once any PGM status differs from
                    // PGMStatus.NotRead; otherwise every image is greyed.
                    if (selectedRadio.CompatecCentral.PGMs.Exists(x => x.Status != PGMStatus.NotRead))
                    {
                        foreach (var item in grdCompatecPGMs.Children)
                        {
                            if (item is Image)
                            {
                                // The brush goes on the first GeometryDrawing of the first child
                                // group inside the image's DrawingImage. A Source with any other
                                // structure, or a Tag that is not a valid index, raises an
                                // exception that is logged below, and the image is left unchanged.
                                try
                                {
                                    (item as Image).ToolTip = selectedRadio.CompatecCentral.PGMs[Convert.ToInt32((item as Image).Tag)].HintStatus;
                                    (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = selectedRadio.CompatecCentral.PGMs[Convert.ToInt32((item as Image).Tag)].ColorStatus;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every Compatec PGM image gets the not-read hint and a gray fill,
                        // whatever its Tag.
                        foreach (var item in grdCompatecPGMs.Children)
                        {
                            if (item is Image)
                            {
                                try
                                {
                                    (item as Image).ToolTip = AlarmeMesh.Properties.Resources.HintNotReaded;
                                    (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = Brushes.Gray;
                                }
                                catch (Exception ex)
                                {
                                    Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the JFL panels, calling the PGM, partition and zone updates in that order, but
        /// only while tabJFL is the selected tab. It follows the same pattern as updateCompatec.
        /// </summary>
        private void updateJFL()
        {
            // Reference comparison against the JFL tab control; with any other tab selected, the
            // call does nothing.
            if (tabControlMesh.SelectedItem == tabJFL)
            {
                updateJFLPGMs();
                updateJFLPartitions();
                updateJFLZones();
            }
        }

        #endregion

    }
}
