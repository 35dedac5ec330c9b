/*
 * Frame builders and password checks for the alarm-panel protocols, plus window handlers for radio
 * settings, options, help and the map. Each builder collects a payload in a List<byte>, adds the
 * panel's length and checksum or CRC, and prefixes a two- or four-byte header from its
 * CmdCabecalho helper. It then copies the bytes into a clone of the panel's PacketType template
 * and sends it to the selected radio by RadioID. The menu handlers run the password checks before
 * many of these builders, and the builders read the password text boxes directly without
 * validating them. The radio and option handlers broadcast an edit, then put the box back to the
 * value currently stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using Microsoft.Maps.MapControl.WPF;
using System.IO.Ports;
using System.Data;
using System.Xml.Serialization;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Microsoft.Win32;
using System.Timers;

using System.Diagnostics.Eventing;
using System.Text.RegularExpressions;

using Common.Mesh;
using Common.Communication;
using Common;
using System.Windows.Threading;
using System.Globalization;
using Syncfusion.Windows.Shared;

namespace AlarmeMesh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region LorrevioFunctions
        /// <summary>
        /// Builds a Radioenge set frame: command, subcommand, length byte, a command-specific
        /// layout around the packed password, and the CRC low and high bytes, behind 0xE4, 0x04.
        /// For 0x02/0x07, 0x00, param1 and param0 go before the password and 0x10 after it. For
        /// 0x01/0x04 the zone minus one goes before it, and for 0x0A/0x01 the PGM minus one and the
        /// state follow it.
        /// </summary>
        private void sendLorrevioCommandSet(byte command, byte subcommand, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                selectedRadio.LorrevioCentral.Password = txbLorrevioPassword.Text; // Codec reads zones 65-128 with it
                byte[] command_pkt;
                List<byte> list = new List<byte>();

                list.Add(command);
                list.Add(subcommand);
                list.Add(0); //Tamanho, atualizado posteriormente
                // Partition example: action 0x02, mask 0x04 and password "1234" give 02 07 06 00
                // 04 02 12 34 10 once the length byte is filled in.
                if ((command == 0x02) && (subcommand == 0x07))
                {
                    list.Add(0x00);
                    list.Add(param1 ?? 0);
                    list.Add(param0 ?? 0);
                }
                else if ((command == 0x01) && (subcommand == 0x04))
                {
                    // A null zone adds no byte; otherwise zone 1 becomes 0x00, and a zone of 0
                    // wraps to 0xFF through the byte cast.
                    int n = ((param0 ?? 0) - 1);
                    if (param0 != null) list.Add((byte)n);
                }

                // Two digits per byte, '0' as nibble 0, and an unpaired final digit padded with
                // 0x0F, the same as sendRadioengeCommand.
                for (int i = 0; i < txbLorrevioPassword.Text.Length; i += 2)
                {
                    byte b;
                    if (txbLorrevioPassword.Text[i] == '0')
                        b = 0;
                    else
                        b = (byte)(txbLorrevioPassword.Text[i] << 4);

                    if (i + 1 == txbLorrevioPassword.Text.Length)
                        b |= 0x0f;
                    else if (txbLorrevioPassword.Text[i + 1] == '0')
                        b |= 0;
                    else
                        b |= (byte)(txbLorrevioPassword.Text[i + 1] & 0x0f);

                    list.Add(b);
                }

                if ((command == 0x02) && (subcommand == 0x07))
                {
                    list.Add(0x10);
                }

                else if ((command == 0x0a) && (subcommand == 0x01))
                {
                    // PGM example: PGM 3 on with "1234" gives 0A 01 06 12 34 02 01 00 00. Off
                    // leaves out the two trailing zeros, and the length becomes 04.
                    int n = ((param1 ?? 0) - 1);
                    if (param1 != null) list.Add((byte)n);
                    if (param0 != null) list.Add(param0 ?? 0);
                    if ((param0 ?? 0) == 1)
                    {
                        list.Add(0);
                        list.Add(0);
                    }
                }



                // The length byte counts every byte after itself and is set before the CRC so the
                // CRC includes it. The 16-bit CRC is then appended low byte first.
                list[2] = (byte)(list.Count - 3);

                int crc = CalculaRadioengeCRC(list.ToArray(), list.Count);
                list.Add((byte)(crc & 0xFF));
                list.Add((byte)((crc >> 8) & 0xFF));
                command_pkt = new byte[list.Count + 2];
                command_pkt[0] = 0xe4;
                command_pkt[1] = 0x04;

                // The final packet is 2 header bytes plus the body and CRC, which is 13 bytes in
                // the PGM-on example.
                command_pkt = CmdCabecalhoRadioenge(list.Count);

                Array.Copy(list.ToArray(), 0, command_pkt, 2, list.Count);

                Console.WriteLine("Enviado SET: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Lorrevio.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        /// <summary>
        /// Accepts the Lorrevio password when the text before the first non-digit parses as an int
        /// and has 4 to 6 digits. "1234" and "123456" pass, while "123", "" and "12a34" fail, and
        /// anything after the first non-digit is not checked. On failure it clears LastMessage and
        /// shows the invalid-password resource with the current time.
        /// </summary>
        private bool lorrevioVerificaSenha()
        {
            string[] partes = Regex.Split(txbLorrevioPassword.Text, @"[^\d]");
            int i;
            if (int.TryParse(partes[0], out i))
            {
                if ((partes[0].Length < 4) || (partes[0].Length > 6))
                {
                    selectedRadio.LorrevioCentral.LastMessage = "";
                    txbLorrevioStatus.Text = Properties.Resources.ParadoxReturnSenhaInvalida;
                    txbLorrevioStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                    return false;
                }
            }
            else
            {
                selectedRadio.LorrevioCentral.LastMessage = "";
                txbLorrevioStatus.Text = Properties.Resources.ParadoxReturnSenhaInvalida;
                txbLorrevioStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                return false;
            }
            return true;
        }
        #endregion

        #region Paradox

        /// <summary>
        /// Sum of all bytes modulo 256; for 40 00 10 02 the result is 0x52.
        /// </summary>
        public static byte CalcChecksumParadox(byte[] packet)
        {
            int pktChecksum = 0;
            for (int i = 0; i < packet.Length; i++)
            {
                pktChecksum += packet[i];
            }
            return (byte)(pktChecksum % 256);
        }

        /// <summary>
        /// Four-byte header 0xE4, 0x03, payload length, 0x00, followed by room for the payload. A
        /// length above 255 is truncated by the byte cast.
        /// </summary>
        public static byte[] CmdCabecalhoParadox(int tampayload)
        {
            byte[] cabecalho = new byte[tampayload + 4];
            cabecalho[0] = 0xe4;
            cabecalho[1] = 0x03;
            cabecalho[2] = (byte)(tampayload);
            cabecalho[3] = 0x00;
            return cabecalho;
        }

        /// <summary>
        /// Requires exactly four digits before the first non-digit. sendParadoxCommand_Login reads
        /// characters 0-3 of the text box, and a pass here means those characters exist.
        /// </summary>
        private bool paradoxVerificaSenha()
        {
            string[] partes = Regex.Split(txbParadoxPassword.Text, @"[^\d]");
            int i;
            if (int.TryParse(partes[0], out i))
            {
                if (partes[0].Length != 4)
                {
                    txbParadoxStatus.Text = Properties.Resources.ParadoxReturnSenhaInvalida;
                    txbParadoxStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                    return false;
                }
            }
            else
            {
                txbParadoxStatus.Text = Properties.Resources.ParadoxReturnSenhaInvalida;
                txbParadoxStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Login Paradox
        /// </summary>
        private void sendParadoxCommand_Login()
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();

                list.Add(0x5f);
                list.Add(0x20);

                for (int i = 0; i < 4; i += 2)
                {
                    byte b;
                    // Digits map to nibbles by their low four bits, with '0' as 0. Exactly four
                    // characters are read, so there is no 0x0F padding here.
                    if (txbParadoxPassword.Text[i] == '0')
                        b = 0;
                    else
                        b = (byte)(txbParadoxPassword.Text[i] << 4);

                    if (txbParadoxPassword.Text[i + 1] == '0')
                        b |= 0;
                    else
                        b |= (byte)(txbParadoxPassword.Text[i + 1] & 0x0f);

                    list.Add(b);
                }

                // The checksum is computed before 0xFF 0x20 are appended, so those two bytes are
                // not part of it.
                byte crc = CalcChecksumParadox(list.ToArray());
                list.Add(0xff);
                list.Add(0x20);
                list.Add(crc);

                command_pkt = CmdCabecalhoParadox(list.Count);

                Array.Copy(list.ToArray(), 0, command_pkt, 4, list.Count);

                Console.WriteLine("Enviado Paradox Login: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Paradox.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet Paradox Login: =================> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        /// <summary>
        /// Enviar Comandos Paradox
        /// </summary>
        private void sendParadoxCommand_Get(byte command, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();


                list.Add(0x50);
                list.Add(0x00);
                list.Add(0x80);
                list.Add(command);

                byte crc = CalcChecksumParadox(list.ToArray());
                list.Add(0xff);
                list.Add(0x20);
                list.Add(crc);

                command_pkt = CmdCabecalhoParadox(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 4, list.Count());

                Console.WriteLine("Enviado Paradox Get: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Paradox.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet Paradox GET: ==========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        /// <summary>
        /// Enviar Comandos Set Paradox
        /// </summary>
        private void sendParadoxCommand_Set(byte command, byte param0, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();

                list.Add(0x40);
                list.Add(0x00);
                list.Add(command);
                list.Add(param0);

                byte crc = CalcChecksumParadox(list.ToArray());
                list.Add(0xff);
                list.Add(0x20);
                list.Add(crc);

                command_pkt = CmdCabecalhoParadox(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 4, list.Count());

                Console.WriteLine("Enviado Paradox Get: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Paradox.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet Paradox GET: ==========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }
        #endregion

        #region Compatec
        /// <summary>
        /// Header 0xE4, 0x02 plus room for the payload; CmdCabecalhoJFL produces the same two
        /// bytes.
        /// </summary>
        public static byte[] CmdCabecalhoCompatec(int tampayload)
        {
            byte[] cabecalho = new byte[tampayload + 2];
            cabecalho[0] = 0xe4;
            cabecalho[1] = 0x02;
            return cabecalho;
        }

        /// <summary>
        /// The get frame is only 0x02 and the command, with no length, password or checksum: a 0x42
        /// read goes out as E4 02 02 42.
        /// </summary>
        private void sendCompatecCommand_Get(byte command, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();


                list.Add(0x02);
                list.Add(command);   // Qualquer Comando Start,0xFF - 0x40, etc...

                command_pkt = CmdCabecalhoCompatec(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 2, list.Count());

                Console.WriteLine("Enviado Compatec Get: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Compatec.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet Compatec GET: ==========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        /// <summary>
        /// The set payload starts with its own length. Command 0x42 uses a fixed 26-byte payload.
        /// Any other command carries param0, preceded by an extra 0x00 when param0 is 0x00 or 0x3F.
        /// </summary>
        private void sendCompatecCommand_Set(byte command, byte? param0 = null, byte? param1 = null, byte? param2 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();


                list.Add(0x00); //Tamanho a ser atualizado
                list.Add(command);   // Qualquer Comando Start,0xFF - 0x40, etc...

                if (command == 0x42)
                {
                    // The 0x42 payload is length, command and 24 zero bytes forming two
                    // twelve-byte blocks (indexes 2-13 and 14-25), with two bytes per sector in
                    // each block.
                    for (int i = 0; i < 24; i++)
                        list.Add(0x00);
                    list[0] = 26; //tamanho

                    byte sectors = param2 ?? 0;
                    // For each of the six low bits set in param2, sector i gets param1 at index
                    // 3+2i and param0 at 15+2i. Mask 0x04 (i = 2) writes indexes 7 and 19, while
                    // higher bits and unselected sectors stay 0.
                    for (int i = 0; i < 6; i++)
                    {
                        if ((sectors & (1 << i)) != 0)
                        {
                            list[3 + (i * 2)] = (byte)(param1 ?? 0);
                            list[15 + (i * 2)] = (byte)(param0 ?? 0);
                        }
                    }
                }
                else
                {
                    // Examples: command 0x47 with param0 0x05 gives 03 47 05, and with param0 0x00
                    // or null it gives 04 47 00 00.
                    if ((param0 ?? 0) == 0x3f) list.Add(0x00);
                    if ((param0 ?? 0) == 0x00) list.Add(0x00);
                    list.Add(param0 ?? 0);
                    list[0] = (byte)list.Count();
                }
                command_pkt = CmdCabecalhoCompatec(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 2, list.Count());

                Console.WriteLine("Enviado Compatec SET: =================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.Compatec.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet Compatec SET: ==========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        #endregion

        #region JFL
        /// <summary>
        /// Same 4-to-6-digit rule as lorrevioVerificaSenha, reported through the JFL status boxes;
        /// LastMessage is left unchanged.
        /// </summary>
        private bool JFLVerificaSenha()
        {
            string[] partes = Regex.Split(txbJFLPassword.Text, @"[^\d]");
            int i;
            if (int.TryParse(partes[0], out i))
            {
                if ((partes[0].Length < 4) || (partes[0].Length > 6))
                {
                    txbJFLStatus.Text = Properties.Resources.JFLReturnSenhaInvalida;
                    txbJFLStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                    return false;
                }
            }
            else
            {
                txbJFLStatus.Text = Properties.Resources.JFLReturnSenhaInvalida;
                txbJFLStatusTime.Text = DateTime.Now.ToString("dd/MM HH:mm:ss");
                return false;
            }
            return true;
        }

        #region JFL Functions
        public static byte[] CmdCabecalhoJFL(int tampayload)
        {
            byte[] cabecalho = new byte[tampayload + 2];
            cabecalho[0] = 0xe4;
            cabecalho[1] = 0x02;
            return cabecalho;
        }

        /// <summary>
        /// Builds a JFL get frame: 0x05, command, packed password, then a one-byte additive
        /// checksum, behind the 0xE4, 0x02 header.
        /// </summary>
        private void sendJFLCommand_Get(byte command, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();


                list.Add(0x05);
                list.Add(command);   // Qualquer Comando Start,0xFF - 0x40, etc...

                for (int i = 0; i < txbJFLPassword.Text.Length; i += 2)
                {
                    byte b;
                    if (txbJFLPassword.Text[i] == '0')
                        b = 0;
                    else
                        b = (byte)(txbJFLPassword.Text[i] << 4);

                    if (i + 1 == txbJFLPassword.Text.Length)
                        b |= 0x0f;
                    else if (txbJFLPassword.Text[i + 1] == '0')
                        b |= 0;
                    else
                        b |= (byte)(txbJFLPassword.Text[i + 1] & 0x0f);

                    list.Add(b);
                }

                int crc = 0;
                // The sum covers every byte in the list except the last one and is cut to 8 bits:
                // for 05, cmd, 12, 34 it adds 05, cmd and 12.
                for (int i = 0; i < (list.Count - 1); i++)
                {
                    crc += list[i];
                }
                list.Add((byte)crc); //CRC

                command_pkt = CmdCabecalhoJFL(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 2, list.Count());

                Console.WriteLine("Enviado JFL Get: ================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.JFL.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet JFL GET: =========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }

        /// <summary>
        /// Builds a JFL set frame: a count byte, command, packed password and optional params, then
        /// the same kind of additive checksum and header as the get frame.
        /// </summary>
        private void sendJFLCommand_Set(byte command, byte? param0 = null, byte? param1 = null)
        {
            if (selectedRadio != null)
            {
                byte[] command_pkt;
                List<byte> list = new List<byte>();

                list.Add(0x07); //Tamanho a ser atualizado
                list.Add(command);   // Qualquer Comando SET

                for (int i = 0; i < txbJFLPassword.Text.Length; i += 2)
                {
                    byte b;
                    if (txbJFLPassword.Text[i] == '0')
                        b = 0;
                    else
                        b = (byte)(txbJFLPassword.Text[i] << 4);

                    if (i + 1 == txbJFLPassword.Text.Length)
                        b |= 0x0f;
                    else if (txbJFLPassword.Text[i + 1] == '0')
                        b |= 0;
                    else
                        b |= (byte)(txbJFLPassword.Text[i + 1] & 0x0f);

                    list.Add(b);
                }

                if (param0 != null) list.Add(param0 ?? 0);
                if (param1 != null) list.Add(param1 ?? 0);

                // The first byte becomes the number of bytes before the checksum. PGM 2 off with
                // "1234" gives 06, cmd, 12, 34, 00, 02, and the sum again leaves out that final
                // byte.
                list[0] = (byte)(list.Count());
                int crc = 0;
                for (int i = 0; i < (list.Count - 1); i++)
                {
                    crc += list[i];
                }
                list.Add((byte)crc); //CRC

                command_pkt = CmdCabecalhoJFL(list.Count());

                Array.Copy(list.ToArray(), 0, command_pkt, 2, list.Count());

                Console.WriteLine("Enviado JFL Set: ================> " + BitConverter.ToString(command_pkt).Replace("-", " "));

                PacketType pkt = LorrevioProtocol.JFL.Clone();
                for (int i = 0; i < command_pkt.Length; i++)
                    pkt.body[i] = command_pkt[i];
                Console.WriteLine("Enviado Packet JFL SET: =========> " + BitConverter.ToString(pkt.body).Replace("-", " "));
                com.sendMessage(selectedRadio.RadioID, pkt);
            }
        }
        #endregion

        #endregion


        #region Inicializacao
        /// <summary>
        /// Normalises a hex ID field to at least four upper-case digits, so "1b" becomes "001B".
        /// Every a, A, f or F becomes 'x', which hex parsing rejects, so such text lands in the
        /// catch and clears the field, as do null and other unparsable input. Values above 0xFFFF
        /// keep all their digits because X4 only sets a minimum width.
        /// </summary>
        private void MaskedTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string s = ((MaskedTextBox)e.OriginalSource).Value;
                if (s.Length < 1)
                {
                    ((MaskedTextBox)e.OriginalSource).Value = "";
                    return;
                }
                s = s.Replace('f', 'x');
                s = s.Replace('F', 'x');
                s = s.Replace('a', 'x');
                s = s.Replace('A', 'x');
                int id = int.Parse(s.ToUpper(), System.Globalization.NumberStyles.HexNumber);

                ((MaskedTextBox)e.OriginalSource).Value = id.ToString("X4");
            }
            catch
            {
                ((MaskedTextBox)e.OriginalSource).Value = "";
            };
        }

        /// <summary>
        /// Picks a help anchor from the selected top-level tab, or from the selected inner tab when
        /// the mesh tab is selected. It appends the anchor to the help base address, loads that in
        /// webHelp and switches to the help tab. If no listed tab matches, the base address is
        /// loaded without an anchor.
        /// </summary>
        private void btn_F1(object sender, RoutedEventArgs e)
        {
            string url = "";
            foreach (object item in tabControl.Items)
            {
                if (item is TabItem && ((TabItem)item).IsSelected)
                {
                    if (item == tabMeshNet)
                    {

                        foreach (object meshItem in tabControlMesh.Items)
                        {
                            if (meshItem is TabItem && ((TabItem)meshItem).IsSelected)
                            {
                                // continue only moves on to the next inner tab, and url keeps the
                                // last match found.
                                if (meshItem == tabMeshDetails) { url = "#tabMeshDetails"; continue; }
                                if (meshItem == tabDiagnostic) { url = "#tabDiagnostic"; continue; }
                                if (meshItem == tabHistory) { url = "#tabHistory"; continue; }
                                if (meshItem == tabIntelbras) { url = "#tabIntelbras"; continue; }
                                if (meshItem == tabParadox) { url = "#tabParadox"; continue; }
                                if (meshItem == tabJFL) { url = "#tabJFL"; continue; }
                                if (meshItem == tabCompatec) { url = "#tabCompatec"; continue; }
                                if (meshItem == tabLorrevio) { url = "#tabLorrevio"; continue; }
                                if (meshItem == tabPartition) { url = "#tabPartition"; continue; }
                                if (meshItem == tabPGM) { url = "#tabPGM"; continue; }

                            }
                        }

                        continue;
                    }
                    if (item == tabEvents) { url = "#tabEvents"; continue; }
                    if (item == tabHelp) { url = "#tabHelp"; continue; }
                    if (item == tabMain) { url = "#tabMain"; continue; }
                    if (item == tabOptions) { url = "#tabOptions"; continue; }
                    if (item == tabRadios) { url = "#tabRadios"; continue; }
                    if (item == tabRadioMaster) { url = "#tabRadioMaster"; continue; }
                }
            }
            string weburl = "http://help.netmanager.example/net_manager/1/0/" + url;
            webHelp.Source = new Uri(weburl);
            tabControl.SelectedItem = tabHelp;
        }
        #endregion

        #region Radios
        private void btnReceiveFakePackage_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Broadcasts the typed name for the selected radio, then shows selectedRadio.Name again,
        /// so the box keeps the stored name until that value changes. Errors are logged, not shown.
        /// </summary>
        private void txbRadioName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox && selectedRadio != null)
                {
                    string txt = (sender as TextBox).Text;
                    com.BroadcastRadioName((int)selectedRadio.RadioID, txt);
                    (sender as TextBox).Text = selectedRadio.Name;
                }
            }
            catch (Exception exc)
            {
                Common.Logs.AppEventSource.Log.OperationError("txbRadioName_LostFocus " + exc.Message + exc.InnerException?.Message);
            }
        }
        /// <summary>
        /// Broadcasts an ID change only for a number that no radio of the selected master already
        /// uses. Duplicate and non-numeric input are dropped without a message, and the box reverts
        /// to the current RadioID. Exceptions, such as from a null selection, are logged.
        /// </summary>
        private void txbRadioID_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                bool ok;
                int newID;
                ok = int.TryParse((sender as TextBox).Text, out newID);
                if (ok)
                {
                    var r = selectedMasterRadio.Radios.Where(x => x.RadioID == newID).ToList();
                    if (r.Count() == 0)
                    {
                        com.BroadcastRadioID((int)selectedRadio.RadioID, newID);
                    }
                }
                (sender as TextBox).Text = selectedRadio.RadioID.ToString();
            }
            catch (Exception exc)
            {
                Common.Logs.AppEventSource.Log.OperationError("txbRadioID_LostFocus " + exc.Message + exc.InnerException?.Message);
            }
        }

        private void cbxAntennaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Requires both added and removed items, so selecting into an empty box is not sent
            // and only a change from an earlier choice is broadcast. The value sent is the
            // KeyValuePair key.
            if ((com != null) && (com.isConnected) && (e.AddedItems.Count != 0) && (e.RemovedItems.Count != 0))
            {
                KeyValuePair<int, string> kv = (KeyValuePair<int, string>)cbxAntennaType.SelectedItem;
                com.BroadcastRadioAntenna((int)selectedRadio.RadioID, kv.Key);
            }
        }
        #endregion 

        #region Options
        /// <summary>
        /// Puts 1 in body[1] and the four MasterPartition entries in bytes 2-5 of a six-byte
        /// PartitionClientCode packet, then sends it to the master at address 0. body[0] keeps the
        /// template's value.
        /// </summary>
        private void btnSaveMasterPartition_Click(object sender, RoutedEventArgs e)
        {
            PacketType pkt = LorrevioProtocol.PartitionClientCode.Clone();
            pkt.resizeBody(6);
            pkt.body[1] = 1;
            pkt.body[2] = (byte)selectedMasterRadio.MasterPartition[0];
            pkt.body[3] = (byte)selectedMasterRadio.MasterPartition[1];
            pkt.body[4] = (byte)selectedMasterRadio.MasterPartition[2];
            pkt.body[5] = (byte)selectedMasterRadio.MasterPartition[3];
            this.sendCommand(pkt, true);
        }

        /// <summary>
        /// Sends the PartitionClientCode template unchanged to the master address.
        /// </summary>
        private void btnLoadMasterPartition_Click(object sender, RoutedEventArgs e)
        {
            this.sendCommand(LorrevioProtocol.PartitionClientCode, true);
        }
        /// <summary>
        /// The box is reset to the stored InterMessageInterval before the broadcast, so it shows
        /// the new value only once that stored value changes. Non-numeric input simply reverts.
        /// </summary>
        private void txbInterMessageInterval_LostFocus(object sender, RoutedEventArgs e)
        {
            int value = 0;
            bool ok = Int32.TryParse((sender as TextBox).Text, out value);
            txbInterMessageInterval.Text = selectedMasterRadio.InterMessageInterval.ToString();
            if (ok)
            {
                com.BroadcastInterMessageInterval(value);
            }
        }
        #endregion

        #region DataBinding

        private void gdcEvents_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region MapMethods

        private void chbShowNetworkOnMap_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateMapAndDisplay(-100);
        }

        /// <summary>
        /// Rescales latitudes and longitudes whose magnitude is above 1000 for the radios of the
        /// first master radio, and broadcasts only the radios that changed. i becomes the smallest
        /// power of ten (at least 10) with magnitude / i &lt;= 1, and the value becomes value / i *
        /// 100, which lands between 10 and 100 in magnitude. For example, -2345678 uses i = 10^7
        /// and becomes -23.45678.
        /// </summary>
        private void btnFixCoordinates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Radio r in mesh.MasterRadios.First().Radios)
                {
                    bool commit = false;
                    if (Math.Abs(r.Lat ?? 0) > 1000)
                    {
                        var absLat = Math.Abs(r.Lat ?? 0);
                        double i = 10;
                        while ((absLat / i) > 1)
                        {
                            i *= 10;
                        }
                        r.Lat = (r.Lat / i) * 100;
                        commit = true;
                    }
                    if (Math.Abs(r.Lon ?? 0) > 1000)
                    {
                        var absLon = Math.Abs(r.Lon ?? 0);
                        double i = 10;
                        while ((absLon / i) > 1)
                        {
                            i *= 10;
                        }
                        r.Lon = (r.Lon / i) * 100;
                        commit = true;
                    }
                    if (commit)
                    {
                        com.BroadcastRadioPosition((int)r.RadioID, r.Lat, r.Lon);
                    }
                }
            }
            catch (Exception exc)
            {
                Common.Logs.AppEventSource.Log.GlobalApplicationError("valueChangedUpdateMapAndDisplay" + exc.Message);
            };
            // Runs even after a logged exception, so the map shows any radios updated before the
            // failure.
            UpdateMapAndDisplay(-100);
        }
        #endregion
        private void TxbRadioLatMR_ValueChanging(object sender, Syncfusion.Windows.Shared.ValueChangingEventArgs e)
        {
        }

        private void TxbRadioLat_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
