/*
 * Context-menu and button handlers turn the right-clicked item number (ContextMenuItemNumber) into
 * commands for the alarm panel behind the selected radio, with one group of handlers per panel
 * protocol. Each handler calls the encoder for its panel: sendIntelbrasCommand and
 * sendRadioengeCommand here, or the Lorrevio, Compatec, JFL and Paradox builders in the other part
 * of the class. Several handlers pause 1.5 s after a set and then send a status read. The encoders
 * read the password straight from the panel's text box and pack it two digits per byte. They add a
 * checksum or CRC and hand the bytes to com.sendMessage, addressed by RadioID. sendCommand picks
 * the destination: master address 0, an explicit ID, or the selected radio.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using Common;
using Common.Communication;

namespace AlarmeMesh
{
    public partial class MainWindow : Window
    {        
        /// <summary>
        /// Switches a JFL PGM off by sending state byte 0 followed by the item number as the PGM.
        /// The command goes out only when the password check passes and the panel model is known. A
        /// PGM status read follows only when the panel's last message is the ACK text.
        /// </summary>
        private void ctxJFLPGMOff_Click(object sender, RoutedEventArgs e)
        {
            txbJFLStatus.Text = " ";
            if (!JFLVerificaSenha())
                return;

            // The model query is tried at most twice; if JFLModelo is still null after both
            // attempts, nothing is sent and the handler returns without a message.
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();
            if (selectedRadio.JFLCentral.JFLModelo == null)
                cmdJFLModeloGet();

            if (selectedRadio.JFLCentral.JFLModelo != null)
            {
                sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.PGMSwitch, 0, (byte?)ContextMenuItemNumber);
                // Pauses the calling thread 1.5 s between the set and the ACK check below, which
                // compares LastMessage as it stands after this pause.
                Thread.Sleep(1500);
                if (selectedRadio.JFLCentral.LastMessage == Properties.Resources.JFLReturnMessageACK)
                    sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PGMStatus);
            }
        }

        /// <summary>
        /// Ticks the one Compatec sector box that matches a 1-based sector: 1 ticks chbCompatecSet0
        /// and 6 ticks chbCompatecSet5. Any value outside 1-6 clears all six boxes.
        /// </summary>
        private void selectCompatecSector(int setor)
        {
            chbCompatecSet0.IsChecked = (setor == 0x01);
            chbCompatecSet1.IsChecked = (setor == 0x02);
            chbCompatecSet2.IsChecked = (setor == 0x03);
            chbCompatecSet3.IsChecked = (setor == 0x04);
            chbCompatecSet4.IsChecked = (setor == 0x05);
            chbCompatecSet5.IsChecked = (setor == 0x06);
        }
        /// <summary>
        /// Sends Compatec command 0x42 for one sector, with 0x08 in both of its slots for items 1-6
        /// and 0x80 for items 37-42, then reads the state back with a 0x42 get. Items outside those
        /// two ranges send nothing.
        /// </summary>
        private void ctxCompatecArmBypOn_Click(object sender, RoutedEventArgs e)
        {
            txbCompatecStatus.Text = " ";
            if ((ContextMenuItemNumber > 0) && (ContextMenuItemNumber < 7) || (ContextMenuItemNumber > 36) && (ContextMenuItemNumber < 43))
            {
                if ((ContextMenuItemNumber > 0) && (ContextMenuItemNumber < 7))
                {
                    // Turns the 1-based item into a one-bit sector mask: item 3 gives 1 << 2 =
                    // 0x04, which sendCompatecCommand_Set expands into payload indexes 7 and 19.
                    int setor = (1 << (ContextMenuItemNumber - 1));
                    sendCompatecCommand_Set(0x42, 0x08, 0x08, (byte?)setor);
                    selectCompatecSector(ContextMenuItemNumber);
                }
                else
                {
                    // Items 37-42 map onto the same six sectors: item 38 gives 1 << (38 - 36 - 1)
                    // = 0x02, and the sector boxes are updated with 38 - 36 = 2.
                    int setor = (1 << (ContextMenuItemNumber - 36 - 1));
                    sendCompatecCommand_Set(0x42, 0x80, 0x80, (byte?)setor);
                    selectCompatecSector(ContextMenuItemNumber-36);
                }
                Thread.Sleep(1500);
                sendCompatecCommand_Get(0x42);
            }
        }
        /// <summary>
        /// Same as ctxCompatecArmBypOn_Click except that the second value is 0x00. The sector's
        /// first slot is therefore cleared, while 0x08 or 0x80 still goes into its second slot.
        /// </summary>
        private void ctxCompatecDesBypOff_Click(object sender, RoutedEventArgs e)
        {
            txbCompatecStatus.Text = " ";
            if ((ContextMenuItemNumber > 0) && (ContextMenuItemNumber < 7) || (ContextMenuItemNumber > 36) && (ContextMenuItemNumber < 43))
            {
                if ((ContextMenuItemNumber > 0) && (ContextMenuItemNumber < 7))
                {
                    int setor = (1 << (ContextMenuItemNumber - 1));
                    sendCompatecCommand_Set(0x42, 0x08, 0x00, (byte?)setor);
                    selectCompatecSector(ContextMenuItemNumber);
                }
                else
                {
                    int setor = (1 << (ContextMenuItemNumber - 36 - 1));
                    sendCompatecCommand_Set(0x42, 0x80, 0x00, (byte?)setor);
                    selectCompatecSector(ContextMenuItemNumber - 36);
                }
                Thread.Sleep(1500);
                sendCompatecCommand_Get(0x42);
            }
        }
        /// <summary>
        /// Sends Compatec command 0x47 with the item number plus 4 (item 1 sends 0x05). No status
        /// read follows.
        /// </summary>
        private void ctxCompatecPGMOn_Click(object sender, RoutedEventArgs e)
        {
            txbCompatecStatus.Text = " ";
            sendCompatecCommand_Set(0x47, (byte?)(ContextMenuItemNumber - 1 + 5));
        }
        /// <summary>
        /// Ticks only the Radioenge partition whose Tag plus one equals the item number and builds
        /// an 8-bit mask from the eight boxes. It sends that mask with action byte 0x02 through
        /// sendLorrevioCommandSet, then polls status with 0x02/0x00.
        /// </summary>
        private void ctxRadioengeActivatePartition_Click(object sender, RoutedEventArgs e)
        {
            // Each box's Tag holds its 0-based partition index, so item 3 ticks the box tagged 2
            // and clears the other seven.
            chbRadPart0.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart0.Tag) + 1);
            chbRadPart1.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart1.Tag) + 1);
            chbRadPart2.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart2.Tag) + 1);
            chbRadPart3.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart3.Tag) + 1);
            chbRadPart4.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart4.Tag) + 1);
            chbRadPart5.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart5.Tag) + 1);
            chbRadPart6.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart6.Tag) + 1);
            chbRadPart7.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart7.Tag) + 1);
            // Box n contributes bit n, so with only the box tagged 2 ticked the mask is 0x04. A
            // null IsChecked counts as unticked.
            byte param0 = (byte)((chbRadPart0.IsChecked ?? false ? 1 : 0) |
                  (chbRadPart1.IsChecked ?? false ? 2 : 0) |
                  (chbRadPart2.IsChecked ?? false ? 4 : 0) |
                  (chbRadPart3.IsChecked ?? false ? 8 : 0) |
                  (chbRadPart4.IsChecked ?? false ? 16 : 0) |
                  (chbRadPart5.IsChecked ?? false ? 32 : 0) |
                  (chbRadPart6.IsChecked ?? false ? 64 : 0) |
                  (chbRadPart7.IsChecked ?? false ? 128 : 0));
            // The action byte goes in as param0 and the mask as param1. For 0x02/0x07 the builder
            // writes them as 0x00, mask, action byte, ahead of the password.
            sendLorrevioCommandSet(0x02, 0x07, 0x02, param0);

            Thread.Sleep(1500);
            sendRadioengeCommand(0x02, 0x00);
        }
        /// <summary>
        /// Same partition selection as the activate handler, with action byte 0x03. Here the status
        /// poll is sent only when LastMessage holds the success text after the 1.5 s pause.
        /// </summary>
        private void ctxRadioengeStayPartition_Click(object sender, RoutedEventArgs e)
        {
            chbRadPart0.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart0.Tag) + 1);
            chbRadPart1.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart1.Tag) + 1);
            chbRadPart2.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart2.Tag) + 1);
            chbRadPart3.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart3.Tag) + 1);
            chbRadPart4.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart4.Tag) + 1);
            chbRadPart5.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart5.Tag) + 1);
            chbRadPart6.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart6.Tag) + 1);
            chbRadPart7.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart7.Tag) + 1);
            byte param0 = (byte)((chbRadPart0.IsChecked ?? false ? 1 : 0) |
                  (chbRadPart1.IsChecked ?? false ? 2 : 0) |
                  (chbRadPart2.IsChecked ?? false ? 4 : 0) |
                  (chbRadPart3.IsChecked ?? false ? 8 : 0) |
                  (chbRadPart4.IsChecked ?? false ? 16 : 0) |
                  (chbRadPart5.IsChecked ?? false ? 32 : 0) |
                  (chbRadPart6.IsChecked ?? false ? 64 : 0) |
                  (chbRadPart7.IsChecked ?? false ? 128 : 0));
            sendLorrevioCommandSet(0x02, 0x07, 0x03, param0);

            Thread.Sleep(1500);
            if (selectedRadio.LorrevioCentral.LastMessage == "Último comando bem sucedido")
            {
                sendRadioengeCommand(0x02, 0x00);
                // Writes the success text back after the poll is sent, so LastMessage still holds
                // it when this handler returns.
                selectedRadio.LorrevioCentral.LastMessage = "Último comando bem sucedido";
            }
        }
 
        /// <summary>
        /// Same selection and mask as the activate handler, with action byte 0x04 and an
        /// unconditional status poll after 1.5 s.
        /// </summary>
        private void ctxRadioengeSleepPartition_Click(object sender, RoutedEventArgs e)
        {
            chbRadPart0.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart0.Tag) + 1);
            chbRadPart1.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart1.Tag) + 1);
            chbRadPart2.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart2.Tag) + 1);
            chbRadPart3.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart3.Tag) + 1);
            chbRadPart4.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart4.Tag) + 1);
            chbRadPart5.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart5.Tag) + 1);
            chbRadPart6.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart6.Tag) + 1);
            chbRadPart7.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart7.Tag) + 1);
            byte param0 = (byte)((chbRadPart0.IsChecked ?? false ? 1 : 0) |
                  (chbRadPart1.IsChecked ?? false ? 2 : 0) |
                  (chbRadPart2.IsChecked ?? false ? 4 : 0) |
                  (chbRadPart3.IsChecked ?? false ? 8 : 0) |
                  (chbRadPart4.IsChecked ?? false ? 16 : 0) |
                  (chbRadPart5.IsChecked ?? false ? 32 : 0) |
                  (chbRadPart6.IsChecked ?? false ? 64 : 0) |
                  (chbRadPart7.IsChecked ?? false ? 128 : 0));
            sendLorrevioCommandSet(0x02, 0x07, 0x04, param0);

            Thread.Sleep(1500);
            sendRadioengeCommand(0x02, 0x00);
        }

        /// <summary>
        /// Intelbras variant with only four partition boxes, giving a 4-bit mask (the box tagged 1
        /// gives 0x02). It is sent as command 0x02 with no password check and no follow-up read.
        /// </summary>
        private void ctxDeactivatePartition_Click(object sender, RoutedEventArgs e)
        {
            chbIntelPart0.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbIntelPart0.Tag) + 1);
            chbIntelPart1.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbIntelPart1.Tag) + 1);
            chbIntelPart2.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbIntelPart2.Tag) + 1);
            chbIntelPart3.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbIntelPart3.Tag) + 1);
            byte param0 = (byte)((chbIntelPart0.IsChecked ?? false ? 1 : 0) |
                  (chbIntelPart1.IsChecked ?? false ? 2 : 0) |
                  (chbIntelPart2.IsChecked ?? false ? 4 : 0) |
                  (chbIntelPart3.IsChecked ?? false ? 8 : 0));
            sendIntelbrasCommand(0x02, param0);
        }
        /// <summary>
        /// Radioenge deactivation uses action byte 0x05, with the same one-partition mask and
        /// unconditional status poll.
        /// </summary>
        private void ctxRadioengeDeactivatePartition_Click(object sender, RoutedEventArgs e)
        {
            chbRadPart0.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart0.Tag) + 1);
            chbRadPart1.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart1.Tag) + 1);
            chbRadPart2.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart2.Tag) + 1);
            chbRadPart3.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart3.Tag) + 1);
            chbRadPart4.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart4.Tag) + 1);
            chbRadPart5.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart5.Tag) + 1);
            chbRadPart6.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart6.Tag) + 1);
            chbRadPart7.IsChecked = (ContextMenuItemNumber == Convert.ToInt32(chbRadPart7.Tag) + 1);
            byte param0 = (byte)((chbRadPart0.IsChecked ?? false ? 1 : 0) |
            (chbRadPart1.IsChecked ?? false ? 2 : 0) |
            (chbRadPart2.IsChecked ?? false ? 4 : 0) |
            (chbRadPart3.IsChecked ?? false ? 8 : 0) |
            (chbRadPart4.IsChecked ?? false ? 16 : 0) |
            (chbRadPart5.IsChecked ?? false ? 32 : 0) |
            (chbRadPart6.IsChecked ?? false ? 64 : 0) |
            (chbRadPart7.IsChecked ?? false ? 128 : 0));
            sendLorrevioCommandSet(0x02, 0x07, 0x05, param0);

            Thread.Sleep(1500);
            sendRadioengeCommand(0x02, 0x00);
        }
        /// <summary>
        /// Sends Intelbras command 0x03 with the raw 1-based zone number.
        /// </summary>
        private void ctxDisableZone_Click(object sender, RoutedEventArgs e)
        {
            sendIntelbrasCommand(0x03, (byte?)ContextMenuItemNumber);
        }
        /// <summary>
        /// The zone is passed 1-based; sendLorrevioCommandSet subtracts one for 0x01/0x04, so item
        /// 5 goes out as 0x04.
        /// </summary>
        private void ctxRadioengeDisableZone_Click(object sender, RoutedEventArgs e)
        {
            sendLorrevioCommandSet(0x01, 0x04, (byte?)ContextMenuItemNumber);
        }
        /// <summary>
        /// Bypasses a Paradox zone with command 0x10 and the 0-based zone number (item minus one),
        /// after the 4-digit password check.
        /// </summary>
        private void ctxParadoxDisableZone_Click(object sender, RoutedEventArgs e)
        {
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }
            // Logs in, then logs in again if ParadoxUltimoLogin is still more than 55 s old. The
            // command is sent only while the last login is under 55 s old, so if neither login
            // refreshed the timestamp nothing is sent.
            cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55.0)
                cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55.0)
                sendParadoxCommand_Set(0x10, (byte)(ContextMenuItemNumber - 1));
        }
        
        /// <summary>
        /// The first overload sends to the selected radio, or to address 0 when master is set. The
        /// other two send to the given ID.
        /// </summary>
        private void sendCommand(PacketType command, bool master = false) => sendCommand(null, command, master);
        private void sendCommandQualiGW(PacketType command, uint gatewayID) => sendCommand(gatewayID, command, false);
        private void sendCommandChangeID(PacketType command, uint novoID) => sendCommand(novoID, command, false);
        /// <summary>
        /// Destination order is master (address 0) first, then an explicit radioID, then the
        /// selected radio. When none applies, nothing is sent.
        /// </summary>
        private void sendCommand(uint? radioID, PacketType command, bool master = false)
        {
            if (master)
            { com.sendMessage(0, command); return; }

            if (radioID.HasValue)
            { com.sendMessage(radioID.Value, command); return; }

            if (selectedRadio != null)
            {
                com.sendMessage(selectedRadio.RadioID, command);
            }
        }
        
        private void btnIntelBrasReadPGM_Click(object sender, RoutedEventArgs e)
        { sendIntelbrasCommand(0x08); }

        /// <summary>
        /// Intelbras command 0x09 takes the state (0x01 on, 0x00 off) followed by the 1-based PGM
        /// number.
        /// </summary>
        private void ctxIntelPGMOn_Click(object sender, RoutedEventArgs e)
        {
            sendIntelbrasCommand(0x09, 0x01, (byte?)ContextMenuItemNumber);
        }
        private void ctxIntelPGMOff_Click(object sender, RoutedEventArgs e)
        {
            sendIntelbrasCommand(0x09, 0x00, (byte?)ContextMenuItemNumber);
        }
        /// <summary>
        /// Resets the PGM status display before the password check, so it is cleared even when the
        /// password is rejected. It then reads PGM state with 0x0A/0x02.
        /// </summary>
        private void btnRadioengeReadPGM_Click(object sender, RoutedEventArgs e)
        {
            initializeRadioengeStatusPGMs();
            if (!lorrevioVerificaSenha())
                return;
            sendRadioengeCommand(0x0A, 0x02);
        }
        /// <summary>
        /// Passes state 0x01 and the 1-based PGM number. The builder writes the PGM as item minus
        /// one, then the state, then two zero bytes because the state is 1.
        /// </summary>
        private void ctxRadioengePGMOn_Click(object sender, RoutedEventArgs e)
        {
            if (!lorrevioVerificaSenha())
                return;
            sendLorrevioCommandSet(0x0A, 0x01, 0x01, (byte?)ContextMenuItemNumber);
        }
        /// <summary>
        /// State 0x00, so the builder adds no trailing zero bytes.
        /// </summary>
        private void ctxRadioengePGMOff_Click(object sender, RoutedEventArgs e)
        {
            if (!lorrevioVerificaSenha())
                return;
            sendLorrevioCommandSet(0x0A, 0x01, 0x00, (byte?)ContextMenuItemNumber);
        }
        /// <summary>
        /// Paradox PGM on uses command 0x32 (the off handler below uses 0x33) with the 0-based PGM
        /// number. It sits behind the same password check and 55 s login window as zone bypass.
        /// </summary>
        private void ctxParadoxPGMOn_Click(object sender, RoutedEventArgs e)
        {
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }
            cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55.0)
                cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55.0)
                sendParadoxCommand_Set(0x32, (byte)(ContextMenuItemNumber - 1));
        }
        private void ctxParadoxPGMOff_Click(object sender, RoutedEventArgs e)
        {
            if (!paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }
            cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55.0)
                cmdParadoxLogin();
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55.0)
                sendParadoxCommand_Set(0x33, (byte)(ContextMenuItemNumber - 1));
        }

        /// <summary>
        /// Fills a clone of the Intelbras template from body[1]: 0x01, data size, 0xE8, password
        /// bytes, command, optional params, then 0xFF minus the XOR checksum. The data size comes
        /// from Definitions.intelbrasPacketSize for the command.
        /// </summary>
        private void sendIntelbrasCommand(byte command, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte checksum = 0;
                byte dataSize = Common.Communication.Definitions.intelbrasPacketSize(command);
                PacketType msg = LorrevioProtocol.Intelbras.Clone();
                msg.resizeBody(dataSize + 4);
                int i = 1;
                msg.body[i++] = 0x01;
                msg.body[i++] = dataSize;
                msg.body[i++] = 0xE8;
                // The XOR starts from the size and 0xE8, so the leading 0x01 is not included.
                // Every byte written after this point is folded in.
                checksum = (byte)(dataSize ^ 0xE8);
                // A digit's low four bits are its value: '1' is shifted and cast to give 0x10, and
                // ORed with '2' gives 0x12. A '0' becomes nibble 0xA, so "1023" gives 0x1A, 0x23.
                // An unpaired final digit gets low nibble 0x0F.
                for (int j = 0; j < txbIntelbrasPassword.Text.Length; j += 2)
                {
                    byte vbyte;
                    if (txbIntelbrasPassword.Text[j] == '0')
                        vbyte = (byte)(10 << 4);
                    else
                        vbyte = (byte)((((byte)txbIntelbrasPassword.Text[j])) << 4);
                    if (j + 1 == txbIntelbrasPassword.Text.Length)
                        vbyte |= 0x0f;
                    else if (txbIntelbrasPassword.Text[j + 1] == '0')
                        vbyte |= 10;
                    else
                        vbyte |= (byte)((((byte)txbIntelbrasPassword.Text[j + 1])) & 0x0f);
                    msg.body[i++] = vbyte;
                    checksum ^= vbyte;
                }
                msg.body[i++] = command;
                checksum ^= command;
                // A param is written only when it is non-null, so a zero value still adds a byte
                // and changes the frame length.
                if (param0 != null)
                {
                    msg.body[i++] = param0 ?? 0;
                    checksum ^= (byte)(param0 ?? 0);
                }
                if (param1 != null)
                {
                    msg.body[i++] = param1 ?? 0;
                    checksum ^= (byte)(param1 ?? 0);
                }
                // Example: with data size 3, password bytes 0x12 0x34 and command 0x08, the XOR is
                // 0xC5, so 0x3A is written.
                msg.body[i++] = (byte)(0xFF - checksum);
                com.sendMessage(selectedRadio.RadioID, msg);
            }
        }
        
        /// <summary>
        /// Returns the nbyte-th pair of hex digits in senha, counting from 1: for "A1B2", nbyte 2
        /// gives 0xB2. When the string is too short for that pair, for example nbyte 3 here, the
        /// result is 0.
        /// </summary>
        private static byte RetornaByteSenhaRadioenge(int nbyte, string senha)
        {
            int vpos = nbyte * 2;
            if (senha.Length >= vpos)
                return Convert.ToByte(senha.Substring(vpos - 2, 2), 16);
            return 0;
        }
        
        //prepara o cabecalho do comando da Radioenge
        public static byte[] CmdCabecalhoRadioenge(int tampayload)
        {
            // Allocates two header bytes plus the payload and fills only the header (0xE4, 4);
            // callers copy the payload in from index 2.
            byte[] vbuf = new byte[tampayload + 2];
            vbuf[0] = 0xE4;
            vbuf[1] = 4;
            return vbuf;
        }

        //calcula o crc para a Radioenge
        private static int CalculaRadioengeCRC(byte[] inbuf, int tam)
        {
            // Processes bytes least significant bit first, starting at 0xC181. Each byte is XORed
            // into the low bits, then for each of its eight bits the value is shifted right and
            // XORed with CRC_POLY when the bit shifted out was 1. Callers keep only the low 16
            // bits.
            int carry, crc = 0xC181;
            int i;
            int j;

            for (j = 0; j < tam; j++)
            {
                crc ^= inbuf[j] & 0xff;
                for (i = 0; i < 8; i++)
                {
                    carry = crc;
                    crc >>= 1;
                    if ((carry & 1) == 1) crc ^= CRC_POLY;
                }
            }
            return crc;
        }

        /// <summary>
        /// Builds a Radioenge get frame: command, subcommand, length byte, password bytes and
        /// optional params, then the CRC low byte and high byte, behind the 0xE4, 4 header. The
        /// frame is copied into a clone of the Lorrevio template starting at body[0].
        /// </summary>
        private void sendRadioengeCommand(byte command, byte subcommand, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                selectedRadio.LorrevioCentral.Password = txbLorrevioPassword.Text; // Codec reads zones 65-128 with it
                byte[] LAWBuffer;
                List<byte> msgBody = new List<byte>();
                msgBody.Add(command);
                msgBody.Add(subcommand);
                msgBody.Add(0x00);
                // Same packing as the Intelbras encoder except that '0' stays nibble 0: "1234"
                // gives 0x12, 0x34 and "12345" gives 0x12, 0x34, 0x5F.
                for (int j = 0; j < txbLorrevioPassword.Text.Length; j += 2)
                {
                    byte vbyte;
                    if (txbLorrevioPassword.Text[j] == '0')
                        vbyte = (byte)(0x0 << 4);
                    else
                        vbyte = (byte)((((byte)txbLorrevioPassword.Text[j])) << 4);
                    if (j + 1 == txbLorrevioPassword.Text.Length)
                        vbyte |= 0x0f;
                    else if (txbLorrevioPassword.Text[j + 1] == '0')
                        vbyte |= 0x0;
                    else
                        vbyte |= (byte)((((byte)txbLorrevioPassword.Text[j + 1])) & 0x0f);
                    msgBody.Add(vbyte);
                }
                if (param0 != null)
                {
                    msgBody.Add(param0 ?? 0);
                }
                if (param1 != null)
                {
                    msgBody.Add(param1 ?? 0);
                }
                // The length counts every byte after the length byte itself: with "1234" and no
                // params the body is 02 00 02 12 34. It is set before the CRC so the CRC covers
                // it.
                msgBody[2] = (byte)(msgBody.Count - 3);

                // The CRC covers command through the last param and is appended low byte first.
                int vcrc = CalculaRadioengeCRC(msgBody.ToArray(), msgBody.Count);
                msgBody.Add((byte)(vcrc & 0xff));
                msgBody.Add((byte)((vcrc >> 8) & 0xff));

                LAWBuffer = new byte[msgBody.Count + 2];
                LAWBuffer[0] = 0xE4;
                LAWBuffer[1] = 4;

                // CmdCabecalhoRadioenge supplies the two header bytes and room for the body, which
                // is copied in from index 2.
                LAWBuffer = CmdCabecalhoRadioenge(msgBody.Count);
                Array.Copy(msgBody.ToArray(), 0, LAWBuffer, 2, msgBody.Count);
                Console.WriteLine("Enviado Get: =================> " + BitConverter.ToString(LAWBuffer).Replace("-", " "));

                PacketType msg = LorrevioProtocol.Lorrevio.Clone();

                // Copies the frame from index 0 into the template body, so the body must be at
                // least as long as the frame.
                for (int x = 0; x < LAWBuffer.Length; x++) msg.body[x] = LAWBuffer[x];

                com.sendMessage(selectedRadio.RadioID, msg);
            }
        }
    }
}
