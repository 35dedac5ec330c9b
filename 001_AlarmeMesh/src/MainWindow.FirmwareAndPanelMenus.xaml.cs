/*
 * Handles the main window's map context-menu clicks. Some clicks set up a firmware transfer
 * between mesh radios or send it start, check or cancel packets; others send partition, zone and
 * output commands to three kinds of alarm panel behind the selected radio. Picking a transfer
 * takes two clicks. The first click stores one end in RadioSendingFirmware or
 * RadioReceivingFirmware, and a later Send or Receive click fills the other end and sends the
 * start packet to the sender. Every radio lookup in selectedMasterRadio.Radios runs under
 * Utils._locker. Panel handlers take their target number from ContextMenuItemNumber, show it in
 * the panel's checkboxes or radio buttons, check the password and then call the panel's send
 * helper.
 */
using System;
using System.Linq;
using Common;
using Common.Communication;
using Common.Logs;
using Common.Mesh;
using System.Windows;
using System.Windows.Controls;

namespace AlarmeMesh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Firmware Control
        /// <summary>
        /// Shared body of the two firmware click handlers. sending is true for the normal menu and
        /// false for the inverted one, which swaps the end the clicked radio fills. It branches on
        /// the clicked MenuItem's header text: Cancel, Check, Send or Receive, or anything else as
        /// the first pick of a transfer.
        /// </summary>
        private void ContextMenuFirmware_Click(object sender, RoutedEventArgs e, bool sending)
        {
            // Declared outside the try so the catch can log its ID. Only the Cancel and Check
            // branches set it, so failures elsewhere log an empty radio ID, because concatenating
            // a null string adds nothing.
            Radio activeRadio = null;
            try
            {
                // lastRightClicked is nullable; a null or an ID of 0 ends the handler with nothing
                // sent.
                int clicked = lastRightClicked ?? 0;
                if (clicked == 0) return;
                // Headers are compared with the localized resource strings, so a branch only
                // matches when the menu header was set from the same resource. The Cancel branch
                // sends subcommand 3.
                if (String.Equals((sender as MenuItem).Header.ToString(), Properties.Resources.MapContextMenuFirmwareCancel))
                {
                    lock (Utils._locker)
                    {
                        // FirstOrDefault returns null when no radio has this ID; the status read
                        // below then throws and the catch logs it.
                        activeRadio = selectedMasterRadio.Radios.FirstOrDefault(x => x.RadioID == lastRightClicked);
                    }
                    // A Selected radio is addressed directly. An InProgress radio is replaced by
                    // its firmwareToFromID peer, and any other status clears activeRadio so
                    // nothing is sent.
                    if (activeRadio.firmwareUpdateStatus != FirmwareUpdateStatus.Selected)
                    {
                        if (activeRadio.firmwareUpdateStatus == FirmwareUpdateStatus.InProgress) activeRadio = activeRadio.firmwareToFromID;
                        else activeRadio = null;
                    }
                    if (activeRadio != null)
                    {
                        // Cloning leaves the shared UpdateFirmware template unchanged while this
                        // packet's body is edited.
                        PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                        // body[1] holds the subcommand: 3 here, 2 for Check and 1 for a transfer
                        // start.
                        packet.body[1] = 3;
                        // The 16-bit peer ID goes low byte first into body[2] and body[3]. Shift
                        // binds tighter than &, so ID 0x1234 gives 0x34 and then 0x12; bits above
                        // 16 are dropped.
                        packet.body[2] = (byte)(activeRadio.firmwareToFromID.RadioID & 0xFF);
                        packet.body[3] = (byte)(activeRadio.firmwareToFromID.RadioID >> 8 & 0xFF);
                        // The packet goes to activeRadio, which after the swap above may be the
                        // peer rather than the clicked radio.
                        sendCommand(activeRadio.RadioID, packet);
                    }
                    return;
                }
                // Same lookup, swap and packet layout as Cancel, with subcommand 2.
                if (String.Equals((sender as MenuItem).Header.ToString(), Properties.Resources.MapContextMenuFirmwareCheck))
                {
                    lock (Utils._locker)
                    {
                        activeRadio = selectedMasterRadio.Radios.FirstOrDefault(x => x.RadioID == lastRightClicked);
                    }
                    if (activeRadio.firmwareUpdateStatus != FirmwareUpdateStatus.Selected)
                    {
                        if (activeRadio.firmwareUpdateStatus == FirmwareUpdateStatus.InProgress) activeRadio = activeRadio.firmwareToFromID;
                        else activeRadio = null;
                    }
                    if (activeRadio != null)
                    {
                        PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                        packet.body[1] = 2;
                        packet.body[2] = (byte)(activeRadio.firmwareToFromID.RadioID & 0xFF);
                        packet.body[3] = (byte)(activeRadio.firmwareToFromID.RadioID >> 8 & 0xFF);
                        sendCommand(activeRadio.RadioID, packet);
                    }
                    return;
                }
                //
                // Inverting the sender and receiver.
                //
                if ((String.Equals((sender as MenuItem).Header.ToString(), Properties.Resources.MapContextMenuFirmwareReceive)) ||
                    (String.Equals((sender as MenuItem).Header.ToString(), Properties.Resources.MapContextMenuFirmwareSend)))
                {
                    int? rdID = lastRightClicked;
                    lock (Utils._locker)
                    {
                        // The clicked radio fills the end that the first pick left open: the
                        // receiver in normal mode, the sender in inverted mode. The other field
                        // keeps the radio stored by that earlier click.
                        if (sending)
                            RadioReceivingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == rdID).FirstOrDefault();
                        else
                            RadioSendingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == rdID).FirstOrDefault();
                    }
                    // If there was no earlier first pick, or its lookup found no radio, this click
                    // only stores its radio and nothing is sent.
                    if (RadioReceivingFirmware != null && RadioSendingFirmware != null)
                    {
                        // Compatibility is checked from the end chosen first: the sender in normal
                        // mode, the receiver in inverted mode. On failure nothing is sent and both
                        // fields keep their values.
                        if (sending ? RadioSendingFirmware.canSendFirmware(RadioReceivingFirmware) : RadioReceivingFirmware.canReceiveFirmware(RadioSendingFirmware))
                        {
                            // Start packet: subcommand 1 with the receiver's ID, low byte first,
                            // sent to the sending radio in either mode.
                            PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                            packet.body[1] = 1;
                            packet.body[2] = (byte)(RadioReceivingFirmware.RadioID & 0xFF);
                            packet.body[3] = (byte)(RadioReceivingFirmware.RadioID >> 8 & 0xFF);

                            sendCommand(RadioSendingFirmware.RadioID, packet);
                            // Called with false once the start packet is out, while the first pick
                            // below passes true.
                            SendingFirmwareControl(false, true);
                        }
                    }
                    return;
                }

                // Any other header is treated as the first pick of a transfer.
                clicked = lastRightClicked ?? 0;
                if (clicked == 0) return;
                // Switches the view to the firmware display before the pick is stored.
                rbtShowFirmware.IsChecked = true;
                lock (Utils._locker)
                {
                    // The first pick fills the opposite field from the second click: the sender in
                    // normal mode, the receiver in inverted mode. An ID with no matching radio
                    // stores null.
                    if (sending)
                        RadioSendingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == clicked).FirstOrDefault();
                    else
                        RadioReceivingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == clicked).FirstOrDefault();
                }
                // Passes true and the mode for the first pick. Compatible counterparts are then
                // requested from mc, with myMap, only when a radio was found.
                SendingFirmwareControl(true, sending);
                //
                // Inverting the sender and receiver.
                //
                if (sending && RadioSendingFirmware != null)
                    mc.getCompatibleRadiosToReceiveFirmware(RadioSendingFirmware, myMap);
                else if (!sending && RadioReceivingFirmware != null)
                    mc.getCompatibleRadiosToSendFirmware(RadioReceivingFirmware, myMap);
            }
            catch (Exception)
            {
                // Logs the failure and swallows it, so the menu click never throws to the caller.
                AppEventSource.Log.ErrorInMapOrData("ContextMenuFirmware_Click - radio: " + (activeRadio != null ? activeRadio.RadioID.ToString() : null));
            }
        }

        /// <summary>
        /// Normal mode: the first pick becomes the sender and the Send/Receive click the receiver.
        /// </summary>
        private void ContextMenuFirmware_Click(object sender, RoutedEventArgs e)
        {
            ContextMenuFirmware_Click(sender, e, true);
        }

        /// <summary>
        /// Inverted mode: the first pick becomes the receiver and the second click the sender.
        /// </summary>
        private void ContextMenuFirmwareInv_Click(object sender, RoutedEventArgs e)
        {
            ContextMenuFirmware_Click(sender, e, false);
        }

        /// <summary>
        /// Single-direction variant of the handler. It reads ctxFirmwareUpdate's header instead of
        /// the sender's, has no try/catch, and always stores the first pick as the sender.
        /// </summary>
        private void ContextMenuFirmware_ClickOLD(object sender, RoutedEventArgs e)
        {
            int clicked = lastRightClicked ?? 0;
            if (clicked != 0)
            {
                clicked = lastRightClicked ?? 0;
                if (clicked != 0)
                {
                    Radio activeRadio = null;
                    // Header as string yields null for a non-string header, so no branch matches
                    // and control falls through to the first-pick path.
                    if ((ctxFirmwareUpdate.Header as string) == Properties.Resources.MapContextMenuFirmwareCancel)
                    {
                        lock (Utils._locker)
                        {
                            // The status filter is part of the query here, so only a Selected
                            // radio matches and an InProgress one is not swapped to its peer.
                            activeRadio = selectedMasterRadio.Radios.Where(
                                                        x => x.RadioID == lastRightClicked
                                                        && x.firmwareUpdateStatus == FirmwareUpdateStatus.Selected
                                                    ).FirstOrDefault();
                        }
                        if (activeRadio != null)
                        {
                            PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                            packet.body[1] = 3;
                            packet.body[2] = (byte)(activeRadio.firmwareToFromID.RadioID & 0xFF);
                            packet.body[3] = (byte)(activeRadio.firmwareToFromID.RadioID >> 8 & 0xFF);
                            sendCommand(activeRadio.RadioID, packet);
                        }
                        return;
                    }
                    if ((ctxFirmwareUpdate.Header as string) == Properties.Resources.MapContextMenuFirmwareCheck)
                    {
                        lock (Utils._locker)
                        {
                            // Check matches only a radio whose status is InProgress.
                            activeRadio = selectedMasterRadio.Radios.Where(
                                                        x => x.RadioID == lastRightClicked
                                                        && x.firmwareUpdateStatus == FirmwareUpdateStatus.InProgress
                                                    ).FirstOrDefault();
                        }
                        if (activeRadio != null)
                        {
                            PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                            packet.body[1] = 2;
                            // Unlike the shared handler, this packet carries the clicked radio's
                            // own ID and goes to its firmwareToFromID peer.
                            packet.body[2] = (byte)(activeRadio.RadioID & 0xFF);
                            packet.body[3] = (byte)(activeRadio.RadioID >> 8 & 0xFF);
                            sendCommand(activeRadio.firmwareToFromID.RadioID, packet);
                        }
                        return;
                    }
                    if ((ctxFirmwareUpdate.Header as string) == Properties.Resources.MapContextMenuFirmwareReceive)
                    {
                        int? rdID = lastRightClicked;
                        lock (Utils._locker)
                        {
                            // Only the Receive header is handled here. The clicked radio becomes
                            // the receiver, and the sender must already have been stored by a
                            // first pick.
                            RadioReceivingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == rdID).FirstOrDefault();
                        }
                        if (RadioReceivingFirmware != null && RadioSendingFirmware.canSendFirmware(RadioReceivingFirmware))
                        {
                            PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();
                            packet.body[1] = 1;
                            packet.body[2] = (byte)(RadioReceivingFirmware.RadioID & 0xFF);
                            packet.body[3] = (byte)(RadioReceivingFirmware.RadioID >> 8 & 0xFF);

                            sendCommand(RadioSendingFirmware.RadioID, packet);
                            SendingFirmwareControl(false, true);
                        }
                        return;
                    }


                    clicked = lastRightClicked ?? 0;
                    if (clicked == 0) return;
                    rbtShowFirmware.IsChecked = true;
                    lock (Utils._locker)
                    {
                        // The first pick always stores the sender and then requests compatible
                        // receivers.
                        RadioSendingFirmware = selectedMasterRadio.Radios.Where(x => x.RadioID == clicked).FirstOrDefault();
                    }
                    SendingFirmwareControl(true, true);
                    if (RadioSendingFirmware != null)
                        mc.getCompatibleRadiosToReceiveFirmware(RadioSendingFirmware, myMap);
                }
            }
        }

        #endregion Firmware Control


        #region Intelbras
        private void ctxActivatePartition_Click(object sender, RoutedEventArgs e)
        {
            // Each checkbox Tag holds a zero-based index while ContextMenuItemNumber counts from
            // 1. The box whose Tag plus 1 equals the menu number is checked and the others are
            // cleared.
            chbIntelPart0.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbIntelPart0.Tag) + 1);
            chbIntelPart1.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbIntelPart1.Tag) + 1);
            chbIntelPart2.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbIntelPart2.Tag) + 1);
            chbIntelPart3.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbIntelPart3.Tag) + 1);

            // Checked boxes become bits 0 to 3. For example, menu number 3 with Tag 2 on box 2
            // leaves only that box checked, so part is 4.
            byte part = (byte)(
                        ((chbIntelPart0.IsChecked == true) ? 1 : 0) |
                        ((chbIntelPart1.IsChecked == true) ? 2 : 0) |
                        ((chbIntelPart2.IsChecked == true) ? 4 : 0) |
                        ((chbIntelPart3.IsChecked == true) ? 8 : 0)
                    );

            // Sends command 1 with the partition bitmask.
            sendIntelbrasCommand(1, part);
        }

        #endregion Intelbras

        #region Paradox

        /// <summary>
        /// The four partition handlers below share this sequence and differ only in the command
        /// code given to the Set helper: 4 here, 2 for stay, 3 for sleep and 5 for deactivate.
        /// </summary>
        private void ctxParadoxActivatePartition_Click(object sender, RoutedEventArgs e)
        {
            // Same Tag plus 1 mapping as above, over two partitions.
            chbParadoxPart0.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart0.Tag) + 1);
            chbParadoxPart1.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart1.Tag) + 1);

            // Clears the status line before the password check so an older message does not
            // linger.
            txbParadoxStatus.Text = " ";
            // On a failed password check the message is shown and nothing is sent, not even the
            // login.
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            // A login is always sent first.
            cmdParadoxLogin();


            // If selectedRadio's stored last-login time is more than 55 seconds old, one more
            // login is sent.
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                cmdParadoxLogin();
            }


            // The command goes out only when that timestamp is under 55 seconds old. At exactly 55
            // seconds neither this test nor the retry above matches, so nothing is sent.
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                // Partition code: both boxes checked gives 2, only box 1 gives 1, and box 0 alone
                // or no box gives 0.
                byte partition = 0;
                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                    partition = 2; //ambas as particoes
                else if (chbParadoxPart1.IsChecked == true)
                    partition = 1;

                sendParadoxCommand_Set(4, partition);
            }
        }

        /// <summary>
        /// Same sequence as the activate handler, with command code 2.
        /// </summary>
        private void ctxParadoxStayPartition_Click(object sender, RoutedEventArgs e)
        {
            chbParadoxPart0.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart0.Tag) + 1);
            chbParadoxPart1.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart1.Tag) + 1);

            txbParadoxStatus.Text = " ";
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            cmdParadoxLogin();


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                cmdParadoxLogin();
            }


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte partition = 0;
                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                    partition = 2; //ambas as particoes
                else if (chbParadoxPart1.IsChecked == true)
                    partition = 1;

                // Command code 2 with the partition code.
                sendParadoxCommand_Set(2, partition);
            }
        }

        /// <summary>
        /// Same sequence as the activate handler, with command code 3.
        /// </summary>
        private void ctxParadoxSleepPartition_Click(object sender, RoutedEventArgs e)
        {
            chbParadoxPart0.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart0.Tag) + 1);
            chbParadoxPart1.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart1.Tag) + 1);

            txbParadoxStatus.Text = " ";
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            cmdParadoxLogin();


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                cmdParadoxLogin();
            }


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte partition = 0;
                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                    partition = 2; //ambas as particoes
                else if (chbParadoxPart1.IsChecked == true)
                    partition = 1;

                // Command code 3 with the partition code.
                sendParadoxCommand_Set(3, partition);
            }
        }

        /// <summary>
        /// Same sequence as the activate handler, with command code 5.
        /// </summary>
        private void ctxParadoxDeactivatePartition_Click(object sender, RoutedEventArgs e)
        {
            chbParadoxPart0.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart0.Tag) + 1);
            chbParadoxPart1.IsChecked = ContextMenuItemNumber == (Convert.ToInt32(chbParadoxPart1.Tag) + 1);

            txbParadoxStatus.Text = " ";
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            cmdParadoxLogin();


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                cmdParadoxLogin();
            }


            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte partition = 0;
                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                    partition = 2; //ambas as particoes
                else if (chbParadoxPart1.IsChecked == true)
                    partition = 1;

                // Command code 5 with the partition code.
                sendParadoxCommand_Set(5, partition);
            }
        }
        #endregion Paradox

        #region Jfl
        /// <summary>
        /// Checks the radio button for a 1-based partition number: 1 to 16 select rdbJFLPart0 to
        /// rdbJFLPart15 and 99 selects rdbJFLPart99. Any other value changes nothing.
        /// </summary>
        private void selectJFLPartition(int part)
        {
            switch (part)
            {
                case 1:
                    rdbJFLPart0.IsChecked = true;
                    return;
                case 2:
                    rdbJFLPart1.IsChecked = true;
                    return;
                case 3:
                    rdbJFLPart2.IsChecked = true;
                    return;
                case 4:
                    rdbJFLPart3.IsChecked = true;
                    return;
                case 5:
                    rdbJFLPart4.IsChecked = true;
                    return;
                case 6:
                    rdbJFLPart5.IsChecked = true;
                    return;
                case 7:
                    rdbJFLPart6.IsChecked = true;
                    return;
                case 8:
                    rdbJFLPart7.IsChecked = true;
                    return;
                case 9:
                    rdbJFLPart8.IsChecked = true;
                    return;
                case 10:
                    rdbJFLPart9.IsChecked = true;
                    return;
                case 11:
                    rdbJFLPart10.IsChecked = true;
                    return;
                case 12:
                    rdbJFLPart11.IsChecked = true;
                    return;
                case 13:
                    rdbJFLPart12.IsChecked = true;
                    return;
                case 14:
                    rdbJFLPart13.IsChecked = true;
                    return;
                case 15:
                    rdbJFLPart14.IsChecked = true;
                    return;
                case 16:
                    rdbJFLPart15.IsChecked = true;
                    return;
                case 99:
                    rdbJFLPart99.IsChecked = true;
                    return;
            }
        }

        private void ctxJFLActivatePartition_Click(object sender, RoutedEventArgs e)
        {
            // The menu number is the partition, and 17 is mapped to 99 to match
            // selectJFLPartition's 99 case. The byte cast keeps only the low 8 bits.
            byte partition = (byte)ContextMenuItemNumber;
            if (partition == 17)
                partition = 99;
            txbJFLStatus.Text = " ";
            // A failed password check returns without writing any message here.
            if (!JFLVerificaSenha()) return;

            // The model is requested at most twice; if it is still unknown, no command is sent.
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo != null)
            {
                selectJFLPartition(partition);
                // Sends ActivatePartition with value 1; the deactivate handler sends the same
                // command with 0.
                sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.ActivatePartition, 1, partition);
                // Blocks the calling thread for 1500 ms before LastMessage is read.
                System.Threading.Thread.Sleep(1500);
                // Partition status is requested only when the last message equals the ACK resource
                // text; otherwise the handler ends without a refresh.
                if (selectedRadio.JFLCentral.LastMessage == Properties.Resources.JFLReturnMessageACK)
                {
                    //obter estado
                    sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PartitionStatus);
                }
            }
        }

        /// <summary>
        /// Mirrors the activate handler, including the 17-to-99 mapping, the wait and the status
        /// request on ACK.
        /// </summary>
        private void ctxJFLDeactivatePartition_Click(object sender, RoutedEventArgs e)
        {
            byte partition = (byte)ContextMenuItemNumber;
            if (partition == 17)
                partition = 99;
            txbJFLStatus.Text = " ";
            if (!JFLVerificaSenha()) return;

            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo != null)
            {
                selectJFLPartition(partition);
                // Value 0 on the same ActivatePartition command turns the partition off.
                sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.ActivatePartition, 0, partition);
                System.Threading.Thread.Sleep(1500);
                if (selectedRadio.JFLCentral.LastMessage == Properties.Resources.JFLReturnMessageACK)
                {
                    //obter estado
                    sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PartitionStatus);
                }
            }
        }

        private void ctxJFLDisableZone_Click(object sender, RoutedEventArgs e)
        {
            // The menu number is the zone, with no 17-to-99 mapping, and no wait or status refresh
            // follows the command.
            byte zone = (byte)ContextMenuItemNumber;
            txbJFLStatus.Text = " ";
            if (!JFLVerificaSenha()) return;

            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo != null)
            {
                sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.DisableZone, zone);
            }
        }

        private void ctxJFLPGMOn_Click(object sender, RoutedEventArgs e)
        {
            txbJFLStatus.Text = " ";
            if (!JFLVerificaSenha()) return;

            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo != null)
            {
                // PGMSwitch with value 1 and the menu number as the output. It is followed by the
                // same 1.5 s wait and ACK check as the partition handlers, here requesting
                // PGMStatus.
                sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.PGMSwitch, 1, (byte)ContextMenuItemNumber);
                System.Threading.Thread.Sleep(1500);
                if (selectedRadio.JFLCentral.LastMessage == Properties.Resources.JFLReturnMessageACK)
                {
                    //obter estado
                    sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PGMStatus);
                }
            }
        }
        #endregion
    }
}
