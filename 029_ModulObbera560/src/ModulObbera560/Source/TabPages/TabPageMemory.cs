/*
 * Lets the user save the device's memory to a .bin file and load such a file back into the device.
 * Init builds the export and import buttons and hooks up their handlers. The Connected setter
 * enables or disables both buttons together, so Init must run before Connected is set. Export
 * writes the DeviceMemory byte array to the chosen file. Import reads the file and assigns the
 * bytes to DeviceMemory. Both handlers show error 24014 if anything in their try block throws.
 */
#region ================================== USINGs ==================================

using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera560;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Vista;

#endregion

namespace Obbera.Modul.Obbera560.TabPages
{
	/// <summary>
	/// Tab Memory
	/// </summary>
	internal class TabPageMemory : TabPageConfig
	{
		private ResourceManager m_rm;
		private Database m_database;
		private ElnoRex.Obbera560.Obbera560 m_device;

		private TButtonX m_buttonExport;
		private TButtonX m_buttonImport;
		
		/// <summary>
		/// Holds the last value passed to Connected; this class only ever writes it.
		/// </summary>
		private bool m_bConnected;

#region ================================= CONSTRUCTOR =================================

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="rm">Resource-Manager</param>
		/// <param name="database">Datenbank</param>
		public TabPageMemory(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			
			Text = Localize.GetText(m_rm, "Tab.Memory.Text");
		}

#endregion

#region ================================== METHODs ==================================

		/// <summary>
		/// Seite erstellen
		/// </summary>
		public override void Init()
		{
			TabPage.AutoScroll = true;

			m_buttonExport = new TButtonX(m_rm, "ExportMemory");
			m_buttonExport.Left = 10;
			m_buttonExport.Top = 10;
			m_buttonExport.Click += new EventHandler(OnExportMemory);
			TabPage.Controls.Add(m_buttonExport);

			m_buttonImport = new TButtonX(m_rm, "ImportMemory");
			m_buttonImport.Left = 10;
			m_buttonImport.Top = 50;
			m_buttonImport.Click += new EventHandler(OnImportMemory);
			TabPage.Controls.Add(m_buttonImport);

			// This must come after both buttons exist, because the setter dereferences them; it
			// keeps them disabled until a device connects.
			Connected = false;
						
			// Lays out the page once before the Resize subscription takes over.
			OnResizePage(this, EventArgs.Empty);
			
			TabPage.Resize += new EventHandler(OnResizePage);
		}
		
		/// <summary>
		/// Setzt die zu bearbeitenden Geräteobjekte.
		/// </summary>
		public override ElnoRex.Obbera560.Obbera560 Device
		{
			get
			{
				return m_device;
			}
			set
			{
				m_device = value;
			}
		}
		
		/// <summary>
		/// Connect-Flag setzen
		/// </summary>
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
												
				m_buttonExport.Enabled = m_bConnected;
				m_buttonImport.Enabled = m_bConnected;
			}
		}
		
		/// <summary>
		/// Formatierung der Seite beim Resize
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// EventHandler für den Button "ExportMemory"
		/// </summary>
		private void OnExportMemory(object sender, EventArgs e)
		{
			// Filedialog
			SaveFileDialog m_fileDialog = new SaveFileDialog();
			m_fileDialog.Filter = Localize.GetText(m_rm, "File.BinaryFile.Text") + " (*.bin)|*.bin";
			if (m_fileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// The wait cursor is reset to the default on both the success path and the catch path.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Memory in Datei Schreiben
				FileStream fs = new FileStream(m_fileDialog.FileName, FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fs);
				// BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the
				// file holds exactly the memory image that import reads back. A null DeviceMemory
				// throws here and ends in the catch.
				bw.Write(m_device.DeviceMemory);
				bw.Close();
				fs.Close();

				Cursor.Current = Cursors.Default;
			}
			catch
			{
				Cursor.Current = Cursors.Default;
				Error.showError(TabPage, m_rm, 24014);
			}
		}

		/// <summary>
		/// EventHandler für den Button "ImportMemory"
		/// </summary>
		private void OnImportMemory(object sender, EventArgs e)
		{
			// Filedialog
			VOpenFileDialog m_fileDialog = new VOpenFileDialog();
			m_fileDialog.CheckFileExists = true;
			m_fileDialog.Multiselect = false;
			m_fileDialog.Filter = Localize.GetText(m_rm, "File.BinaryFile.Text") + " (*.bin)|*.bin";
			if (m_fileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Memory aus Datei lesen und ins Gerät schreiben
				FileStream fs = new FileStream(m_fileDialog.FileName, FileMode.Open);
				BinaryReader br = new BinaryReader(fs);
				// ReadBytes returns at most 1048576 bytes and returns fewer when the file is
				// shorter. An empty file yields an empty array, which is still assigned to the
				// device.
				byte[] memory = br.ReadBytes(1048576);
				br.Close();
				fs.Close();

				// This runs only after the file has been fully read. An exception from the device
				// lands in the same catch and shows the same error as a file failure.
				m_device.DeviceMemory = memory;
				Cursor.Current = Cursors.Default;
			}
			catch
			{
				Cursor.Current = Cursors.Default;
				Error.showError(TabPage, m_rm, 24014);
			}
		}

#endregion
		
	} // class TabPageMemory

} // namespace Obbera.Modul.Obbera560.TabPages
