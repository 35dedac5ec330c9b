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
      if (double.TryParse(text, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result) && result >= min && result <= max)
      {
        text = Regex.Replace(text, "[^0-9\\-.]+", "");
        int num = text.IndexOf('.');
        if (text.Length - num > 9)
          text = text.Substring(0, num + 9);
        int index = (sender as TextBox).CaretIndex;
        (sender as TextBox).Text = text;
        (sender as TextBox).CaretIndex = Math.Min(index, text.Length);
      }
      else
      {
        if (text == "-")
          return;
        
        if (text.Count<char>((Func<char, bool>) (x => x == '.')) > 1)
        {
          string str = new string(Enumerable.ToArray<char>(((IEnumerable<char>) text.ToCharArray()).Reverse<char>()));
          do
          {
            int startIndex = str.IndexOf(".");
            str = str.Substring(0, startIndex) + str.Substring(startIndex + 1);
          }
          while (str.Count<char>((Func<char, bool>) (x => x == '.')) > 1);
          (sender as TextBox).Text = new string(Enumerable.ToArray<char>(((IEnumerable<char>) str.ToCharArray()).Reverse<char>()));
          (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
          return;
        }
        if (double.TryParse(text.Trim('.'), NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result) && result >= min && result <= max)
          return;
        
        if (!double.TryParse(text, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result))
        {
          text = Regex.Replace(text, "[^0-9\\-.]+", "");
          if (double.TryParse(text, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result))
          {
            (sender as TextBox).Text = text;
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            return;
          }
        }
        if (double.TryParse(text, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result) && (result > max || result < min))
        {
          do
          {
            result /= 10.0;
          }
          while (result > max || result < min);
          (sender as TextBox).Text = result.ToString((IFormatProvider) CultureInfo.InvariantCulture);
          (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
          return;
        }
        if (double.TryParse(text, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out result))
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

    private void LsbRadios_Initialized(object sender, EventArgs e)
    {
      this.tabLorrevio.IsEnabled = false;
      this.tabIntelbras.IsEnabled = false;
      this.tabParadox.IsEnabled = false;
      this.tabJFL.IsEnabled = false;
      this.tabCompatec.IsEnabled = false;
    }

    private void BtnCheckRepetidos_Click(object sender, RoutedEventArgs e)
    {
      this.lsbIdRadiosRep.Items.Clear();
      this.lsbContasRep.Items.Clear();
      this.lsbUniqueIDRep.Items.Clear();
      this.com.NMServerRadiosRepet();
    }

    private void ExecutaCmdReadRemote(object sender, SelectionChangedEventArgs e, uint radioID)
    {
      if (((List<Radio>) this.gdcRadios.ItemsSource).Find((Predicate<Radio>) (x => x.RadioID == radioID)) == null)
        return;
      this.lsbRadios.SelectedItem = (object) Enumerable.First<Radio>(Enumerable.Cast<Radio>((IEnumerable) this.lsbRadios.Items), (Func<Radio, bool>) (x => x.RadioID == radioID));
      this.btnReadRemote_Click(sender, (RoutedEventArgs) e);
    }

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
        string str1 = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(str1, out result))
          return;
        uint clicked = Convert.ToUInt32(str1);
        foreach (Radio radio in (List<Radio>) this.gdcRadios.ItemsSource)
        {
          if ((int) radio.RadioID == (int) clicked)
          {
            double? lat = radio.Lat;
            double? lon = radio.Lon;
            if (!lat.HasValue || !lon.HasValue || this.tabControl == null || this.myMap == null)
              break;
            this.tabControl.SelectedValue = (object) this.tabMain;
            Map local1 = this.myMap;
            double num1 = lat.HasValue ? lat.GetValueOrDefault() : 0.0;
            double num2 = lon.HasValue ? lon.GetValueOrDefault() : 0.0;
            Location center = new Location(num1, num2);
            double zoomLevel = 18.0;
            ((MapCore) local1).SetView(center, zoomLevel);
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
        string str = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(str, out result))
          return;
        uint clicked = Convert.ToUInt32(str);
        foreach (Radio radio in (List<Radio>) this.gdcRadios.ItemsSource)
        {
          if ((int) radio.RadioID == (int) clicked)
          {
            this.tabControl.SelectedValue = (object) this.tabMeshNet;
            this.tabControlMesh.SelectedValue = (object) this.tabMeshDetails;
            this.txbRadiosSearch.Text = "";
            this.txbRadiosSearch_TextChanged((object) this, (TextChangedEventArgs) null);
            this.lsbRadios.SelectedItem = (object) Enumerable.First<Radio>(Enumerable.Cast<Radio>((IEnumerable) this.lsbRadios.Items), (Func<Radio, bool>) (x => (int) x.RadioID == (int) clicked));
            break;
          }
        }
      }
      catch
      {
      }
    }

    private List<uint> RetornalArrayIDLivres(List<Radio> listRadios)
    {
      List<uint> uintList = new List<uint>();
      int num = 0;
      for (uint index = 1; index < 1000U; ++index)
      {
        if (!listRadios.Exists((Predicate<Radio>) (x => (int) x.RadioID == (int) index)))
        {
          ++num;
          if (num > 30)
            break;
          uintList.Add(index);
        }
      }
      return uintList;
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
        string str = selectedItemText.Substring(0, 5).Trim();
        if (!int.TryParse(str, out result))
          return;
        uint IdSel = Convert.ToUInt32(str);
        List<Radio> radioList = (List<Radio>) this.gdcRadios.ItemsSource;
        ConfiguraRadioForm configuraRadioForm = new ConfiguraRadioForm();
        Radio radio = radioList.Find((Predicate<Radio>) (x => (int) x.RadioID == (int) IdSel));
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
          configuraRadioForm.txbMemBank.Text = !radio.MemoryBank.HasValue || radio.MemoryBank.GetValueOrDefault() > 1U ? "X" : Encoding.ASCII.GetString(new byte[1]
          {
            (byte) (radio.MemoryBank.Value + 65U)
          });
          configuraRadioForm.txbVersionHW.Text = radio.VersionHWString;
          configuraRadioForm.txbVersionFW.Text = radio.VersionFWString;
          configuraRadioForm.txbRevisionFW.Text = radio.RevisionFW.ToString();
          configuraRadioForm.txbCommunication.Text = radio.CommunicationString;
          configuraRadioForm.txbPartition.Text = radio.RadioPartition.ToString();
          if (configuraRadioForm.txbAccount.Text.Length != 4 && radio.SerialNumber == 0L)
            configuraRadioForm.btnAlterar.Enabled = false;
          else
            configuraRadioForm.btnAlterar.Enabled = true;
          List<uint> uintList = this.RetornalArrayIDLivres(radioList);
          if (uintList.Count > 0)
          {
            configuraRadioForm.cbxNovoRadioID.DataSource = (object) uintList;
          }
          else
          {
            configuraRadioForm.cbxNovoRadioID.Items.Add((object) "Não existe ID livre");
            configuraRadioForm.btnAlterar.Enabled = false;
          }
          configuraRadioForm.ShowDialog();
          configuraRadioForm.Dispose();
          if (configuraRadioForm.cancel)
            return;
          uint novoRadioId = configuraRadioForm.novoRadioID;
          PacketType packetType = LorrevioProtocol.Programming.Clone();
          packetType.body[3] = radio.byteSerialNumber0;
          packetType.body[4] = radio.byteSerialNumber1;
          packetType.body[5] = radio.byteSerialNumber2;
          packetType.body[6] = radio.byteSerialNumber3;
          packetType.body[7] = (byte) 1;
          packetType.body[9] = (byte) 1;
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
