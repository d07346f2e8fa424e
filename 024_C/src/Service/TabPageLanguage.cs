/*
 * Builds a settings tab where the user either follows the operating system's language or picks a
 * specific culture, and stores the choice in the database as an LCID, with 0 meaning "follow the
 * operating system". Init creates the two radio buttons and a sorted list of cultures: English,
 * plus each folder beside the assembly that contains ModulService.resources.dll. It then restores
 * the stored choice. GetLCID turns the current controls back into an LCID, which OnTextChanged
 * compares with the stored value to mark the page dirty, and which Apply writes back.
 * m_listViewSelected carries the chosen row across tab switches so OnSelectedTabChanged can
 * reselect it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Vista;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Service
{
    class TabPageLanguage : TabPageConfigure
    {
        private DalmeRex.Database         m_database;
        private ResourceManager           m_rm;
        private TRadioButton              m_radioOperatingSystem;
        private TRadioButton              m_radioUserDefined;
        private ListView                  m_listView;
        /// <summary>
        /// Row to reselect when the tab is shown again; set by Init when a stored LCID matches a
        /// row and by OnSelectedTabChanged when the tab is left, and null when the operating-system
        /// option is active or nothing matched.
        /// </summary>
        private ListViewItem              m_listViewSelected;
        private TInfoBox                  m_infoLanguage;
        private bool                      m_bDirty;

        public TabPageLanguage(ResourceManager rm, DalmeRex.Database database)
        {
            m_rm                          = rm;
            m_database                    = database;
            // Stays true until Init finishes, because Init's own setting of the radio buttons and
            // selection can raise change events.
            m_bDirty                      = true;
            base.Text                     = SydaTia.Localize.GetText(m_rm, "Tab.Language.Text");
        }

        public override void Init()
        {
            m_radioOperatingSystem        = new TRadioButton();
            m_radioOperatingSystem.AutoSize = true;
            m_radioOperatingSystem.Left   = 10;
            m_radioOperatingSystem.Top    = 10;
            m_radioOperatingSystem.Width  = 200;
            m_radioOperatingSystem.Text   = SydaTia.Localize.GetText(m_rm, "Label.LanguageOS.Text");
            m_radioOperatingSystem.CheckedChanged += delegate(object sender, EventArgs e) {OnTextChanged(sender, e);};
            base.TabPage.Controls.Add(m_radioOperatingSystem);

            m_radioUserDefined            = new TRadioButton();
            m_radioUserDefined.AutoSize   = true;
            m_radioUserDefined.Left       = 10;
            m_radioUserDefined.Top        = m_radioOperatingSystem.Bottom + 8;
            m_radioUserDefined.Width      = 200;
            m_radioUserDefined.Text       = SydaTia.Localize.GetText(m_rm, "Label.LanguageUser.Text");
            // Fires on both checking and unchecking, so choosing the operating-system option also
            // disables the list.
            m_radioUserDefined.CheckedChanged += delegate(object sender, EventArgs e) {OnTextChanged(sender, e); m_listView.Enabled = m_radioUserDefined.Checked;};
            base.TabPage.Controls.Add(m_radioUserDefined);

            m_infoLanguage                = new TInfoBox();
            m_infoLanguage.Text           = SydaTia.Localize.GetText(m_rm, "Infobox.Language.Text");
            m_infoLanguage.Left           = 10;
            m_infoLanguage.Top            = 300;
            m_infoLanguage.Height         = 80;
            base.TabPage.Controls.Add(m_infoLanguage);

            //
            // ListView
            //
            m_listView                    = new ListView();
            m_listView.Left               = 30;
            m_listView.Top                = m_radioUserDefined.Bottom + 10;
            m_listView.Width              = 400;
            m_listView.Height             = 300;
            m_listView.MultiSelect        = false;
            m_listView.GridLines          = true;
            m_listView.FullRowSelect      = true;
            m_listView.AllowColumnReorder = false;
            m_listView.View               = View.Details;
            // Starts disabled; only the user-defined radio button's handler enables it.
            m_listView.Enabled            = false;
            m_listView.SelectedIndexChanged += new EventHandler(OnTextChanged);
            base.TabPage.Controls.Add(m_listView);


            ColumnHeader col1             = new System.Windows.Forms.ColumnHeader();
            col1.Text                     = SydaTia.Localize.GetText(m_rm, "Label.Language.Text");
            col1.Name                     = "name";
            col1.Width                    = 200;
            m_listView.Columns.Add(col1);

            ColumnHeader col2             = new System.Windows.Forms.ColumnHeader();
            col2.Text                     = SydaTia.Localize.GetText(m_rm, "Label.NativeLanguage.Text");
            col2.Name                     = "name";
            // A width of -2 makes this last column stretch to fill the remaining width of the
            // list.
            col2.Width                    = -2;
            m_listView.Columns.Add(col2);

            // English is added unconditionally, independent of the satellite folders found below.
            CultureInfo ci                = new CultureInfo("en");
            ListViewItem listViewItemEn   = new ListViewItem("abc");
            listViewItemEn.Text           = ci.DisplayName;
            // The LCID is stored boxed as an int; GetLCID and the matching loop below unbox it
            // with a cast to int.
            listViewItemEn.Tag            = ci.LCID;
            listViewItemEn.SubItems.Add(ci.NativeName);
            m_listView.Items.Add(listViewItemEn);

            List<String> stringCultureInfo= this.GetPossibleCultureInfoStrings();

            foreach (String culture in stringCultureInfo)
            {
                // A folder whose name is not a valid culture name makes this constructor throw,
                // and Init does not catch it.
                CultureInfo c             = new CultureInfo(culture);
                ListViewItem listViewItem = new ListViewItem("abc");
                listViewItem.Text         = c.DisplayName;
                listViewItem.Tag          = c.LCID;
                listViewItem.SubItems.Add(c.NativeName);
                m_listView.Items.Add(listViewItem);
            }

            // Sorts by item text, which is the culture's display name in the first column.
            m_listView.Sorting            = System.Windows.Forms.SortOrder.Ascending;
            m_listView.Sort();

            DalmeRex.Language language    = new Language(m_database);
            int lcid                      = language.LCID;

            // An LCID of 0 is the stored marker for the operating-system language.
            if (lcid == 0)
            {
                m_radioOperatingSystem.Checked = true;
                m_listViewSelected         = null;
            }
            else
            {
                m_radioUserDefined.Checked = true;
                m_listView.Focus();
                // The loop does not stop at the first match, so if several rows share the LCID the
                // last one is selected. With no match, the user-defined option stays checked with
                // nothing selected.
                foreach (ListViewItem lvi in m_listView.Items)
                {
                    if ((int)lvi.Tag == lcid)
                    {
                        m_listViewSelected = lvi;
                        lvi.Selected       = true;
                    }
                }
            }
        
            base.TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
            base.TabPage.Resize += new EventHandler(OnResize);
            // Called once here so the initial layout is correct before any resize happens.
            OnResize(this, EventArgs.Empty);

            m_bDirty                      = false;
        }

        /// <summary>
        /// Scans the subfolders of the folder holding this class's assembly and returns each folder
        /// name that contains ModulService.resources.dll, so a folder ".../de" yields "de". Returns
        /// an empty list when there is no such folder.
        /// </summary>
        public List<String> GetPossibleCultureInfoStrings()
        {
            List<String> ret           = new     List<string>();
            
            FileInfo executableFile    = new     FileInfo(Assembly.GetAssembly(this.GetType()).Location);
            String[] subdirectoryEntries    = Directory.GetDirectories(executableFile.DirectoryName);
            foreach (String subdirectory in subdirectoryEntries)
            {
                if (File.Exists(Path.Combine(subdirectory, "ModulService.resources.dll")))
                {
                    String cultureString = Path.GetFileNameWithoutExtension(subdirectory);
                    ret.Add(cultureString);
                }
            }

            return ret;
        }

        private void OnResize(object sender, EventArgs e)
        {
            // Keeps the info box 90 pixels above the page bottom and lets the list fill the space
            // above it, leaving a 15-pixel gap. For example, with a page height of 500 and a list
            // top of 60, the info box top is 410 and the list height is 410 - 15 - 60 = 335.
            m_infoLanguage.Top         = TabPage.Height - 90;
            m_infoLanguage.Width       = TabPage.Width - 24;
            m_listView.Height          = m_infoLanguage.Top - 15 - m_listView.Top;
        }

        /// <summary>
        /// Returns 0 when the operating-system option is checked, and also when no single row is
        /// selected; otherwise it returns the selected row's LCID.
        /// </summary>
        private int GetLCID()
        {
            int ret                        = 0;

            if (m_radioOperatingSystem.Checked)
            {
                ret                        = 0;
            }
            else if (m_listView.SelectedItems.Count == 1)
            {
                ListViewItem lvi           = m_listView.SelectedItems[0];
                ret                        = (int)lvi.Tag;
            }
 
            return ret;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Events raised while the base does not report the page as selected are ignored.
            if (!Selected)
            {
                return;
            }

            DalmeRex.Language  language    = new Language(m_database);
            // The page becomes dirty only when the choice differs from the stored LCID, but
            // choosing the stored value again does not clear the flag.
            if (language.LCID != GetLCID())
            {
                m_bDirty                   = true;
                OnDirty();
            }
        }

        /// <summary>
        /// When dirty, saves the LCID and resets two machine-level config entries to empty. It
        /// returns RestartRequired even when nothing was saved.
        /// </summary>
        public override ApplyResult Apply()
        {
            if (m_bDirty)
            {
                DalmeRex.Language language = new Language(m_database);
                language.LCID              = GetLCID();

                DalmeRex.Config config     = new Config(m_database);
                config.setValueLongMachine("Fuels.Obbera350_2010", String.Empty);
                config.setValueLongMachine("Fuels.Obbera330_2010", String.Empty);
            }

            m_bDirty                       = false;
            return ApplyResult.RestartRequired;
        }

        /// <summary>
        /// When the tab is left, the single selected row is remembered; when the tab is shown
        /// again, the list is focused and that row is reselected.
        /// </summary>
        private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == this)
            {
                if (m_listView.SelectedItems.Count == 1)
                {
                    m_listViewSelected     = m_listView.SelectedItems[0];
                }
            }

            if (e.Tab == this)
            {
                if (m_listViewSelected != null)
                {
                    m_listView.Focus();
                    m_listViewSelected.Selected = true;
                }
            }
        }
    } // class
} // namespace
