/*
 * Part of the main window covering three areas: filtering what is typed into the latitude and
 * longitude boxes, the tab of repeated radios, and the lock on the inter-message interval box. The
 * repeated-radio lists are emptied here before com.NMServerRadiosRepet is called. Their entries
 * are read back as text whose first five characters hold a radio ID, and that ID is looked up in
 * the List<Radio> behind gdcRadios. From there a radio can be centred on the map, opened in the
 * mesh details tab, or given a new ID through ConfiguraRadioForm.
 */
using Common;
using Common.Communication;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Maps.MapControl.WPF.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlarmeMesh
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Runs on every edit of a box whose Tag is LAT or LON (case ignored), which sets the allowed
    /// range; other Tags are ignored. Text is parsed with the invariant culture, so the decimal
    /// separator is a dot.
    /// </summary>
    private void TextBox_Coord_TextChanged(object sender, TextChangedEventArgs e)
    {
      double min;
      double max;
      switch ((sender as TextBox).Tag.ToString().ToUpper())
      {
        case "LAT":
          min = -90.0;
          max = 90.0;
          break;
        case "LON":
          min = -180.0;
          max = 180.0;
          break;
        default:
          return;
      }
      string text = (sender as TextBox).Text;
      double result = -1000.0;
      // An in-range value is kept but cleaned: characters other than digits, '-' and '.' are
      // dropped and at most eight decimals remain, so 12.1234567890 becomes 12.12345678. The caret
      // is put back where it was, capped at the new length.
      if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result) && result >= min && result <= max)
      {
        text = Regex.Replace(text, "[^0-9\\-.]+", "");
        int dotIndex = text.IndexOf('.');
        if (text.Length - dotIndex > 9)
          text = text.Substring(0, dotIndex + 9);
        int index = (sender as TextBox).CaretIndex;
        (sender as TextBox).Text = text;
        (sender as TextBox).CaretIndex = Math.Min(index, text.Length);
      }
      else
      {
        // A lone minus sign is left alone so that a negative value can be typed.
        if (text == "-")
          return;
        
        // With more than one dot, dots are removed from the end until one is left, keeping the
        // first. For example, 1.2.3 reversed is 3.2.1, dropping its first dot gives 32.1, and
        // reversing back gives 1.23.
        if (text.Count(x => x == '.') > 1)
        {
          string reversed = new string(text.Reverse().ToArray());
          do
          {
            int startIndex = reversed.IndexOf(".");
            reversed = reversed.Substring(0, startIndex) + reversed.Substring(startIndex + 1);
          }
          while (reversed.Count(x => x == '.') > 1);
          (sender as TextBox).Text = new string(reversed.Reverse().ToArray());
          (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
          return;
        }
        // Text that is in range once its leading and trailing dots are trimmed stays as typed.
        if (double.TryParse(text.Trim('.'), NumberStyles.Any, CultureInfo.InvariantCulture, out result) && result >= min && result <= max)
          return;
        
        // Unparsable text is stripped to digits, '-' and '.' and kept if that parses, so 12a
        // becomes 12. If it still fails, the stripped text goes on to the checks below.
        if (!double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        {
          text = Regex.Replace(text, "[^0-9\\-.]+", "");
          if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
          {
            (sender as TextBox).Text = text;
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            return;
          }
        }
        // An out-of-range number is divided by ten until it fits, which moves the decimal point
        // left: 123 in a LAT box becomes 12.3, and -950 in a LON box becomes -95.
        if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result) && (result > max || result < min))
        {
          do
          {
            result /= 10.0;
          }
          while (result > max || result < min);
          (sender as TextBox).Text = result.ToString(CultureInfo.InvariantCulture);
          (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
          return;
        }
        // Anything still unparsable becomes 0 and is selected, so the next keystroke replaces it.
        if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        {
          (sender as TextBox).Text = result.ToString();
          (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
        }
        else
        {
          (sender as TextBox).Text = "0";
          (sender as TextBox).SelectAll();
        }
      }
    }

    private void TxbRadioLon_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void TxbRadioLatMR_ValidationValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// The five brand tabs start disabled, and lsbRadios_SelectionChanged refreshes only the tabs
    /// that are enabled.
    /// </summary>
    private void LsbRadios_Initialized(object sender, EventArgs e)
    {
      this.tabLorrevio.IsEnabled = false;
      this.tabIntelbras.IsEnabled = false;
      this.tabParadox.IsEnabled = false;
      this.tabJFL.IsEnabled = false;
      this.tabCompatec.IsEnabled = false;
    }

    /// <summary>
    /// The three lists are emptied before the call, so no entries from an earlier check remain.
    /// </summary>
    private void BtnCheckRepetidos_Click(object sender, RoutedEventArgs e)
    {
      this.lsbIdRadiosRep.Items.Clear();
      this.lsbContasRep.Items.Clear();
      this.lsbUniqueIDRep.Items.Clear();
      this.com.NMServerRadiosRepet();
    }

    /// <summary>
    /// Does nothing when radioID is not in the radio grid's list. Otherwise it selects that radio
    /// in lsbRadios and runs btnReadRemote_Click. First needs the radio among lsbRadios.Items as
    /// currently filtered by the search box.
    /// </summary>
    private void ExecutaCmdReadRemote(object sender, SelectionChangedEventArgs e, uint radioID)
    {
      if (((List<Radio>) this.gdcRadios.ItemsSource).Find(x => x.RadioID == radioID) == null)
        return;
      this.lsbRadios.SelectedItem = this.lsbRadios.Items.Cast<Radio>().First(x => x.RadioID == radioID);
      this.btnReadRemote_Click(sender, e);
    }

    /// <summary>
    /// The three lists act as one selection: choosing in one clears the other two, so the buttons
    /// below find the choice in whichever list still has one. The early return on -1 matters
    /// because clearing a list raises its own SelectionChanged, which would otherwise clear the
    /// others in turn.
    /// </summary>
    private void LsbIdRadiosRep_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if ((e.Source as ListBox).SelectedIndex == -1)
        return;
      this.lsbContasRep.SelectedIndex = -1;
      this.lsbUniqueIDRep.SelectedIndex = -1;
    }

    private void LsbContasRep_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if ((e.Source as ListBox).SelectedIndex == -1)
        return;
      this.lsbIdRadiosRep.SelectedIndex = -1;
      this.lsbUniqueIDRep.SelectedIndex = -1;
    }

    private void LsbUniqueIDRep_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if ((e.Source as ListBox).SelectedIndex == -1)
        return;
      this.lsbIdRadiosRep.SelectedIndex = -1;
      this.lsbContasRep.SelectedIndex = -1;
    }

    /// <summary>
    /// The first five characters of the selected entry are the radio ID, with padding trimmed. A
    /// shorter entry, or a value Convert.ToUInt32 rejects, throws, and the empty catch ends the
    /// click silently; a radio lacking latitude or longitude also leaves the map as it is.
    /// Otherwise the main tab opens and the map is centred on the radio at zoom 18.
    /// </summary>
    private void btnRadioRepMapa_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string selectedItemText = "";
        int result = -1;
        if (this.lsbIdRadiosRep.SelectedIndex > -1)
          selectedItemText = this.lsbIdRadiosRep.SelectedItem.ToString();
        else if (this.lsbContasRep.SelectedIndex > -1)
          selectedItemText = this.lsbContasRep.SelectedItem.ToString();
        else if (this.lsbUniqueIDRep.SelectedIndex > -1)
          selectedItemText = this.lsbUniqueIDRep.SelectedItem.ToString();
        if (selectedItemText == "")
          return;
        string idText = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(idText, out result))
          return;
        uint clicked = Convert.ToUInt32(idText);
        foreach (Radio radio in (List<Radio>) this.gdcRadios.ItemsSource)
        {
          if (radio.RadioID == clicked)
          {
            double? lat = radio.Lat;
            double? lon = radio.Lon;
            if (!lat.HasValue || !lon.HasValue || this.tabControl == null || this.myMap == null)
              break;
            this.tabControl.SelectedValue = this.tabMain;
            this.myMap.SetView(new Location(lat ?? 0.0, lon ?? 0.0), 18.0);
            break;
          }
        }
      }
      catch
      {
      }
    }

    private void btnRadioRepInfo_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string selectedItemText = "";
        int result = -1;
        if (this.lsbIdRadiosRep.SelectedIndex > -1)
          selectedItemText = this.lsbIdRadiosRep.SelectedItem.ToString();
        else if (this.lsbContasRep.SelectedIndex > -1)
          selectedItemText = this.lsbContasRep.SelectedItem.ToString();
        else if (this.lsbUniqueIDRep.SelectedIndex > -1)
          selectedItemText = this.lsbUniqueIDRep.SelectedItem.ToString();
        if (selectedItemText == "")
          return;
        string idText = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(idText, out result))
          return;
        uint clicked = Convert.ToUInt32(idText);
        foreach (Radio radio in (List<Radio>) this.gdcRadios.ItemsSource)
        {
          if (radio.RadioID == clicked)
          {
            this.tabControl.SelectedValue = this.tabMeshNet;
            this.tabControlMesh.SelectedValue = this.tabMeshDetails;
            // Clearing the search text and reapplying the filter puts every radio back into
            // lsbRadios.Items, so First below can find the one clicked.
            this.txbRadiosSearch.Text = "";
            this.txbRadiosSearch_TextChanged(this, null);
            this.lsbRadios.SelectedItem = this.lsbRadios.Items.Cast<Radio>().First(x => x.RadioID == clicked);
            break;
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns up to 30 of the lowest IDs from 1 to 999 that no radio in listRadios uses, in
    /// ascending order; the loop stops at the 31st free ID. With radios 1, 2 and 4, it returns 3
    /// and then 5 to 33.
    /// </summary>
    private List<uint> RetornalArrayIDLivres(List<Radio> listRadios)
    {
      List<uint> freeIDs = new List<uint>();
      int count = 0;
      for (uint index = 1; index < 1000U; ++index)
      {
        if (!listRadios.Exists(x => x.RadioID == index))
        {
          ++count;
          if (count > 30)
            break;
          freeIDs.Add(index);
        }
      }
      return freeIDs;
    }

    private void BtnIDRadioRepChange_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string selectedItemText = "";
        int result = -1;
        if (this.lsbIdRadiosRep.SelectedIndex > -1)
          selectedItemText = this.lsbIdRadiosRep.SelectedItem.ToString();
        else if (this.lsbContasRep.SelectedIndex > -1)
          selectedItemText = this.lsbContasRep.SelectedItem.ToString();
        else if (this.lsbUniqueIDRep.SelectedIndex > -1)
          selectedItemText = this.lsbUniqueIDRep.SelectedItem.ToString();
        if (selectedItemText == "")
          return;
        string idText = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(idText, out result))
          return;
        uint IdSel = Convert.ToUInt32(idText);
        List<Radio> radioList = (List<Radio>) this.gdcRadios.ItemsSource;
        ConfiguraRadioForm configuraRadioForm = new ConfiguraRadioForm();
        Radio radio = radioList.Find(x => x.RadioID == IdSel);
        if (radio != null)
        {
          configuraRadioForm.txbRadioID.Text = IdSel.ToString();
          configuraRadioForm.txbAccount.Text = radio.Account;
          configuraRadioForm.txbRadioName.Text = radio.Name;
          configuraRadioForm.txbRadioSerialNumber1.Text = radio.byteSerialNumber0.ToString();
          configuraRadioForm.txbRadioSerialNumber2.Text = radio.byteSerialNumber1.ToString();
          configuraRadioForm.txbRadioSerialNumber3.Text = radio.byteSerialNumber2.ToString();
          configuraRadioForm.txbRadioSerialNumber4.Text = radio.byteSerialNumber3.ToString();
          configuraRadioForm.txbChannel.Text = radio.Channel.ToString();
          // Memory bank 0 shows as A and 1 as B, since 65 is the ASCII code of A. An absent bank,
          // or one above 1, shows as X.
          configuraRadioForm.txbMemBank.Text = !radio.MemoryBank.HasValue || radio.MemoryBank.GetValueOrDefault() > 1U ? "X" : Encoding.ASCII.GetString(new byte[1]
          {
            (byte) (radio.MemoryBank.Value + 65U)
          });
          configuraRadioForm.txbVersionHW.Text = radio.VersionHWString;
          configuraRadioForm.txbVersionFW.Text = radio.VersionFWString;
          configuraRadioForm.txbRevisionFW.Text = radio.RevisionFW.ToString();
          configuraRadioForm.txbCommunication.Text = radio.CommunicationString;
          configuraRadioForm.txbPartition.Text = radio.RadioPartition.ToString();
          // Alterar is off only when the account is not four characters long and the serial number
          // is also zero; either one lets the change go ahead.
          if (configuraRadioForm.txbAccount.Text.Length != 4 && radio.SerialNumber == 0L)
            configuraRadioForm.btnAlterar.Enabled = false;
          else
            configuraRadioForm.btnAlterar.Enabled = true;
          List<uint> freeIDs = this.RetornalArrayIDLivres(radioList);
          if (freeIDs.Count > 0)
          {
            // Binding the uint list makes every item a uint, which is what
            // ConfiguraRadioForm.btnAlterar_Click accepts. The placeholder text added otherwise is
            // not a uint, and Alterar is disabled as well.
            configuraRadioForm.cbxNovoRadioID.DataSource = freeIDs;
          }
          else
          {
            configuraRadioForm.cbxNovoRadioID.Items.Add("Não existe ID livre");
            configuraRadioForm.btnAlterar.Enabled = false;
          }
          configuraRadioForm.ShowDialog();
          configuraRadioForm.Dispose();
          if (configuraRadioForm.cancel)
            return;
          uint novoRadioId = configuraRadioForm.novoRadioID;
          // The radio's four serial bytes go into body positions 3 to 6 of the programming packet,
          // which sendCommandChangeID sends with the new ID. The old ID is then broadcast as
          // removed.
          PacketType packetType = LorrevioProtocol.Programming.Clone();
          packetType.body[3] = radio.byteSerialNumber0;
          packetType.body[4] = radio.byteSerialNumber1;
          packetType.body[5] = radio.byteSerialNumber2;
          packetType.body[6] = radio.byteSerialNumber3;
          packetType.body[7] = 1;
          packetType.body[9] = 1;
          this.sendCommandChangeID(packetType, novoRadioId);
          this.com.BroadcastRadioRemoved((int) IdSel, "NULL", "");
          MessageBox.Show("Comando de alteração de ID enviado para a controladora. O cadastro do novo ID no NetManager pode levar alguns minutos, verifique posteriormente.", "Alteração de ID do rádio.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        else
        {
          MessageBox.Show("O ID selecionado não está mais cadastrado no NetManager, as informações apresentadas se referem ao histórico de eventos.", "ID inexistente no cadastro do NetManager.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
      }
      catch
      {
      }
    }

    private void TxbInterMessageInterval_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
    }

    /// <summary>
    /// Ctrl+0 locks the interval box and Ctrl+1 unlocks it. The modifiers must be Control alone,
    /// and D0 and D1 are the main-row digit keys, not the keypad. TabOptions_KeyDown does the same,
    /// and tabControl_SelectionChanged locks the box each time the options tab is selected.
    /// </summary>
    private void GpbGroupBoxMapDefinitions_KeyDown(object sender, KeyEventArgs e)
    {
      if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.D0)
      {
        this.txbInterMessageInterval.IsEnabled = false;
      }
      else
      {
        if (Keyboard.Modifiers != ModifierKeys.Control || e.Key != Key.D1)
          return;
        this.txbInterMessageInterval.IsEnabled = true;
      }
    }

    private void TabOptions_Initialized(object sender, EventArgs e)
    {
      this.txbInterMessageInterval.IsEnabled = true;
    }

    private void TabOptions_KeyDown(object sender, KeyEventArgs e)
    {
      if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.D0)
      {
        this.txbInterMessageInterval.IsEnabled = false;
      }
      else
      {
        if (Keyboard.Modifiers != ModifierKeys.Control || e.Key != Key.D1)
          return;
        this.txbInterMessageInterval.IsEnabled = true;
      }
    }
  }
}
