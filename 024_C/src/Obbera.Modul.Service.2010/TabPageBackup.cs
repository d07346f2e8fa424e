/*
 * Builds the backup settings page: a folder box with a browse button, two period combos for full
 * and incremental backups, and a checkbox for saving online values, all loaded from Config in
 * Init. Edits set a dirty flag and call OnDirty through OnTextChanged, and Apply writes the
 * settings back only while that flag is set. Init must run before OnResize, Apply or the browse
 * handler, since all of them use the controls it creates. Each period combo is stored as an index
 * into m_strPeriods, so Init and Apply both depend on the order of that array.
 */
using System;
using System.IO;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using System.Drawing;
using System.Windows.Forms;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	class TabPageBackup : TabPageConfigure
	{
		private Database			m_database;
		private ResourceManager		m_rm;
		private TInfoBox			m_infoBox;
		private bool				m_bDirty;
		private TTextBox			m_textBoxBackupDir;
		/// <summary>
		/// This holds the real backup path. When the text box is read-only it shows a localized
		/// display name instead, so Apply saves this field and not the box text.
		/// </summary>
		private string				m_strBackupDir;
		private TEntryMask			m_entryBackup;
		private string[]			m_strPeriods;
		private TCheckBox			m_checkOnline;

		public TabPageBackup(ResourceManager rm, Database database)
		{
			m_bDirty		= false;
			m_rm			= rm;
			m_database		= database;
			Text			= SydaTia.Localize.GetText(m_rm, "Tab.DB.Text");
		}

		public override void Init()
		{
			Config config = new Config(m_database);

			((ScrollableControl)TabPage).AutoScroll = true;

			TLabel labelBackupDir = new TLabel(m_rm.GetString("Label.BackupDir.Text"), 10, 10);
			TabPage.Controls.Add(labelBackupDir);

			SydaTia.OSInfo osInfo = new SydaTia.OSInfo();
			m_textBoxBackupDir = new TTextBox();
			m_textBoxBackupDir.Location = new Point(10,40);
			m_textBoxBackupDir.Width = 500;
			m_strBackupDir = config.BackupDirectory;
			// On OS major version 6 or later the box is read-only and the folder can only be
			// changed through the browse button. On older versions the box holds the raw path and
			// can be typed into.
			if (int.Parse(osInfo.MajorVersion) >= 6)
			{
				m_textBoxBackupDir.ReadOnly = true;
				m_textBoxBackupDir.Text = SydaTia.LocalizedFilename.Get(m_strBackupDir);
			}
			else
			{
				m_textBoxBackupDir.Text = m_strBackupDir; 
			}
			TabPage.Controls.Add(m_textBoxBackupDir);

			TButtonX buttonX = new TButtonX(m_rm, "Search");
			buttonX.Location = new Point(525, 40);
			buttonX.Click += new EventHandler(OnButtonSearchClicked);
			TabPage.Controls.Add(buttonX);

			m_entryBackup = new TEntryMask();
			m_entryBackup.Location = new Point(10, m_textBoxBackupDir.Bottom + 40);
			TabPage.Controls.Add(m_entryBackup);

			// The position in this array is the number stored in the machine config, so the four
			// entries must keep this order for stored values to map back correctly.
			m_strPeriods		= new string[4];
			m_strPeriods[0]		= SydaTia.Localize.GetText(m_rm, "Period.Never.Text");
			m_strPeriods[1]		= SydaTia.Localize.GetText(m_rm, "Period.Daily.Text");
			m_strPeriods[2]		= SydaTia.Localize.GetText(m_rm, "Period.Weekly.Text");
			m_strPeriods[3]		= SydaTia.Localize.GetText(m_rm, "Period.Monthly.Text");

			m_entryBackup.AddLineCombo(m_rm.GetString("Label.FullBackupPeriod.Text"), "FullBackupPeriod", 200, 64, m_strPeriods, false);
			m_entryBackup.AddLineCombo(m_rm.GetString("Label.IncrBackupPeriod.Text"), "IncrBackupPeriod", 200, 64, m_strPeriods, false);

			SydaTia.FieldList fieldList = new SydaTia.FieldList();
			try
			{
				// Stored values are array indexes, and the defaults "2" and "1" pick the third and
				// second entries. A non-numeric or out-of-range value throws, the empty catch
				// swallows it, and Fill gets only the fields added before the throw.
				int pos = Convert.ToInt32(config.getValueMachine("FullBackupPeriod", "2"));
				fieldList.AddField("FullBackupPeriod", m_strPeriods[pos]);
				pos = Convert.ToInt32(config.getValueMachine("IncrBackupPeriod", "1"));
				fieldList.AddField("IncrBackupPeriod", m_strPeriods[pos]);
			}
			catch
			{
			}
			m_entryBackup.Fill(fieldList);

			m_checkOnline = new TCheckBox();
			m_checkOnline.AutoSize = true;
			m_checkOnline.Left = 10;
			m_checkOnline.Top = m_entryBackup.Bottom + 15;
			m_checkOnline.Text = SydaTia.Localize.GetText(m_rm, "Check.SaveOnline.Text");
			m_checkOnline.Checked = config.BackupOnlineValues;
			// The handler is attached after Checked is set, so loading the stored value does not
			// mark the page dirty; the same holds for the two handlers at the end of Init.
			m_checkOnline.CheckedChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add(m_checkOnline);

			m_infoBox = new TInfoBox(SydaTia.Localize.GetText(m_rm, "Infobox.Backup.Text"), 10, m_checkOnline.Bottom + 20, 500, 80);
			TabPage.Controls.Add(m_infoBox);

			TabPage.Resize += new EventHandler(OnResize);
			OnResize(this, EventArgs.Empty);

			m_entryBackup.TextChanged += new System.EventHandler(this.OnTextChanged);
			m_textBoxBackupDir.TextChanged += new EventHandler(OnTextChanged);
		}

		/// <summary>
		/// The info box sits 90 px above the page bottom but never less than 20 px below the
		/// checkbox. For example, with a checkbox bottom of 200, a page 250 high gives top 220 and
		/// a page 400 high gives 310.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			int top = m_checkOnline.Bottom + 20;
			if (TabPage.Height-90 > top) top = TabPage.Height-90;
			m_infoBox.Top = top;
			m_infoBox.Width = TabPage.Width-30;
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}

		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config = new Config(m_database);

				// In the editable case a missing folder is created first. If that fails, the error
				// is shown, focus returns to the box and Failed is returned before any setting is
				// written, so the page stays dirty.
				if (!m_textBoxBackupDir.ReadOnly)
				{
					string strProposedDir = m_textBoxBackupDir.Text;

					if (!Directory.Exists(strProposedDir))
					{
						try
						{
							Directory.CreateDirectory(strProposedDir);
						}
						catch
						{
							m_textBoxBackupDir.ErrorString = m_rm.GetString("Error.19001");
							Obbera.UI.Errors.Error.showError(m_rm, 19001);
							m_textBoxBackupDir.Focus();
							return ApplyResult.Failed;
						}
					}

					m_textBoxBackupDir.ErrorString = string.Empty;
					config.BackupDirectory = strProposedDir;
				}
				else
				{
					config.BackupDirectory = m_strBackupDir;
				}

				SydaTia.FieldList fieldList = new SydaTia.FieldList();

				m_entryBackup.Read(fieldList);
				// Both last-backup timestamps are reset to DateTime.MinValue whenever changed
				// settings are applied.
				config.LastFullBackup = DateTime.MinValue;
				config.LastIncrementalBackup = DateTime.MinValue;

				// If a combo text matches no entry, the loop leaves these fallbacks, which equal
				// Init's defaults. Otherwise the match turns the displayed text back into its
				// index.
				int posFull = 2;
				int posIncr = 1;

				for (int i = 0; i < m_strPeriods.Length; i++)
				{
					if (m_strPeriods[i].Equals(fieldList.GetField("FullBackupPeriod")))
						posFull = i;
					if (m_strPeriods[i].Equals(fieldList.GetField("IncrBackupPeriod")))
						posIncr = i;
				}
				config.setValueMachine("FullBackupPeriod", posFull.ToString());
				config.setValueMachine("IncrBackupPeriod", posIncr.ToString());
				config.BackupOnlineValues = m_checkOnline.Checked;

				m_bDirty = false;
			}

			return ApplyResult.OK;
		}

		private void OnButtonSearchClicked(object sender, EventArgs e)
		{
			Obbera.UI.Vista.VFolderBrowserDialog folderBrowserDialog = new Obbera.UI.Vista.VFolderBrowserDialog();
			folderBrowserDialog.Description = SydaTia.Localize.GetText(m_rm, "SelectBackupFolder");
			// When the box shows a localized name, the dialog starts at the real stored path;
			// otherwise it starts at the typed text.
			if (m_textBoxBackupDir.ReadOnly)
			{
				folderBrowserDialog.SelectedPath = m_strBackupDir;
			}
			else
			{
				folderBrowserDialog.SelectedPath = m_textBoxBackupDir.Text;
			}

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				m_strBackupDir = folderBrowserDialog.SelectedPath;
				m_textBoxBackupDir.Text = SydaTia.LocalizedFilename.Get(m_strBackupDir);
			}
		}
	}
}
