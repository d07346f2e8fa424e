using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Messleitfaden
    /// </summary>
    public class MeasurementGuide : Interface
    {
		#region Membervariablen
        ResourceManager m_rm = null;
		#endregion

        #region Konstruktor
        public MeasurementGuide()
        {
			// Texts and the bitmap are looked up under this base name in the assembly that defines
			// this type.
			m_rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);                           
        }
        #endregion

		#region Methoden
        /// <summary>
		/// Soll das Modul angezeigt werden? 
		/// </summary>
		/// <returns>true, wenn das Modul angezeigt werden soll, false wenn nicht.</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// Visibility depends only on the compliance-test flag in the config. The program type
			// and user rights are not consulted.
			return config.HasComplianceTest;
		}

		/// <summary>
		/// Gibt den Namen der Kategorie zurueck in der dieses Modul gezeigt werden soll.
		/// </summary>
		/// <returns>Kategoriename</returns>
		public override string GetCategory()
        {	
			return Localize.GetText(m_rm, "Category.Compliance.Text");
        }

		/// <summary>
		/// Gibt den Namen des Modul zurueck.
		/// </summary>
		/// <returns>Modulname</returns>
		public override string GetName()
        {	
			string modulName = Localize.GetText(m_rm, "Name.MeasurementGuide.Text");
            return modulName;
        }
		/// <summary>
		/// Ermittelt die Anzeigereihenfolge innerhalb der Modulkategorie.
		/// </summary>
		/// <returns>Anzeigereihenfolge.</returns>
		public override int GetIndex()
        {
            // Sort position within the Compliance category. Only the relative order against other
            // modules matters.
            return 3820;
        }

        /// <summary>
        /// Ressource für die Programmtaste (Menü Module)
        /// </summary>
        /// <returns>Bild für die Programmtaste aus der Resourcedatei</returns>
        public override Bitmap GetBitmap() 
        {
            // Bitmap lesen
			Bitmap bitmap = (Bitmap)m_rm.GetObject("MeasurementGuide.Bitmap");
			return bitmap;
        }

        /// <summary>
        /// Aktivierung von Grundeinstellungen für das Modul:
        /// Diese Metode wird aufgerufen, wenn das Modul gestartet wird.
		/// Enbabling des Compliance-Testing
        /// </summary>
		/// <returns>ResourceId für den Wizard für den Start-Schritt.</returns>
		public override int Activate(Panel panel, DalmeRex.Database database)
        {
			// On every start, the guide display switch is turned on and the pre-test, post-test
			// and source-test switches are cleared with empty strings. No earlier selection of
			// those three survives a new activation.
			Config config = new Config(database);
			
			// Aktivierung des "MessleitfadenAnzeigen"-Schalters            
			config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(true));
			// Deaktivierung des "Vormessung"-Schalters innerhalb der Config-Datenbank	
			config.setValue("ComplianceTesting.PretestMeasurement", String.Empty);
			// Deaktivierung des "Nachmessung"-Schalters innerhalb der Config-Datenbank	
			config.setValue("ComplianceTesting.PosttestMeasurement", String.Empty);
			// Deaktivierung des "Emissions-MessungIn"-Schalters innerhalb der Config-Datenbank	
			config.setValue("ComplianceTesting.SourcetestMeasurement", String.Empty);
			
			return 3830;           
        }


        /// <summary>
        /// Deaktiverung des Moduls: 
        /// Diese Metode wird aufgerufen, wenn das Modul verlassen wird.
        /// </summary>
		/// <returns>Gibt true, wenn die Deativerung geklappt hat, false, wenn sie fehlgeschlagen ist.</returns>
        public override bool Deactivate()
        {
			// kein deaktivieren nötig
			return true;
        }
		#endregion
    }
}
