/*
 * Handles the command buttons of the window's alarm-panel tabs by validating inputs, turning
 * checkbox states into bitmasks or small codes, and passing them to the send helpers for the
 * Compatec, Paradox, Intelbras and Lorrevio/Radioenge protocols. Several handlers send a set
 * command, pause 1500 ms, then send a read so the panel reports its new state. The Paradox
 * handlers share one rule through selectedRadio.ParadoxUltimoLogin: a login is sent when the last
 * one is more than 55 s old, and a command goes out only when it is less than 55 s old. The
 * remaining handlers build and save the per-partition client-code packet, send one packet to every
 * radio under selectedMasterRadio, start a discovery over an ID range, and export radio locations
 * to a CSV chosen in a save dialog.
 */
using System;
using System.Linq;
// *****WPF*****
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
// *****WPF*****
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Charts;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Interop;
using Syncfusion.Windows.Shared;
using Svg2Xaml.Svg;
using Newtonsoft.Json;
using Common;
using Common.Communication;
using Common.Logs;
using Common.Mesh;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;

namespace AlarmeMesh
{
    public partial class MainWindow : Window
    {
        void btnCompatecEnableBypass_Click(object sender, RoutedEventArgs e)
        {
            txbCompatecStatus.Text = " ";
            // Checkboxes chbCompatecSet0 to chbCompatecSet5 map to bits 0 to 5, so the mask ranges
            // from 0 to 0x3F; for example, Set0 and Set3 checked gives 0b001001 = 9.
            byte data = (byte)(((chbCompatecSet0.IsChecked == true) ? (1 << 0) : 0) | ((chbCompatecSet1.IsChecked == true) ? (1 << 1) : 0) | ((chbCompatecSet2.IsChecked == true) ? (1 << 2) : 0) | ((chbCompatecSet3.IsChecked == true) ? (1 << 3) : 0) | ((chbCompatecSet4.IsChecked == true) ? (1 << 4) : 0) | ((chbCompatecSet5.IsChecked == true) ? (1 << 5) : 0));

            // With no sector checked, the handler only shows a status message and sends nothing.
            if (data == 0)
            {
                txbCompatecStatus.Text = "Selecione um setor";
                return;
            }

            // The enable and disable handlers send the same command with the same mask and differ
            // only in the third argument, 0x8 here and 0x0 in the disable handler.
            this.sendCompatecCommand_Set(0x42, 0x8, 0x8, data);

            // Pauses before the follow-up read, which runs on the calling thread.
            Thread.Sleep(1500);

            this.sendCompatecCommand_Get(0x42);
        }
        void btnCompatecDisableBypass_Click(object sender, RoutedEventArgs e)
        {
            txbCompatecStatus.Text = " ";
            // Same sector mask as the enable handler, for example Set1 and Set2 checked gives 6.
            byte data = (byte)(((chbCompatecSet0.IsChecked == true) ? (1 << 0) : 0) | ((chbCompatecSet1.IsChecked == true) ? (1 << 1) : 0) | ((chbCompatecSet2.IsChecked == true) ? (1 << 2) : 0) | ((chbCompatecSet3.IsChecked == true) ? (1 << 3) : 0) | ((chbCompatecSet4.IsChecked == true) ? (1 << 4) : 0) | ((chbCompatecSet5.IsChecked == true) ? (1 << 5) : 0));

            if (data == 0)
            {
                txbCompatecStatus.Text = "Selecione um setor";
                return;
            }

            // The third argument is 0x0, where the enable handler passes 0x8.
            this.sendCompatecCommand_Set(0x42, 0x8, 0x0, data);

            Thread.Sleep(1500);

            this.sendCompatecCommand_Get(0x42);
        }

        /// <summary>
        /// Sends a login and waits 1500 ms only when the last login is more than 55 s old. This
        /// method only reads ParadoxUltimoLogin, so the callers' checks after it pass only once
        /// that timestamp has been refreshed to within the last 55 s.
        /// </summary>
        private void cmdParadoxLogin()
        {
            // Se faz mais de 55 segundos efetua o LOGIN no Paradox
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.sendParadoxCommand_Login();

                Thread.Sleep(1500);
            }
        }
        /// <summary>
        /// Requires a valid password, makes up to two login attempts, then either requests
        /// partition status with code 0x01 or shows the login-failure text stamped with local time.
        /// </summary>
        void btnParadoxRefreshPartition_Click(object sender, RoutedEventArgs e)
        {
            txbParadoxStatus.Text = " ";

            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                // Second attempt for when the first login did not bring the timestamp within 55 s.
                this.cmdParadoxLogin();
            }

