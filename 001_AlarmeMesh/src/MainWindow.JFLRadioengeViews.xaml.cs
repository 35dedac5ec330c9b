/*
 * Refreshes the JFL and Lorrevio alarm-panel views of the selected radio. It draws each partition,
 * zone and PGM image from the status held in the radio's central object, and can put the whole
 * Lorrevio view back to a not-read state. Each update method tests whether any item of its kind
 * has a status other than NotRead. If one does, every Image in the matching grid is looked up by
 * its Tag as an index into the central's list and gets a status icon, or a color, and a tooltip;
 * if none does, every image gets the not-read look and a generic hint. Icons are SVG files read
 * from an Icons folder beside the executable and parsed with Svg2Xaml on every call, while PGM
 * images keep their drawing and only have it recolored. A failure on a single image is logged and
 * the loop moves on to the next image.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Mesh;

namespace AlarmeMesh
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Atualiza Status das partições
        /// </summary>
        private void updateJFLPartitions()
        {
            // Icons are found from the folder of the running process's main module, not from the
            // working directory, so they are located wherever the program is started from.
            string currentPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string ImgPath = Path.Combine(currentPath, "Icons");

            // Nothing is drawn when no radio is selected or the radio has no JFL central; in that
            // case the grid keeps whatever images it showed last.
            if (selectedRadio != null && selectedRadio.JFLCentral != null)
            {
                // One partition with a read status is enough to draw the whole grid status by
                // status. Only when every partition is NotRead, or the list is empty, does the
                // else branch paint all images as not read.
                if (selectedRadio.JFLCentral.Partitions.Exists(x => x.Status != Common.Mesh.PartitionStatus.NotRead))
                {
                    // All eleven partition icons are loaded once per call, and each DrawingImage
                    // is shared by every image that has that status. These reads sit outside the
                    // per-image try, so a missing or unparsable SVG file raises out of the method
                    // instead of being logged.
                    DrawingImage PartitionNotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition0.svg"))));
                    DrawingImage PartitionArmed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition1.svg"))));
                    DrawingImage PartitionBypass = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition2.svg"))));
                    DrawingImage PartitionTimerExit = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition3.svg"))));
                    DrawingImage PartitionNoDelayExit = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition4.svg"))));
                    DrawingImage PartitionTimerEntry = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition5.svg"))));
                    DrawingImage PartitionNoDelayEntry = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition6.svg"))));
                    DrawingImage PartitionTriggered = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition7.svg"))));
                    DrawingImage PartitionInvalidPassword = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition8.svg"))));
                    DrawingImage PartitionAlarm = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition9.svg"))));
                    DrawingImage PartitionVoid = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition10.svg"))));

                    // Children of the grid that are not Image controls are skipped by the type
                    // test below.
                    foreach (var item in grdJFLPartitions.Children)
                    {
                        if (item is Image)
                        {
                            try
                            {
                                // The image's Tag is converted to an int and used as the partition
                                // index; for example, Tag "3" selects Partitions[3]. A non-numeric
                                // Tag or an index past the end of the list throws, the catch below
                                // logs it, and that image is left unchanged.
                                Common.Mesh.Partition partition = selectedRadio.JFLCentral.Partitions[Convert.ToInt32((item as Image).Tag)];
                                (item as Image).ToolTip = partition.HintStatus;

                                // Each status maps to one icon file, Partition0 to Partition10 in
                                // branch order. A status outside these eleven matches no branch,
                                // so the image keeps its previous Source even though its tooltip
                                // above has already been updated.
                                if (partition.Status == Common.Mesh.PartitionStatus.NotRead)
                                {
                                    (item as Image).Source = PartitionNotRead;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.Armed)
                                {
                                    (item as Image).Source = PartitionArmed;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.Bypass)
                                {
                                    (item as Image).Source = PartitionBypass;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.TimerExit)
                                {
                                    (item as Image).Source = PartitionTimerExit;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.NoDelayExit)
                                {
                                    (item as Image).Source = PartitionNoDelayExit;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.TimerEntry)
                                {
                                    (item as Image).Source = PartitionTimerEntry;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.NoDelayEntry)
                                {
                                    (item as Image).Source = PartitionNoDelayEntry;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.Triggered)
                                {
                                    (item as Image).Source = PartitionTriggered;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.InvalidPassword)
                                {
                                    (item as Image).Source = PartitionInvalidPassword;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.Alarm)
                                {
                                    (item as Image).Source = PartitionAlarm;
                                }
                                else if (partition.Status == Common.Mesh.PartitionStatus.Void)
                                {
                                    (item as Image).Source = PartitionVoid;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are logged per image, so one bad Tag does not stop the
                                // remaining partitions from being drawn.
                                Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    // Only the not-read icon is needed here, and the generic hint resource
                    // replaces each partition's own tooltip.
                    DrawingImage PartitionNotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition0.svg"))));

                    foreach (var item in grdJFLPartitions.Children)
                    {
                        if (item is Image)
                        {
                            try
                            {
                                (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                                (item as Image).Source = PartitionNotRead;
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

        /// <summary>
        /// Atualiza Status das Zonas
        /// </summary>
        private void updateJFLZones()
        {
            // Uses the same icon folder lookup as the partition view.
            string currentPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string ImgPath = Path.Combine(currentPath, "Icons");
            // Holds the icon file most recently loaded and is included in the error log text.
            // While the loops below run, it names the last file loaded before them, not a file
            // tied to the failing image.
            string ImgJFLFile = "";

            if (selectedRadio != null && selectedRadio.JFLCentral != null)
            {
                // Any zone with a read status switches the whole zone grid to per-zone icons;
                // otherwise every zone is shown as not read.
                if (selectedRadio.JFLCentral.Zones.Exists(x => x.Status != Common.Mesh.ZoneStatus.NotRead))
                {
                    // All zone icons are read and parsed before the loop and outside any try, so a
                    // missing file ends the method with an exception.
                    ImgJFLFile = Path.Combine(ImgPath, "Zone2.svg");
                    DrawingImage ZoneOff = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "Zone1.svg");
                    DrawingImage ZoneOn = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneNotRead.svg");
                    DrawingImage ZoneNotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneOpened.svg");
                    DrawingImage ZoneOpened = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneOpenedTriggered.svg");
                    DrawingImage ZoneOpenedTriggered = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneOpenedBypassed.svg");
                    DrawingImage ZoneOpenedBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneOpenedTriggByp.svg");
                    DrawingImage ZoneOpenedTriggByp = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneClosed.svg");
                    DrawingImage ZoneClosed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneClosedTriggered.svg");
                    DrawingImage ZoneClosedTriggered = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneClosedBypassed.svg");
                    DrawingImage ZoneClosedBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    ImgJFLFile = Path.Combine(ImgPath, "ZoneClosedTriggByp.svg");
                    DrawingImage ZoneClosedTriggByp = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    foreach (var item in grdJFLZones.Children)
                    {
                        if (item is Image)
                        {
                            try
                            {
                                (item as Image).ToolTip = selectedRadio.JFLCentral.Zones[Convert.ToInt32((item as Image).Tag)].HintStatus;

                                // The zone is looked up by the same Tag index that was used for
                                // the tooltip; for example, Tag "12" reads Zones[12] for both the
                                // hint and the status.
                                Common.Mesh.ZoneStatus zoneStatus = (selectedRadio.JFLCentral.Zones[Convert.ToInt32((item as Image).Tag)]).Status;

                                // On statuses map to the Opened icons and Off statuses map to the
                                // Closed icons, each in plain, triggered, bypassed and
                                // triggered-plus-bypassed forms. Any other status, NotRead
                                // included, falls to the final else and shows ZoneNotRead.
                                if (zoneStatus == Common.Mesh.ZoneStatus.On)
                                {
                                    (item as Image).Source = ZoneOpened;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OnTriggered)
                                {
                                    (item as Image).Source = ZoneOpenedTriggered;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OnBypassed)
                                {
                                    (item as Image).Source = ZoneOpenedBypassed;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OnTriggBypassed)
                                {
                                    (item as Image).Source = ZoneOpenedTriggByp;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.Off)
                                {
                                    (item as Image).Source = ZoneClosed;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OffTriggered)
                                {
                                    (item as Image).Source = ZoneClosedTriggered;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OffBypassed)
                                {
                                    (item as Image).Source = ZoneClosedBypassed;
                                }
                                else if (zoneStatus == Common.Mesh.ZoneStatus.OffTriggBypassed)
                                {
                                    (item as Image).Source = ZoneClosedTriggByp;
                                }
                                else
                                {
                                    (item as Image).Source = ZoneNotRead;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Zone failures go through ErrorLoadingImage, not
                                // VisualComponentError. ImgJFLFile here holds
                                // ZoneClosedTriggByp.svg, the last file loaded before the loop.
                                Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading JFL images " + ImgJFLFile + " " + ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    // With no zone read yet, every zone image gets the not-read icon and the
                    // generic hint.
                    ImgJFLFile = Path.Combine(ImgPath, "ZoneNotRead.svg");
                    DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgJFLFile)));

                    foreach (var item in grdJFLZones.Children)
                    {
                        if (item is Image)
                        {
                            try
                            {
                                (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                                (item as Image).Source = NotRead;
                            }
                            catch (Exception ex)
                            {
                                Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading JFL images " + ImgJFLFile + " " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Atualiza Status das PGMs
        /// </summary>
        private void updateJFLPGMs()
        {
            // PGMs need no icon files, because the drawing already on each image is recolored in
            // place.
            if (selectedRadio != null && selectedRadio.JFLCentral != null)
            {
                // Any PGM with a read status switches the grid to per-PGM colors; otherwise every
                // PGM is painted gray.
                if (selectedRadio.JFLCentral.PGMs.Exists(x => x.Status != Common.Mesh.PGMStatus.NotRead))
                {
                    foreach (var item in grdJFLPGMs.Children)
                    {
                        if (item is Image)
                        {
                            // The brush of the first GeometryDrawing inside the first nested
                            // DrawingGroup of the image's current Source is replaced with the
                            // PGM's ColorStatus. The Source must therefore already hold a
                            // DrawingImage with that layout; any other shape makes a cast yield
                            // null and a NullReferenceException, which is logged, and the color
                            // stays unchanged. The Tag is used as the PGM index in the same way as
                            // for partitions.
                            try
                            {
                                (item as Image).ToolTip = selectedRadio.JFLCentral.PGMs[Convert.ToInt32((item as Image).Tag)].HintStatus;

                                (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = selectedRadio.JFLCentral.PGMs[Convert.ToInt32((item as Image).Tag)].ColorStatus;
                            }
                            catch (Exception ex)
                            {
                                // Logged per image so the other PGMs are still recolored.
                                Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in grdJFLPGMs.Children)
                    {
                        if (item is Image)
                        {
                            // Gray marks a PGM as not read, and it is reached through the same
                            // nested-drawing path as the colored branch.
                            try
                            {
                                (item as Image).ToolTip = Properties.Resources.HintNotReaded;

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

        /// <summary>
        /// Atualiza visual da central Radioenge
        /// </summary>
        private void updateRadioenge()
        {
            // Only when the Lorrevio tab is the selected tab are the Lorrevio PGM, partition and
            // zone views refreshed, in that order; otherwise the call does nothing.
            if (tabControlMesh.SelectedItem == tabLorrevio)
            {
                updateLorrevioPGMs();
                updateLorrevioPartitions();
                updateLorrevioZones();
            }
        }

        /// <summary>
        /// Puts the Lorrevio partition view into a waiting, not-read state. The central's last
        /// message is cleared, the status text shows the waiting label with the current time, the
        /// eight partition check boxes are unchecked, partitions 0 to 7 are marked NotRead, and
        /// every partition image is repainted. selectedRadio and its LorrevioCentral are used
        /// without a null check, so both must be set.
        /// </summary>
        private void initializeRadioengeStatusPartitions()
        {
            selectedRadio.LorrevioCentral.LastMessage = "";
            selectedRadio.LorrevioCentral.LastMessageReceived = DateTime.Now;

            txbLorrevioStatus.Text = Properties.Resources.LabelWaiting;
            // The format dd/MM HH:mm:ss shows day, month and 24-hour time, with no year, using the
            // cultureDateLorrevioCWR culture.
            txbLorrevioStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss", cultureDateLorrevioCWR);

            chbRadPart0.IsChecked = false;
            chbRadPart1.IsChecked = false;
            chbRadPart2.IsChecked = false;
            chbRadPart3.IsChecked = false;
            chbRadPart4.IsChecked = false;
            chbRadPart5.IsChecked = false;
            chbRadPart6.IsChecked = false;
            chbRadPart7.IsChecked = false;

            // Indexes 0 to 7 are written directly, so the Partitions list must hold at least eight
            // entries. This loop is outside any try, so a shorter list throws out of the method
            // before any image is repainted.
            for (int i = 0; i < 8; i++)
            {
                selectedRadio.LorrevioCentral.Partitions[i].Status = PartitionStatus.NotRead;
            }

            string currentPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string ImgPath = Path.Combine(currentPath, "Icons");

            // The data was reset above; here the images are switched to the not-read icon, which
            // is loaded once and shared by all of them.
            DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(Path.Combine(ImgPath, "Partition0.svg"))));

            foreach (var item in grdLorrevioPartitions.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                        (item as Image).Source = NotRead;
                    }
                    catch (Exception ex)
                    {
                        Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Zone counterpart of the partition reset: zones 0 to 127 are marked NotRead and every
        /// Lorrevio zone image gets the not-read icon. Unlike the partition and PGM resets, it
        /// stores the waiting label as the central's last message instead of an empty string.
        /// </summary>
        private void initializeRadioengeStatusZones()
        {
            selectedRadio.LorrevioCentral.LastMessage = Properties.Resources.LabelWaiting;
            selectedRadio.LorrevioCentral.LastMessageReceived = DateTime.Now;

            txbLorrevioStatus.Text = Properties.Resources.LabelWaiting;
            txbLorrevioStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss", cultureDateLorrevioCWR);

            // The loop has no guard, so the Zones list must hold at least 128 entries or the
            // exception leaves the method.
            for (int i = 0; i < 128; i++)
            {
                selectedRadio.LorrevioCentral.Zones[i].Status = ZoneStatus.NotRead;
            }
            string currentPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string ImgPath = Path.Combine(currentPath, "Icons");

            string ImgRadioengeFile = Path.Combine(ImgPath, "ZoneNotRead.svg");
            DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgRadioengeFile)));

            foreach (var item in grdLorrevioZones.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                        (item as Image).Source = NotRead;
                    }
                    catch (Exception ex)
                    {
                        // ImgRadioengeFile is ZoneNotRead.svg here, the only file this method
                        // loads.
                        Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Radioenge images " + ImgRadioengeFile + " " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// PGM reset: PGMs 0 to 3 are marked NotRead, and every image in the Lorrevio PGM grid is
        /// grayed through the same nested-drawing path that the update methods use. No icon files
        /// are read.
        /// </summary>
        private void initializeRadioengeStatusPGMs()
        {
            selectedRadio.LorrevioCentral.LastMessage = "";
            selectedRadio.LorrevioCentral.LastMessageReceived = DateTime.Now;

            txbLorrevioStatus.Text = Properties.Resources.LabelWaiting;
            txbLorrevioStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss", cultureDateLorrevioCWR);

            // The PGMs list must hold at least four entries, since this loop has no guard.
            for (int i = 0; i < 4; i++)
            {
                selectedRadio.LorrevioCentral.PGMs[i].Status = PGMStatus.NotRead;
            }

            foreach (var item in grdLorrevioPGMs.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                        (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = Brushes.Gray;
                    }
                    catch (Exception ex)
                    {
                        Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Full Lorrevio reset that covers partitions, zones and PGMs in one pass, but does not
        /// change the status text or the receive time. The data reset is skipped when
        /// LorrevioCentral is null, while the check boxes and images are still reset; selectedRadio
        /// itself must be non-null.
        /// </summary>
        private void initializeRadioengeStatus()
        {
            if (selectedRadio.LorrevioCentral != null)
            {
                for (int i = 0; i < 8; i++)
                {
                    selectedRadio.LorrevioCentral.Partitions[i].Status = PartitionStatus.NotRead;
                }
                for (int i = 0; i < 128; i++)
                {
                    selectedRadio.LorrevioCentral.Zones[i].Status = ZoneStatus.NotRead;
                }
                for (int i = 0; i < 4; i++)
                {
                    selectedRadio.LorrevioCentral.PGMs[i].Status = PGMStatus.NotRead;
                }
                selectedRadio.LorrevioCentral.LastMessage = "";
            }
            chbRadPart0.IsChecked = false;
            chbRadPart1.IsChecked = false;
            chbRadPart2.IsChecked = false;
            chbRadPart3.IsChecked = false;
            chbRadPart4.IsChecked = false;
            chbRadPart5.IsChecked = false;
            chbRadPart6.IsChecked = false;
            chbRadPart7.IsChecked = false;

            string currentPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string ImgPath = Path.Combine(currentPath, "Icons");

            // The partition icon and then the zone icon are loaded in turn into the same NotRead
            // variable, so the partition loop must finish before the zone icon replaces it.
            string ImgRadioengeFile = Path.Combine(ImgPath, "Partition0.svg");
            DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgRadioengeFile)));

            foreach (var item in grdLorrevioPartitions.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                        (item as Image).Source = NotRead;
                    }
                    catch (Exception ex)
                    {
                        Common.Logs.AppEventSource.Log.VisualComponentError(ex.Message);
                    }
                }
            }

            // The zone icon replaces the partition icon in NotRead, and from here on
            // ImgRadioengeFile names ZoneNotRead.svg in the zone error log.
            ImgRadioengeFile = Path.Combine(ImgPath, "ZoneNotRead.svg");
            NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(ImgRadioengeFile)));

            foreach (var item in grdLorrevioZones.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
                        (item as Image).Source = NotRead;
                    }
                    catch (Exception ex)
                    {
                        Common.Logs.AppEventSource.Log.ErrorLoadingImage("Error loading Radioenge images " + ImgRadioengeFile + " " + ex.Message);
                    }
                }
            }

            // PGM images keep their Source and are only recolored gray, through the same nested
            // DrawingGroup path used elsewhere.
            foreach (var item in grdLorrevioPGMs.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        (item as Image).ToolTip = Properties.Resources.HintNotReaded;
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
