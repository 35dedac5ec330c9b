/*
 * A modal WinForms dialog laid out entirely in code. The caller fills the read-only text boxes and
 * the cbxNovoRadioID items, calls ShowDialog, then reads cancel and novoRadioID. Rows sit at
 * 26-pixel steps from the top, with labels at x 12 and boxes from x 140. The two buttons below do
 * nothing but set cancel and novoRadioID and close the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlarmeMesh
{
    /// <summary>
    /// Changes the ID of a radio (tab of repeated radios): shows the radio's data, offers the free IDs
    /// in cbxNovoRadioID and returns the chosen one in novoRadioID; cancel stays true unless
    /// "Alterar" is pressed with an ID chosen.
    /// </summary>
    public class ConfiguraRadioForm : Form
    {
        /// <summary>
        /// Starts true, so closing by the title bar, by Esc or by Cancelar all read as a cancel;
        /// only btnAlterar_Click clears it.
        /// </summary>
        public bool cancel = true;
        public uint novoRadioID;

        public TextBox txbRadioID, txbAccount, txbRadioName, txbRadioSerialNumber1, txbRadioSerialNumber2, txbRadioSerialNumber3,
            txbRadioSerialNumber4, txbChannel, txbMemBank, txbVersionHW, txbVersionFW, txbRevisionFW, txbCommunication, txbPartition;
        public ComboBox cbxNovoRadioID;
        public Button btnAlterar, btnCancelar;

        public ConfiguraRadioForm()
        {
            Text = "Alteração de ID do rádio";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 330);

            // Top of the next row. AddField advances it by 26, and the rows holding several boxes
            // advance it by hand after their last box.
            int y = 12;
            txbRadioID = AddField("ID do rádio:", ref y);
            txbAccount = AddField("Conta:", ref y);
            txbRadioName = AddField("Nome:", ref y);
            Controls.Add(new Label { Text = "Número serial:", Location = new Point(12, y + 3), AutoSize = true });
            txbRadioSerialNumber1 = AddBox(140, y, 55);
            txbRadioSerialNumber2 = AddBox(200, y, 55);
            txbRadioSerialNumber3 = AddBox(260, y, 55);
            txbRadioSerialNumber4 = AddBox(320, y, 55);
            y += 26;
            txbChannel = AddField("Canal:", ref y);
            txbMemBank = AddField("Banco de memória:", ref y);
            txbVersionHW = AddField("Versão HW:", ref y);
            Controls.Add(new Label { Text = "Versão FW / revisão:", Location = new Point(12, y + 3), AutoSize = true });
            txbVersionFW = AddBox(140, y, 115);
            txbRevisionFW = AddBox(260, y, 115);
            y += 26;
            txbCommunication = AddField("Comunicação:", ref y);
            txbPartition = AddField("Partição:", ref y);

            Controls.Add(new Label { Text = "Novo ID:", Location = new Point(12, y + 3), AutoSize = true });
            // DropDownList lets the user pick only a listed item, so the value reaching
            // btnAlterar_Click is always one the caller put there.
            cbxNovoRadioID = new ComboBox { Location = new Point(140, y), Width = 235, DropDownStyle = ComboBoxStyle.DropDownList };
            Controls.Add(cbxNovoRadioID);
            y += 34;

            btnAlterar = new Button { Text = "Alterar", Location = new Point(214, y), Width = 78 };
            btnAlterar.Click += btnAlterar_Click;
            btnCancelar = new Button { Text = "Cancelar", Location = new Point(297, y), Width = 78, DialogResult = DialogResult.Cancel };
            btnCancelar.Click += (s, e) => { cancel = true; Close(); };
            Controls.Add(btnAlterar);
            Controls.Add(btnCancelar);
            // With CancelButton set, Esc clicks btnCancelar, which sets cancel again and closes.
            CancelButton = btnCancelar;
        }

        private TextBox AddField(string label, ref int y)
        {
            Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
            TextBox box = AddBox(140, y, 235);
            y += 26;
            return box;
        }

        private TextBox AddBox(int x, int y, int width)
        {
            TextBox box = new TextBox { Location = new Point(x, y), Width = width, ReadOnly = true };
            Controls.Add(box);
            return box;
        }

        private void btnAlterar_Click(object sender, EventArgs e)
        {
            // Only a uint item is taken. With nothing selected, or with the placeholder text shown
            // when no ID is free, the click does nothing and the dialog stays open.
            if (cbxNovoRadioID.SelectedItem is uint)
            {
                novoRadioID = (uint)cbxNovoRadioID.SelectedItem;
                cancel = false;
                Close();
            }
        }
    }
}