            // The comparison here is strict (< 55) while the login triggers use > 55, so a
            // timestamp exactly 55.0 s old triggers no login and no command and reaches the
            // failure branch.
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                this.sendParadoxCommand_Get(0x01);
            }
            else
            {
                txbParadoxStatus.Text = Properties.Resources.ParadoxReturnFalhaLogin;
                txbParadoxStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
            }
        }
        /// <summary>
        /// Needs a valid password and at least one of the two partition checkboxes. If the login is
        /// still stale after two attempts, nothing is sent and the status is left as a blank,
        /// unlike the refresh handlers.
        /// </summary>
        void btnParadoxEnablePartition_Click(object sender, RoutedEventArgs e)
        {
            txbParadoxStatus.Text = " ";

            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            if (chbParadoxPart0.IsChecked == false && chbParadoxPart1.IsChecked == false)
            {
                txbParadoxStatus.Text = "Comando inválido.";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.cmdParadoxLogin();
            }

            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                // Partition code: both boxes checked gives 2, only Part1 gives 1, and only Part0
                // keeps the default 0.
                byte value = 0;

                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                {
                    value = 2;
                }
                else if (chbParadoxPart1.IsChecked == true)
                {
                    value = 1;
                }

                // The four Paradox partition handlers share this layout and differ only in the
                // first argument: 4 here, 3 for sleep, 2 for stay and 5 for disable.
                this.sendParadoxCommand_Set(4, value); // Arm Away
            }
        }
        /// <summary>
        /// Same checks and partition code as the other Paradox partition handlers, sending mode 3.
        /// </summary>
        void btnParadoxEnableSleepPartition_Click(object sender, RoutedEventArgs e)
        {
            txbParadoxStatus.Text = " ";

            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            if (chbParadoxPart0.IsChecked == false && chbParadoxPart1.IsChecked == false)
            {
                txbParadoxStatus.Text = "Comando inválido.";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.cmdParadoxLogin();
            }

            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte value = 0;

                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                {
                    value = 2;
                }
                else if (chbParadoxPart1.IsChecked == true)
                {
                    value = 1;
                }

                this.sendParadoxCommand_Set(3, value); // Arm Partiel B (Sleep)
            }
        }
        /// <summary>
        /// Same checks and partition code as the other Paradox partition handlers, sending mode 2.
        /// </summary>
        void btnParadoxEnableStayPartition_Click(object sender, RoutedEventArgs e)
        {
            txbParadoxStatus.Text = " ";

            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            if (chbParadoxPart0.IsChecked == false && chbParadoxPart1.IsChecked == false)
            {
                txbParadoxStatus.Text = "Comando inválido.";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.cmdParadoxLogin();
            }

            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte value = 0;

                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                {
                    value = 2;
                }
                else if (chbParadoxPart1.IsChecked == true)
                {
                    value = 1;
                }

                this.sendParadoxCommand_Set(2, value); // Arm Partiel A (Stay)
            }
        }
        /// <summary>
        /// The password check comes before the status is cleared, so a failed check replaces
        /// whatever status was shown. Once logged in, the handler requests code 0 and then code 2,
        /// with a 1500 ms pause between them.
        /// </summary>
        void btnParadoxRefreshZone_Click(object sender, RoutedEventArgs e)
        {
            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.cmdParadoxLogin();
            }

            // Cleared only after the login attempts.
            txbParadoxStatus.Text = " ";

            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                this.sendParadoxCommand_Get(0);

                Thread.Sleep(1500);

                this.sendParadoxCommand_Get(2);
            }
            else
            {
                txbParadoxStatus.Text = Properties.Resources.ParadoxReturnFalhaLogin;
                txbParadoxStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
            }
        }
        /// <summary>
        /// Same checks and partition code as the other Paradox partition handlers, sending mode 5.
        /// </summary>
        void btnParadoxDisablePartition_Click(object sender, RoutedEventArgs e)
        {
            txbParadoxStatus.Text = " ";

            if (!this.paradoxVerificaSenha())
            {
                txbParadoxStatus.Text = "Senha inválida (4 dígitos).";
                return;
            }

            if (chbParadoxPart0.IsChecked == false && chbParadoxPart1.IsChecked == false)
            {
                txbParadoxStatus.Text = "Comando inválido.";
                return;
            }

            this.cmdParadoxLogin();

            // Verifica se está logado
            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds > 55)
            {
                this.cmdParadoxLogin();
            }

            if ((DateTime.UtcNow - selectedRadio.ParadoxUltimoLogin).TotalSeconds < 55)
            {
                byte value = 0;

                if (chbParadoxPart0.IsChecked == true && chbParadoxPart1.IsChecked == true)
                {
                    value = 2;
                }
                else if (chbParadoxPart1.IsChecked == true)
                {
                    value = 1;
                }

                this.sendParadoxCommand_Set(5, value);
            }
        }
        /// <summary>
        /// Checkboxes chbIntelPart0 to chbIntelPart3 map to bits 0 to 3, so Part0 and Part2 checked
        /// give 5. There is no empty-selection check, so a mask of 0 is sent as it is.
        /// </summary>
        void btnEnablePartition_Click(object sender, RoutedEventArgs e)
        {
            byte partition = (byte)(((this.chbIntelPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbIntelPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbIntelPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbIntelPart3.IsChecked == true ? 1 : 0) << 3));

            this.sendIntelbrasCommand(1, partition);
        }

        /// <summary>
        /// On a failed password check this handler returns without setting any status text.
        /// Checkboxes chbRadPart0 to chbRadPart7 map to bits 0 to 7, so Part0 and Part7 checked
        /// give 0x81.
        /// </summary>
        void btnLorrevioEnablePartition_Click(object sender, RoutedEventArgs e)
        {
            if (!this.lorrevioVerificaSenha())
            {
                return;
            }

            byte partition = (byte)(((this.chbRadPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbRadPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbRadPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbRadPart3.IsChecked == true ? 1 : 0) << 3) | ((this.chbRadPart4.IsChecked == true ? 1 : 0) << 4) | ((this.chbRadPart5.IsChecked == true ? 1 : 0) << 5) | ((this.chbRadPart6.IsChecked == true ? 1 : 0) << 6) | ((this.chbRadPart7.IsChecked == true ? 1 : 0) << 7));

            // The four Lorrevio partition handlers send the same first two arguments and mask, and
            // differ only in the third argument, 0x02 to 0x05. After a 1500 ms pause each sends
            // sendRadioengeCommand(0x02, 0x00).
            this.sendLorrevioCommandSet(0x02, 0x07, 0x02, partition);
            Thread.Sleep(1500);
            this.sendRadioengeCommand(0x02, 0x00);
        }
        void btnLorrevioEnableStayPartition_Click(object sender, RoutedEventArgs e)
        {
            if (!this.lorrevioVerificaSenha())
            {
                return;
            }

            byte partition = (byte)(((this.chbRadPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbRadPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbRadPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbRadPart3.IsChecked == true ? 1 : 0) << 3) | ((this.chbRadPart4.IsChecked == true ? 1 : 0) << 4) | ((this.chbRadPart5.IsChecked == true ? 1 : 0) << 5) | ((this.chbRadPart6.IsChecked == true ? 1 : 0) << 6) | ((this.chbRadPart7.IsChecked == true ? 1 : 0) << 7));

            // Third argument 0x03, otherwise the same as the other Lorrevio partition handlers.
            this.sendLorrevioCommandSet(0x02, 0x07, 0x03, partition);
            Thread.Sleep(1500);
            this.sendRadioengeCommand(0x02, 0x00);

        }
        void btnLorrevioEnableSleepPartition_Click(object sender, RoutedEventArgs e)
        {
            if (!this.lorrevioVerificaSenha())
            {
                return;
            }

            byte partition = (byte)(((this.chbRadPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbRadPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbRadPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbRadPart3.IsChecked == true ? 1 : 0) << 3) | ((this.chbRadPart4.IsChecked == true ? 1 : 0) << 4) | ((this.chbRadPart5.IsChecked == true ? 1 : 0) << 5) | ((this.chbRadPart6.IsChecked == true ? 1 : 0) << 6) | ((this.chbRadPart7.IsChecked == true ? 1 : 0) << 7));

            // Third argument 0x04, otherwise the same as the other Lorrevio partition handlers.
            this.sendLorrevioCommandSet(0x02, 0x07, 0x04, partition);
            Thread.Sleep(1500);
            this.sendRadioengeCommand(0x02, 0x00);
        }
        void btnLorrevioDisablePartition_Click(object sender, RoutedEventArgs e)
        {
            if (!this.lorrevioVerificaSenha())
            {
                return;
            }

            byte partition = (byte)(((this.chbRadPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbRadPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbRadPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbRadPart3.IsChecked == true ? 1 : 0) << 3) | ((this.chbRadPart4.IsChecked == true ? 1 : 0) << 4) | ((this.chbRadPart5.IsChecked == true ? 1 : 0) << 5) | ((this.chbRadPart6.IsChecked == true ? 1 : 0) << 6) | ((this.chbRadPart7.IsChecked == true ? 1 : 0) << 7));

            // Third argument 0x05, otherwise the same as the other Lorrevio partition handlers.
            this.sendLorrevioCommandSet(0x02, 0x07, 0x05, partition);
            Thread.Sleep(1500);
            this.sendRadioengeCommand(0x02, 0x00);
        }

        /// <summary>
        /// Same four-bit mask as the enable handler, sent with command 2 instead of 1.
        /// </summary>
        void btnDisablePartition_Click(object sender, RoutedEventArgs e)
        {
            byte partition = (byte)(((this.chbIntelPart0.IsChecked == true ? 1 : 0) << 0) | ((this.chbIntelPart1.IsChecked == true ? 1 : 0) << 1) | ((this.chbIntelPart2.IsChecked == true ? 1 : 0) << 2) | ((this.chbIntelPart3.IsChecked == true ? 1 : 0) << 3));

            this.sendIntelbrasCommand(2, partition);
        }
        /// <summary>
        /// Command 0x06 is sent with no partition argument.
        /// </summary>
        void btnRefreshOpenZone_Click(object sender, RoutedEventArgs e)
        {
            this.sendIntelbrasCommand(0x06);
        }

        void btnLorrevioRefreshZone_Click(object sender, RoutedEventArgs e)
        {
            // Runs before the password check, so the zone display is reset even when the check
            // fails and nothing is sent.
            this.initializeRadioengeStatusZones();

            if (!this.lorrevioVerificaSenha())
            {
                return;
            }

            this.sendRadioengeCommand(0x01, 0x02);
        }


        /// <summary>
        /// Command 0x07 is sent with no partition argument.
        /// </summary>
        void btnRefreshTriggeredZone_Click(object sender, RoutedEventArgs e)
        {
            this.sendIntelbrasCommand(0x07);
        }
        void btnByPassOn_Click(object sender, RoutedEventArgs e)
        {
            // The byte edits below are applied to the object returned by Clone(), not to
            // LorrevioProtocol.BypassRelay itself.
            PacketType packet = LorrevioProtocol.BypassRelay.Clone();

            // Byte 1 is 0x03 here and 0x02 in the off handler; the time byte is handled the same
            // way in both.
            packet.body[1] = 0x03;

            int value = Utils.StrToIntDef(txbBypassTime.Value, 1);
            // Values outside 0 to 60 are replaced by 1, so an entry of 75 is sent as 1. The result
            // is written back so the box shows the value actually sent.
            if (value < 0 || value > 60)
            {
                value = 1;
            }

            txbBypassTime.Value = value.ToString();
            packet.body[2] = (byte)value;

            this.sendCommand(packet);
        }
        void btnByPassOff_Click(object sender, RoutedEventArgs e)
        {
            PacketType packet = LorrevioProtocol.BypassRelay.Clone();

            packet.body[1] = 0x02;

            int value = Utils.StrToIntDef(txbBypassTime.Value, 1);
            if (value < 0 || value > 60)
            {
                value = 1;
            }

            txbBypassTime.Value = value.ToString();
            packet.body[2] = (byte)value;

            this.sendCommand(packet);
        }
        void btnPulsePGM_Click(object sender, RoutedEventArgs e)
        {
            PacketType packet = LorrevioProtocol.PGMPulseRelay.Clone();

            packet.body[1] = 0x80;

            // Each combo index adds 50 to a base of 100, so index 0 gives 100 and index 3 gives
            // 250. With no selection (-1) the value is 50. The byte cast keeps only the low 8
            // bits, so the result has to stay at or below 255.
            int value = 100 + (cxbPulsePGMTime.SelectedIndex * 50);
            packet.body[2] = (byte)value;

            this.sendCommand(packet);
        }

        void btnRefreshClientCode_Click(object sender, RoutedEventArgs e)
        {
            // Sends the template packet itself; only the save handler clones and edits it.
            this.sendCommand(LorrevioProtocol.PartitionClientCode);
        }
        void btnSaveClientCode_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            int latestEvent = 0;
            byte[] clientCode = new byte[4];

            PacketType packet = LorrevioProtocol.PartitionClientCode.Clone();

            // Message type 86 or higher gets a 44-byte body with four extra event bytes; otherwise
            // the body is 40 bytes. Byte 1 is the flag, and 9 partitions of 4 bytes fill indices 2
            // to 37.
            if (selectedRadio.ClientCodeLastMessageType >= 86)
            {
                packet.resizeBody(44);
            }
            else
            {
                packet.resizeBody(40);
            }


            packet.body[1] = 0x01;
            i = 2;

            // Partition IDs 0 to 8 are written in order. A missing partition, or a code that is
            // null or shorter than 4 characters, is written as four zero bytes.
            for (int partition = 0; partition < 9; partition++)
            {
                if (selectedRadio.ClientCodePartitions.Where(x => x.PartitionID == partition).Count() == 0)
                {
                    clientCode[0] = clientCode[1] = clientCode[2] = clientCode[3] = 0;
                }
                else
                {
                    ClientCodePartition clientCodePartition = selectedRadio.ClientCodePartitions.Where(x => x.PartitionID == partition).First();

                    string code = clientCodePartition.ClientCode;
                    if (code == null || code == "" || code.Length < 4)
                    {
                        clientCode[0] = clientCode[1] = clientCode[2] = clientCode[3] = 0;
                    }
                    else
                    {
                        // Only the first 4 characters are used and each char is cast to a byte, so
                        // a code like "12345" is sent as '1','2','3','4'.
                        for (int j = 0; j < 4; j++)
                        {
                            clientCode[j] = (byte)code[j];
                        }
                    }

                    // Later partitions overwrite this value, so it ends up as the highest
                    // partition ID with EventsRadio set, or 0 if none has it.
                    if (clientCodePartition.EventsRadio)
                    {
                        latestEvent = partition;
                    }
                }

                packet.body[i++] = clientCode[0];
                packet.body[i++] = clientCode[1];
                packet.body[i++] = clientCode[2];
                packet.body[i++] = clientCode[3];
            }

            // A nonzero Communication changes the flag from 0x01 to 0x10 and appends two bytes at
            // indices 38 and 39, which exactly fills a 40-byte body.
            if (selectedRadio.Communication > 0)
            {
                packet.body[1] = 0x10;
                packet.body[i++] = (byte)selectedRadio.Communication;
                packet.body[i++] = (byte)latestEvent;
            }

            // The event words follow at the current index: indices 40 to 43 when the communication
            // bytes were written, or 38 to 41 when they were not.
            if (selectedRadio.ClientCodeLastMessageType >= 86)
            {
                int event2 = selectedRadio.ClientEventCodes.Where(x => x.ClientCodePartitionID == 1).FirstOrDefault().ClientCodePartitionEvent;
                int event3 = selectedRadio.ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault().ClientCodePartitionEvent;

                if (selectedRadio.ClientEventCodes.Where(x => x.ClientCodePartitionID == 1).FirstOrDefault().ClientCodePartEventInverted)
                {
                    // Bit 15 marks an inverted event; for example, 0x0123 becomes 0x8123.
                    event2 |= 0x8000;
                }
                if (selectedRadio.ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault().ClientCodePartEventInverted)
                {
                    event3 |= 0x8000;
                }

                // Each word is written low byte first, with partition ID 2's word before ID 1's;
                // 0x8123 goes out as 0x23, 0x81.
                packet.body[i++] = (byte)(event3 & 0xFF);
                packet.body[i++] = (byte)(event3 >> 8);

                packet.body[i++] = (byte)(event2 & 0xFF);
                packet.body[i++] = (byte)(event2 >> 8);
            }

            this.sendCommand(packet);
        }

        void btnDiscovery_Click(object sender, RoutedEventArgs e)
        {
            // Both IDs must be within 1 to 1000 and the start must not exceed the end. Text that
            // StrToIntDef turns into 0 fails this check.
            if (Utils.StrToIntDef(txbStartID.Text, 0) < 1 || Utils.StrToIntDef(txbStartID.Text, 0) > 1000 ||
                Utils.StrToIntDef(txbEndID.Text, 0) < 1 || Utils.StrToIntDef(txbEndID.Text, 0) > 1000 ||
                Utils.StrToIntDef(txbStartID.Text, 0) > Utils.StrToIntDef(txbEndID.Text, 0))
            {
                MessageBox.Show(Properties.Resources.ErrorInvalidIDRange, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.com.Discovery(Utils.StrToIntDef(txbStartID.Text, 0), Utils.StrToIntDef(txbEndID.Text, 0));
        }

        void btnBatchDetails_Click(object sender, RoutedEventArgs e)
        {
            this.sendBatchCommand(LorrevioProtocol.RemoteRead);
        }
        void btnBatchRSSI_Click(object sender, RoutedEventArgs e)
        {
            this.sendBatchCommand(LorrevioProtocol.RSSI);
        }
        void btnBatchNoise_Click(object sender, RoutedEventArgs e)
        {
            this.sendBatchCommand(LorrevioProtocol.Noise);
        }
        void btnBatchDiagnostic_Click(object sender, RoutedEventArgs e)
        {
            this.sendBatchCommand(LorrevioProtocol.Diagnostic);
        }
        /// <summary>
        /// The radio IDs are copied under Utils._locker and the sends happen after the lock is
        /// released, so sending never runs while holding the lock. The same packet object is passed
        /// for every radio.
        /// </summary>
        void sendBatchCommand(PacketType packet)
        {
            List<uint> radios = new List<uint>();

            lock (Utils._locker)
            {
                radios = selectedMasterRadio.Radios.Select(x => x.RadioID).ToList();
            }

            foreach (uint radioID in radios)
            {
                this.sendCommand(radioID, packet);
            }
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is cancelled or closed. The
        /// LabelCSVFiles text is prefixed to the filter whatever extension is passed.
        /// </summary>
        string dialogFileName(string fileName, string extension = ".csv", string filters = "(.csv)|*.csv")
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = fileName;
            dialog.DefaultExt = extension;
            dialog.Filter = Properties.Resources.LabelCSVFiles + filters;

            Nullable<bool> dialogResult = dialog.ShowDialog();

            if (dialogResult == true)
            {
                return dialog.FileName;
            }

            return null;
        }
        /// <summary>
        /// A cancelled dialog writes nothing. File.WriteAllText replaces an existing file at the
        /// chosen path.
        /// </summary>
        void exportFile(string fileName, string output, string extension = ".csv", string filters = "(.csv)|*.csv")
        {
            string path = this.dialogFileName(fileName, extension, filters);
            if (path == null)
            {
                return;
            }

            File.WriteAllText(path, output);
        }
        /// <summary>
        /// Writes one line per radio as ID;Account;Name;Lat;Lon with "\n" line endings. A null
        /// Account leaves its field empty, and Lat and Lon use the current culture's number format.
        /// Any exception is logged with its message only, and the user sees no error dialog.
        /// </summary>
        void btnExportLocations_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = "";

                // The radio list is read under the same Utils._locker that sendBatchCommand uses.
                lock (Utils._locker)
                {
                    foreach (Radio radio in selectedMasterRadio.Radios)
                    {
                        text += radio.RadioID.ToString() + ";" + radio.Account?.ToString() + ";" + radio.Name + ";" + radio.Lat.ToString() + ";" + radio.Lon.ToString() + "\n";
                    }
                }

                exportFile("localizacao_radios", text, ".csv", "(.csv)|*.csv");

            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Export Locations: " + ex.Message);
            }
        }
   }
}
