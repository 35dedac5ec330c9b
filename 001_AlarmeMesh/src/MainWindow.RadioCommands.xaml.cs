/*
 * Click handlers of the main window that turn button presses into commands for the mesh radios and
 * the alarm panels behind them, and move the map to a radio's position. Most handlers call
 * sendCommand with a LorrevioProtocol packet and a boolean flag. The flag is true in the handlers
 * whose names end in MR and in those that read selectedMasterRadio, and false in those that work
 * from selectedRadio. Write commands clone a template packet and fill its body from index 1
 * onward. The Install Center handlers use the panel-specific helpers sendIntelbrasCommand,
 * sendRadioengeCommand, sendJFLCommand_Get/Set and sendCompatecCommand_Get/Set. Several of them
 * send a set, pause the UI thread, and then send a read-back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Common;
using Common.Communication;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
using System.Collections.Concurrent;
namespace AlarmeMesh
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Location Functions
		/// <summary>
		/// One handler serves both location buttons, and the sender's Name picks the branch. If
		/// btnRadioLocationMR is pressed while selectedMasterRadio is null, control falls to the
		/// second branch and the map centers on selectedRadio instead.
		/// </summary>
		private void btnRadioLocation_Click(object sender, RoutedEventArgs e)
		{
			// The master-radio branch does not test Lat/Lon for null, so a missing coordinate
			// becomes 0. The selectedRadio branch requires both coordinates, so its "?? 0" never
			// applies.
			if (sender != null && (sender as Button).Name == "btnRadioLocationMR" && selectedMasterRadio != null && tabControl != null && myMap != null)
			{
				// Switches to the main tab before centering, so the map is visible at zoom level
				// 18.
				tabControl.SelectedValue = tabMain;
				myMap.SetView(new Location(selectedMasterRadio.Lat ?? 0, selectedMasterRadio.Lon ?? 0), 18);
			}
			else if (selectedRadio != null && selectedRadio.Lat != null && selectedRadio.Lon != null && tabControl != null && myMap != null)
			{
				tabControl.SelectedValue = tabMain;
				myMap.SetView(new Location((selectedRadio.Lat ?? 0), (selectedRadio.Lon ?? 0)), 18);
			}
		}
		#endregion

		#region Automation
		/// <summary>
		/// Realiza o refresh do tempo de alarme do automatico do supervisorio
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAutomRefreshTimer_Click(object sender, RoutedEventArgs e)
		{
			com.AutomationRefresh();
		}

		private void swtAutomation_Unchecked(object sender, RoutedEventArgs e)
		{
		}

		private void swtAutomation_Checked(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Realiza configura as configurações do serviço para Automação
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAutomSetupTimer_Click(object sender, RoutedEventArgs e)
		{
			// Builds two exclusion windows from four time pickers, each a (start, end) pair of
			// TimeOfDay values, so "22:30" becomes 22:30:00. DateTime.Parse throws FormatException
			// on text it cannot read, and nothing here catches it, so no setup is sent.
			List<Tuple<TimeSpan, TimeSpan>> exclusionInterval = new List<Tuple<TimeSpan,TimeSpan>>();

			exclusionInterval.Add(
				new Tuple<TimeSpan, TimeSpan>(
				DateTime.Parse(tpAutomExclTime11.Text).TimeOfDay,
				DateTime.Parse(tpAutomExclTime12.Text).TimeOfDay));

			exclusionInterval.Add(
				new Tuple<TimeSpan, TimeSpan>(
				DateTime.Parse(tpAutomExclTime21.Text).TimeOfDay,
				DateTime.Parse(tpAutomExclTime22.Text).TimeOfDay));

			// The seconds value is truncated by the int cast, for example 12.9 becomes 12. A check
			// box left indeterminate (null) is sent as false.
			com.AutomationSetup(
				(int)udAutomSecondsInterMessages.Value,
				exclusionInterval,
				chbAutomRSSI.IsChecked??false,
				chbAutomNoise.IsChecked??false,
				chbAutomDiagnostic.IsChecked??false,
				chbAutomRemoteRead.IsChecked??false,
				swtAutomation.IsChecked);
		}
		#endregion

		#region Communication Menu
		/// <summary>
		/// Limpa a fila de comandos para envio
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCleanupCommandQueue_Click(object sender, RoutedEventArgs e)
		{
			com.cleanupMessageQueue();
		}

		/// <summary>
		/// Envia o comando para leitura de RSSI sem limpar logs radion gateway
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSendRSSI_Click(object sender, RoutedEventArgs e)
		{
			// Before the RSSI request is queued, both signal labels, both link-quality indicators
			// and the RSSI image are set to their no-reading state.
			lblQualiSinalGW.Content = "------";
			lblQualiSinalRadio.Content = "------";
			lblQualiEstGo.Content = "SEM LEITURA";
			imgQualiEstGo.Source = new BitmapImage(new Uri(@"Images/QualiDesatD.png", UriKind.Relative));
			lblQualiEstBack.Content = "SEM LEITURA";
			imgQualiEstBack.Source = new BitmapImage(new Uri(@"Images/QualiDesatE.png", UriKind.Relative));
			imgSinalRSSI.Source = new BitmapImage(new Uri(@"Images/PotenciaDesat.png", UriKind.Relative));
			txtSinalRSSI.Text = "Valores de sinal RSSI indisponíveis.";
			sendCommand(LorrevioProtocol.RSSI, false);
		}

		/// <summary>
		/// Envia o comando para leitura de Ruido sem limpar logs radio/gateway
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSendNoise_Click(object sender, RoutedEventArgs e)
		{
			// Same reset as the RSSI handler, but only for the noise labels and link indicators.
			// The RSSI image and text are left as they are.
			lblQualiRuidoGW.Content = "------";
			lblQualiRuidoRadio.Content = "------";
			lblQualiEstGo.Content = "SEM LEITURA";
			imgQualiEstGo.Source = new BitmapImage(new Uri(@"Images/QualiDesatD.png", UriKind.Relative));
			lblQualiEstBack.Content = "SEM LEITURA";
			imgQualiEstBack.Source = new BitmapImage(new Uri(@"Images/QualiDesatE.png", UriKind.Relative));
			sendCommand(LorrevioProtocol.Noise, false);
		}

		private void btnSendQualiNoise_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				lblQualiRuidoGW.Content = "------";
				lblQualiEstGo.Content = "SEM LEITURA";
				imgQualiEstGo.Source = new BitmapImage(new Uri(@"Images/QualiDesatD.png", UriKind.Relative));
				lblQualiEstBack.Content = "SEM LEITURA";
				imgQualiEstBack.Source = new BitmapImage(new Uri(@"Images/QualiDesatE.png", UriKind.Relative));
				// The gateway id comes from the label's text, so "1234" becomes 1234u. Null
				// Content, non-numeric text or a value above uint.MaxValue throws. The bare catch
				// then shows the message box, after the indicators above have already been reset.
				uint gwid = Convert.ToUInt32(lblQualiGWID.Content.ToString());
				sendCommandQualiGW(LorrevioProtocol.QualiGwNoise, gwid);
			}
			catch { MessageBox.Show("Faltam elementos para determar a qualidade do link!", "Qualidade do link", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
		}

		/// <summary>
		/// Realiza o refresh de ruido
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnNoiseMRUpdate_Click(object sender, RoutedEventArgs e)
		{
			// Same Noise command as btnSendNoise_Click, but with the flag set to true and without
			// resetting any labels.
			sendCommand(LorrevioProtocol.Noise, true);
		}

		/// <summary>
		/// Realiza o refresh de diagnostico
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshDiagnostic_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.Diagnostic, false);
		}

		/// <summary>
		/// Realiza o refresh de diagnostico
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshDiagnosticMR_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.Diagnostic, true);
		}

		/// <summary>
		/// Botão para verificar se a central possui a PGM
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnHavePGM_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.HavePGM, false);
		}

		/// <summary>
		/// The local and remote read buttons come in pairs. The MR variants pass true and the
		/// others pass false.
		/// </summary>
		private void btnReadLocalMR_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.LocalRead, true);
		}

		private void btnReadRemoteMR_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.RemoteRead, true);
		}

		private void btnReadLocal_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.LocalRead, false);
		}

		private void btnReadRemote_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.RemoteRead, false);
		}
		#endregion

		#region PGM Tab
		/// <summary>
		/// Botão para atualizar o Input da PGM
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshInputStatus_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.InputStatus, false);
		}

		/// <summary>
		/// Botão para atualizar o status dos relés da PGM
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshRelayStatus_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.RelayStatus, false);
		}

		/// <summary>
		/// Botão que atualiza os dados de evento das entradas da central
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshEventInput_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.ReadAllInput, false);
		}

		/// <summary>
		/// Botão para salvar protocolo da central
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveProtocol_Click(object sender, RoutedEventArgs e)
		{
			//verifica se é 915 para validar se a combobox possui dados validos
			if (selectedMasterRadio.is915)
			{
				//verifica se index = -1, ou seja nao existe nada selecionado
				if (cbxSerialSpeed.SelectedIndex == -1 || cbxBaudRate.SelectedIndex == -1)
				{
					// Returns without any message when a 915 radio has no serial speed or baud
					// rate selected.
					return; //causa para erro não mandar comando
				}
			}
			PacketType pt = LorrevioProtocol.Programming.Clone();
			// The body is filled in a fixed order from index 1: switch byte, reserved switch byte,
			// four serial-number bytes, protocol, keep-alive version, serial speed, baud rate, and
			// three zero bytes. pos ends at 14.
			int pos = 1;
			// E810Enabled sets bit 0 and E812Enabled sets bit 2, with null counting as off. Both
			// on gives 1 | 4 = 5.
			byte switch1 = (byte)(((selectedMasterRadio.E810Enabled ?? false) ? 1:0) | 
				((selectedMasterRadio.E812Enabled ?? false)? 4:0)
			);
			pt.body[pos++] = switch1;
			pt.body[pos++] = 0; // este byte representa os switches que estão restantes. por enquanto estão todos off de fabrica
			// The serial number goes out byte 0 first through byte 3.
			pt.body[pos++] = selectedMasterRadio.byteSerialNumber0;
			pt.body[pos++] = selectedMasterRadio.byteSerialNumber1;
			pt.body[pos++] = selectedMasterRadio.byteSerialNumber2;
			pt.body[pos++] = selectedMasterRadio.byteSerialNumber3;
			// Protocol and KeepAliveVersion are cast to byte, so only their low 8 bits are sent.
			pt.body[pos++] = (byte)selectedMasterRadio.Protocol;
			pt.body[pos++] = (byte)selectedMasterRadio.KeepAliveVersion;
			// The speed index is sent reversed: index 0 becomes 3 and index 3 becomes 0. When the
			// radio is not 915, an unselected combo (-1) gives 4 here and 255 for the baud rate
			// below.
			pt.body[pos++] = (byte)(3 - cbxSerialSpeed.SelectedIndex);
			pt.body[pos++] = (byte)(cbxBaudRate.SelectedIndex);
			//controle de aceleração
			pt.body[pos++] = 0;
			//definição de rota
			pt.body[pos++] = 0;
			//definição de rota
			pt.body[pos++] = 0;

			sendCommand( pt, true);
		}

		/// <summary>
		/// Botão para salvar eventos de input da central
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveEventInput_Click(object sender, RoutedEventArgs e)
		{
			// Nothing is sent when the selected radio has no PGM data. Each input adds four bytes,
			// so the body needs room for 1 + 4 × Inputs.Count bytes, or the index write throws.
			if (selectedRadio.PGM != null)
			{
				PacketType pt = LorrevioProtocol.WriteAllInput.Clone();
				int pos = 1;
				for (int i = 0; i < selectedRadio.PGM.Inputs.Count; i++)
				{
					// Event and Zone each go out as 16-bit little-endian values. Event 0x0123
					// becomes 0x23 then 0x01.
					pt.body[pos++] = (byte)(selectedRadio.PGM.Inputs[i].Event & 0xFF);
					pt.body[pos++] = (byte)((selectedRadio.PGM.Inputs[i].Event >> 8) & 0xFF);
					pt.body[pos++] = (byte)(selectedRadio.PGM.Inputs[i].Zone & 0xFF);
					// Shift binds tighter than &, so this equals (Zone >> 8) & 0xFF, the same high
					// byte as the Event line.
					pt.body[pos++] = (byte)(selectedRadio.PGM.Inputs[i].Zone >> 8 & 0xFF);
				}
				sendCommand(pt, false);
			}
		}

		/// <summary>
		/// Botão para salvar PGM dos relés
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveEventRelay_Click(object sender, RoutedEventArgs e)
		{
			// Same layout as the input write: four bytes per relay, event then zone, low byte
			// first. Nothing is sent without PGM data.
			if (selectedRadio.PGM != null)
			{
				PacketType pt = LorrevioProtocol.WriteAllRelay.Clone();
				int pos = 1;
				for (int i = 0; i < selectedRadio.PGM.Relays.Count; i++)
				{
					pt.body[pos++] = (byte)(selectedRadio.PGM.Relays[i].Event & 0xFF);
					pt.body[pos++] = (byte)((selectedRadio.PGM.Relays[i].Event >> 8) & 0xFF);
					pt.body[pos++] = (byte)(selectedRadio.PGM.Relays[i].Zone & 0xFF);
					pt.body[pos++] = (byte)(selectedRadio.PGM.Relays[i].Zone >> 8 & 0xFF);
				}
				sendCommand(pt, false);
			}
		}

		private void btnPowerResetPGM_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.ResetPGM, false);
		}

		/// <summary>
		/// Botão para atualizar os eventos de saida da central alarme
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefreshEventRelay_Click(object sender, RoutedEventArgs e)
		{
			sendCommand(LorrevioProtocol.ReadAllRelay, false);
		}

		/// <summary>
		/// Botão para salvar o comando do relé 0 na central de alarme
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveRelay0_Click(object sender, RoutedEventArgs e)
		{
			// The relay command reuses the RelayStatus template with three body bytes. Byte 1 is
			// the relay number counted from 1 (relay 0 sends 1), byte 2 is on=1 or off=0, and byte
			// 3 is the type index. An unselected type (-1) casts to 255.
			PacketType relay = LorrevioProtocol.RelayStatus.Clone();
			relay.body[1] = 1;
			relay.body[2] = swtRelay0.IsChecked ? (byte)1 : (byte)0;
			relay.body[3] = (byte)cbxRelayType0.SelectedIndex;
			sendCommand(relay, false);
		}

		private void btnSavePeriodicTest_Click(object sender, RoutedEventArgs e)
		{
			// Body byte 1 is 1, then the PeriodicTest value follows as 16 bits, low byte first.
			// 300 becomes 0x2C, 0x01. Higher bits are dropped.
			PacketType pt = LorrevioProtocol.PeriodicTest.Clone();
			pt.body[1] = 1;
			pt.body[2] = (byte)(selectedMasterRadio.PeriodicTest & 0xFF);
			pt.body[3] = (byte)((selectedMasterRadio.PeriodicTest >> 8 )& 0xFF); 
			sendCommand(pt, true);
		}

		/// <summary>
		/// Botão para salvar o comando do relé 1 na central de alarme
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveRelay1_Click(object sender, RoutedEventArgs e)
		{
			// Same as relay 0, but with relay number 2 and the controls for relay 1.
			PacketType relay = LorrevioProtocol.RelayStatus.Clone();
			relay.body[1] = 2;
			relay.body[2] = swtRelay1.IsChecked ? (byte)1 : (byte)0;
			relay.body[3] = (byte)cbxRelayType1.SelectedIndex;
			sendCommand(relay, false);
		}

		/// <summary>
		/// Botão para salvar o comando do relé 2 na central de alarme
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveRelay2_Click(object sender, RoutedEventArgs e)
		{
			// Same as relay 0, but with relay number 3 and the controls for relay 2.
			PacketType relay = LorrevioProtocol.RelayStatus.Clone();
			relay.body[1] = 3;
			relay.body[2] = swtRelay2.IsChecked ? (byte)1 : (byte)0;
			relay.body[3] = (byte)cbxRelayType2.SelectedIndex;
			sendCommand(relay, false);
		}
		#endregion


		#region Install Center
		//==================       COMANDOS         ====================//
		//<<<<<<<<<<<<<<<<<      INTELBRAS            >>>>>>>>>>>>>>>>>//
		//201-07(1 byte) -> SET - Area
		//203-07(1 byte) -> GET - Area
		//205-07(1 byte) -> GET - Status 

		private void btnRefreshPartition_Click(object sender, RoutedEventArgs e)
		{
			sendIntelbrasCommand(5);
		}

		//<<<<<<<<<<<<<<<<<      LORREVIO            >>>>>>>>>>>>>>>>>//
		//==================       COMANDOS         ====================//

		private void btnLorrevioRefreshPartition_Click(object sender, RoutedEventArgs e)
		{
			// Runs before the password check, so it happens even when lorrevioVerificaSenha fails
			// and no command is sent.
			initializeRadioengeStatusPartitions();

			if (!lorrevioVerificaSenha())
				return;

			System.Console.WriteLine("Enviado comando: LORREVIO_PARTITION_GET_ALL");
			sendRadioengeCommand(0x02, 0x00);
		}

		//<<<<<<<<<<<<<<<<<      JFL            >>>>>>>>>>>>>>>>>//
		//==================       COMANDOS         ====================

		private void cmdJFLModeloGet()
		{
			// Requests the model with code 202, then blocks the calling thread for 1.5 s. Callers
			// check JFLModelo only after this pause.
			sendJFLCommand_Get(202);
			System.Threading.Thread.Sleep(1500);
		}

		private void btnJFLRefreshPartition_Click(object sender, RoutedEventArgs e)
		{
			if (!JFLVerificaSenha())
				return;

			txbJFLStatus.Text = " ";

			// The model read is tried at most twice, blocking up to 3 s in total. If JFLModelo is
			// still null, no status read is sent and the failure text is shown with a dd/MM
			// HH:mm:ss timestamp.
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}

			if (selectedRadio.JFLCentral.JFLModelo != null)
			{
				sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PartitionStatus);
			}
			else
			{
				txbJFLStatus.Text = AlarmeMesh.Properties.Resources.JFLReturnLeituraModeloFalha;
				txbJFLStatusTime.Text = System.DateTime.Now.ToString("dd/MM HH:mm:ss");
			}

		}

		private void btnJFLEnablePartition_Click(object sender, RoutedEventArgs e)
		{
			if (!JFLVerificaSenha())
				return;

			txbJFLStatus.Text = " ";
			// Each radio button maps to a partition number: rdbJFLPart0..15 give 1..16 and
			// rdbJFLPart99 gives 99. With one button checked, the OR yields that number, so
			// rdbJFLPart3 gives 4. With none checked it yields 0.
			byte part = (byte)((rdbJFLPart0.IsChecked??false ? 1 : 0) |
				(rdbJFLPart1.IsChecked??false ? 2 : 0) |
				(rdbJFLPart2.IsChecked??false ? 3 : 0) |
				(rdbJFLPart3.IsChecked??false ? 4 : 0) |
				(rdbJFLPart4.IsChecked??false ? 5 : 0) |
				(rdbJFLPart5.IsChecked??false ? 6 : 0) |
				(rdbJFLPart6.IsChecked??false ? 7 : 0) |
				(rdbJFLPart7.IsChecked??false ? 8 : 0) |
				(rdbJFLPart8.IsChecked??false ? 9 : 0) |
				(rdbJFLPart9.IsChecked??false ? 10 : 0) |
				(rdbJFLPart10.IsChecked??false ? 11 : 0) |
				(rdbJFLPart11.IsChecked??false ? 12 : 0) |
				(rdbJFLPart12.IsChecked??false ? 13 : 0) |
				(rdbJFLPart13.IsChecked??false ? 14 : 0) |
				(rdbJFLPart14.IsChecked??false ? 15 : 0) |
				(rdbJFLPart15.IsChecked??false ? 16 : 0) |
				(rdbJFLPart99.IsChecked??false ? 99 : 0));

			if (part == 0)
			{
				txbJFLStatus.Text = "Selecione uma partição";
				return;
			}

			// Unlike the read handlers, the set below is sent even if the model is still unknown
			// after both tries.
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}

			// The second argument 1 asks to activate. The disable handler sends the same
			// ActivatePartition command with 0.
			sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.ActivatePartition, 1, part);
			System.Threading.Thread.Sleep(1500);
			// After a 1.5 s pause, status is read back only if LastMessage equals the ACK resource
			// text. Any other reply leaves the status unrefreshed.
			if (selectedRadio.JFLCentral.LastMessage == AlarmeMesh.Properties.Resources.JFLReturnMessageACK)
				sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PartitionStatus);


		}

		private void btnJFLDisablePartition_Click(object sender, RoutedEventArgs e)
		{
			if (!JFLVerificaSenha())
				return;

			txbJFLStatus.Text = " ";
			byte part = (byte)((rdbJFLPart0.IsChecked??false ? 1 : 0) |
				(rdbJFLPart1.IsChecked??false ? 2 : 0) |
				(rdbJFLPart2.IsChecked??false ? 3 : 0) |
				(rdbJFLPart3.IsChecked??false ? 4 : 0) |
				(rdbJFLPart4.IsChecked??false ? 5 : 0) |
				(rdbJFLPart5.IsChecked??false ? 6 : 0) |
				(rdbJFLPart6.IsChecked??false ? 7 : 0) |
				(rdbJFLPart7.IsChecked??false ? 8 : 0) |
				(rdbJFLPart8.IsChecked??false ? 9 : 0) |
				(rdbJFLPart9.IsChecked??false ? 10 : 0) |
				(rdbJFLPart10.IsChecked??false ? 11 : 0) |
				(rdbJFLPart11.IsChecked??false ? 12 : 0) |
				(rdbJFLPart12.IsChecked??false ? 13 : 0) |
				(rdbJFLPart13.IsChecked??false ? 14 : 0) |
				(rdbJFLPart14.IsChecked??false ? 15 : 0) |
				(rdbJFLPart15.IsChecked??false ? 16 : 0) |
				(rdbJFLPart99.IsChecked??false ? 99 : 0));

			if (part == 0)
			{
				txbJFLStatus.Text = "Selecione uma partição";
				return;
			}

			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}

			// Same ActivatePartition command as the enable handler, but with 0 as the second
			// argument.
			sendJFLCommand_Set((byte)Common.Mesh.BaseRadio.JFLCommand.ActivatePartition, 0, part);
			System.Threading.Thread.Sleep(1500);
			if (selectedRadio.JFLCentral.LastMessage == AlarmeMesh.Properties.Resources.JFLReturnMessageACK)
				sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PartitionStatus);
		}

		private void btnJFLRefreshZone_Click(object sender, RoutedEventArgs e)
		{
			if (!JFLVerificaSenha())
				return;

			txbJFLStatus.Text = " ";
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}

			if (selectedRadio.JFLCentral.JFLModelo != null)
			{
				// Zone data is read with two codes, 196 and then 197, separated by a 1.5 s pause.
				// Neither is sent if the model is unknown.
				sendJFLCommand_Get(196);
				System.Threading.Thread.Sleep(1500);
				sendJFLCommand_Get(197);
			}
			else
			{
				txbJFLStatus.Text = AlarmeMesh.Properties.Resources.JFLReturnLeituraModeloFalha;
				txbJFLStatusTime.Text = System.DateTime.Now.ToString("dd/MM HH:mm:ss");
			}
		}

		private void btnJFLReadPGM_Click(object sender, RoutedEventArgs e)
		{
			if (!JFLVerificaSenha())
				return;

			txbJFLStatus.Text = " ";
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}
			if (selectedRadio.JFLCentral.JFLModelo == null)
			{
				cmdJFLModeloGet();
			}

			if (selectedRadio.JFLCentral.JFLModelo != null)
			{
				sendJFLCommand_Get((byte)Common.Mesh.BaseRadio.JFLCommand.PGMStatus);
			}
			else
			{
				txbJFLStatus.Text = AlarmeMesh.Properties.Resources.JFLReturnLeituraModeloFalha;
				txbJFLStatusTime.Text = System.DateTime.Now.ToString("dd/MM HH:mm:ss");
			}
		}

		//<<<<<<<<<<<<<<<<<      COMPATEC            >>>>>>>>>>>>>>>>>//
		//==================       COMANDOS         ====================

		private void btnCompatecRefreshSector_Click(object sender, RoutedEventArgs e)
		{
			// Code 66 reads the sectors. It is also the read-back used after every sector set
			// below.
			txbCompatecStatus.Text = " ";
			sendCompatecCommand_Get(66);
		}

		private void btnCompatecRefreshInfo_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			// Code 65 reads the panel information.
			sendCompatecCommand_Get(65);
		}

		private void btnCompatecInfoFwHw_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			// Code 72 reads firmware and hardware data, so its text box is cleared along with the
			// status.
			txbCompatecFwHw.Text = " ";
			sendCompatecCommand_Get(72);
		}

		private void btnCompatecEnableAllSector_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			// Code 71 with 63 covers all six sector bits, since 1+2+4+8+16+32 = 63. The
			// disable-all handler sends 0. After a 1.5 s pause, sector 0 is selected in the UI and
			// the sectors are read back.
			sendCompatecCommand_Set(71, 63, null, null);
			System.Threading.Thread.Sleep(1500);
			selectCompatecSector(0);
			sendCompatecCommand_Get(66);
		}

		private void btnCompatecDisableAllSector_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			sendCompatecCommand_Set(71, 0, null, null);
			System.Threading.Thread.Sleep(1500);
			selectCompatecSector(0);
			sendCompatecCommand_Get(66);
		}

		private void btnCompatecEnableSector_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			// Each check box adds a distinct power of two, so the sum equals a bit mask. Set0 and
			// Set2 give 1 + 4 = 5. None checked gives 0 and stops with a prompt.
			byte sectors = (byte)(
				(chbCompatecSet0.IsChecked??false ? 1 : 0) +
				(chbCompatecSet1.IsChecked??false ? 2 : 0) +
				(chbCompatecSet2.IsChecked??false ? 4 : 0) +
				(chbCompatecSet3.IsChecked??false ? 8 : 0) +
				(chbCompatecSet4.IsChecked??false ? 16 : 0) +
				(chbCompatecSet5.IsChecked??false ? 32 : 0)
				);
			if (sectors == 0)
			{
				txbCompatecStatus.Text = "Selecione um setor";
				return;
			}
			// Enable sends 0x80, 0x80 and the mask. Disable sends 0x80, 0 and the mask. Both wait
			// 2 s before reading the sectors back with code 66.
			sendCompatecCommand_Set(66, 0x80, 0x80, sectors);
			System.Threading.Thread.Sleep(2000);
			sendCompatecCommand_Get(66);
		}

		private void btnCompatecDisableSector_Click(object sender, RoutedEventArgs e)
		{
			txbCompatecStatus.Text = " ";
			byte sectors = (byte)(
				(chbCompatecSet0.IsChecked??false ? 1 : 0) +
				(chbCompatecSet1.IsChecked??false ? 2 : 0) +
				(chbCompatecSet2.IsChecked??false ? 4 : 0) +
				(chbCompatecSet3.IsChecked??false ? 8 : 0) +
				(chbCompatecSet4.IsChecked??false ? 16 : 0) +
				(chbCompatecSet5.IsChecked??false ? 32 : 0)
				);
			if (sectors == 0)
			{
				txbCompatecStatus.Text = "Selecione um setor";
				return;
			}
			sendCompatecCommand_Set(66, 0x80, 0, sectors);
			System.Threading.Thread.Sleep(2000);
			sendCompatecCommand_Get(66);
		}

		#endregion

	}
}
