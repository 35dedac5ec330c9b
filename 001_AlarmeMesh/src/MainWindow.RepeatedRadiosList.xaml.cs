/*
 * Rebuilds the three repeated-radio lists from the JSON text in com.JsonStrRadiosRepeditos. There
 * is one list per kind of repetition, radio ID, account and unique ID, and each entry becomes one
 * line of text.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Common;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace AlarmeMesh
{
    /// <summary>
    /// Lógica interna para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {


        public void UpdateRadiosRepetidos(int parameter)
        {
            // Any parse or missing-key failure is ignored, and the lists stay as far as they were
            // filled.
            try
            {
                // The lists are cleared first, so each call replaces their content instead of
                // appending to it.
                lsbIdRadiosRep.Items.Clear();
                lsbContasRep.Items.Clear();
                lsbUniqueIDRep.Items.Clear();

                // The text is parsed as a dynamic JSON object expected to hold the arrays idradio,
                // account and uniqueid, each made of entries with IDRadio, Account, Partition and
                // UniqueID.
                dynamic repeated = JsonConvert.DeserializeObject(com.JsonStrRadiosRepeditos);

                foreach (var entry in repeated["idradio"])
                {
                    // Each line shows ID, account, partition and unique ID. The unique ID is
                    // padded to twelve digits and split into groups of three, so 1234567 shows as
                    // 000.001.234.567.
                    lsbIdRadiosRep.Items.Add("  " + entry["IDRadio"] + "    -    " + entry["Account"] + "    -    " + Convert.ToUInt64(entry["Partition"]).ToString() + "      -    " + Convert.ToUInt64(entry["UniqueID"]).ToString("000\\.000\\.000\\.000"));
                }

                foreach (var entry in repeated["account"])
                {
                    lsbContasRep.Items.Add("  " + entry["IDRadio"] + "    -    " + entry["Account"] + "    -    " + Convert.ToUInt64(entry["Partition"]).ToString() + "      -    " + Convert.ToUInt64(entry["UniqueID"]).ToString("000\\.000\\.000\\.000"));
                }

                foreach (var entry in repeated["uniqueid"])
                {
                    lsbUniqueIDRep.Items.Add("  " + entry["IDRadio"] + "    -    " + entry["Account"] + "    -    " + Convert.ToUInt64(entry["Partition"]).ToString() + "      -    " + Convert.ToUInt64(entry["UniqueID"]).ToString("000\\.000\\.000\\.000"));
                }

                // An empty list gets a single message line instead, so no box is left blank.
                if (lsbIdRadiosRep.Items.Count == 0)
                {
                    lsbIdRadiosRep.Items.Add("Não foram encontrados eventos com IDs repetidos");
                }

                if (lsbContasRep.Items.Count == 0)
                {
                    lsbContasRep.Items.Add("Não foram encontrados eventos com Contas repetidas");
                }

                if (lsbUniqueIDRep.Items.Count == 0)
                {
                    lsbUniqueIDRep.Items.Add("Não foram encontrados eventos com o mesmo Número serial");
                }


            }
            catch
            {

            }
        }


    }



}
