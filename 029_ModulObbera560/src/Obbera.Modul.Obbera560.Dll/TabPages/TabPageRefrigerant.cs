/*
 * Configuration page for choosing the default refrigerant. Init fills a drop-down list with every
 * refrigerant the database knows and preselects the one stored in Config. Each later change of
 * selection raises OnValuesChanged, and Apply stores the selected entry back into Config. The
 * constructor only keeps the resources and the database and sets the page key and title, so the
 * controls exist only after Init has run.
 */
using System;
using System.Drawing;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera560.TabPages
{
    /// <summary>560 configuration page: the refrigerant the 560 measurements default to (Config RefrigerantDefault).</summary>
    class TabPageRefrigerant : TabPageConfig
    {
        private ResourceManager m_rm;
        private Database m_database;
        private TLabel m_label;
        private TComboBox m_comboRefrigerant;

        public TabPageRefrigerant(ResourceManager rm, Database database)
        {
            m_rm = rm;
            m_database = database;
            Key = "Refrigerant";
            Text = Localize.GetText(m_rm, "Tab.Refrigerant.Text");
        }

        public override void Init()
        {
            m_label = new TLabel();
            m_label.Text = Localize.GetText(m_rm, "Label.RefrigerantDefault.Text");
            m_label.Location = new Point(10, 14);
            TabPage.Controls.Add(m_label);

            m_comboRefrigerant = new TComboBox();
            m_comboRefrigerant.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_comboRefrigerant.Location = new Point(200, 10);
            m_comboRefrigerant.Width = 200;
            string strDefault = new Config(m_database).RefrigerantDefault;
            foreach (string strRefrigerant in new ElnoRex.Refrigerants(m_database).GetAllKnownRefrigerants())
            {
                int i = m_comboRefrigerant.Items.Add(strRefrigerant);
                // When the stored default is not among the known refrigerants, nothing is
                // selected, and Apply then leaves the setting as it is.
                if (strRefrigerant == strDefault)
                    m_comboRefrigerant.SelectedIndex = i;
            }
            // The handler is attached after the list is filled, so the preselection does not raise
            // OnValuesChanged.
            m_comboRefrigerant.SelectedIndexChanged += delegate { OnValuesChanged(); };
            TabPage.Controls.Add(m_comboRefrigerant);
        }

        public override Boolean Apply()
        {
            // With no selection, Apply changes nothing and still reports success.
            if (m_comboRefrigerant.SelectedItem != null)
                new Config(m_database).RefrigerantDefault = m_comboRefrigerant.SelectedItem.ToString();
            return true;
        }
    }
}
