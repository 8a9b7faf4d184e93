/*
 * Dialog that lets the user pick a language and a country from two fixed lists. After ShowDialog
 * returns OK, the caller reads LangCode and CountryCode, which hold the matching two-letter codes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _3PStart
{
    // asked on the first start, before any translation can be used: its texts are in the four languages
    public class ChooseLangForm : Form
    {
        private static readonly string[] LangCodes = { "NL", "FR", "EN", "DE" };
        /// <summary>
        /// Each array index lines up with the item at the same index in its combo box, so picking
        /// Deutschland, index 2, gives "DE".
        /// </summary>
        private static readonly string[] CountryCodes = { "BE", "FR", "DE", "GB" };

        private Label labelLang;
        private ComboBox comboBoxLang;
        private Label labelCountry;
        private ComboBox comboBoxCountry;
        private Button buttonOK;

        // both stay null when the form is closed without a choice
        public string LangCode { get; private set; }
        public string CountryCode { get; private set; }

        public ChooseLangForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelLang = new Label();
            this.comboBoxLang = new ComboBox();
            this.labelCountry = new Label();
            this.comboBoxCountry = new ComboBox();
            this.buttonOK = new Button();
            this.SuspendLayout();
            // labelLang
            this.labelLang.AutoSize = true;
            this.labelLang.Location = new Point(12, 15);
            this.labelLang.Text = "Taal / Langue / Language / Sprache";
            // comboBoxLang
            this.comboBoxLang.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxLang.Items.AddRange(new object[] { "Nederlands", "Français", "English", "Deutsch" });
            this.comboBoxLang.Location = new Point(12, 35);
            this.comboBoxLang.Size = new Size(260, 21);
            this.comboBoxLang.SelectedIndex = 0;
            // labelCountry
            this.labelCountry.AutoSize = true;
            this.labelCountry.Location = new Point(12, 70);
            this.labelCountry.Text = "Land / Pays / Country / Land";
            // comboBoxCountry
            this.comboBoxCountry.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCountry.Items.AddRange(new object[] { "België / Belgique", "France", "Deutschland", "United Kingdom" });
            this.comboBoxCountry.Location = new Point(12, 90);
            this.comboBoxCountry.Size = new Size(260, 21);
            this.comboBoxCountry.SelectedIndex = 0;
            // buttonOK
            this.buttonOK.Location = new Point(197, 130);
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // ChooseLangForm
            this.AcceptButton = this.buttonOK;
            this.ClientSize = new Size(284, 165);
            this.Controls.Add(this.labelLang);
            this.Controls.Add(this.comboBoxLang);
            this.Controls.Add(this.labelCountry);
            this.Controls.Add(this.comboBoxCountry);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DORMENIX - Taal / Langue / Language / Sprache";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Both lists are DropDownList with SelectedIndex preset to 0, so the indexes stay
            // within 0..3 and the lookups stay in range.
            this.LangCode = LangCodes[this.comboBoxLang.SelectedIndex];
            this.CountryCode = CountryCodes[this.comboBoxCountry.SelectedIndex];
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
