/*
 * Event argument classes and matching delegate types for report entry forms, field editing and
 * chart requests. Entry field, form button and actual field arguments take their values in the
 * constructor and expose them read-only. The field added, field deleted and chart arguments use
 * settable auto-properties that are filled in after construction. Each delegate at the end pairs a
 * sender with one of these argument types.
 */
namespace BrateVan
{
	using System;
	using System.ComponentModel;
	using SydaTia;
	using Obbera.UI;
	using DalmeRex;

	/// <summary>
	/// The index, name and content are stored as given with no checks, so a null name or content
	/// reaches handlers unchanged.
	/// </summary>
	public class EntryFieldChangedEventArgs : EventArgs
	{
        #region members
        private int m_iIndex;
		private string m_strFieldName;
		private string m_strContent;
        #endregion
        #region c'tor
        public EntryFieldChangedEventArgs( int iIndex, string strFieldName, string strContent )
		{
			m_iIndex = iIndex;
			m_strFieldName = strFieldName;
			m_strContent = strContent;
		}
        #endregion

        #region public properties
        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index
		{
			get
			{
				return m_iIndex;
			}
		}

		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		public string FieldName
		{
			get
			{
				return m_strFieldName;
			}
		}

		/// <summary>
		/// Gets the content.
		/// </summary>
		public string Content
		{
			get
			{
				return m_strContent;
			}
		}
		#endregion

	}

	/// <summary>
	/// Button is a plain integer chosen by whoever raises the event; no mapping to button kinds is
	/// defined here.
	/// </summary>
	public class FormButtonEventArgs : EventArgs
	{
        #region members
        private int m_iIndex;
		private int m_iButton;
        #endregion
        #region c'tor
        public FormButtonEventArgs( int iIndex, int iButton )
		{
			m_iIndex = iIndex;
			m_iButton = iButton;
		}
        #endregion

        #region public properties
        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index
		{
			get
			{
				return m_iIndex;
			}
		}

		public int Button
		{
			get
			{
				return m_iButton;
			}
		}
        #endregion

    }

	/// <summary>
	/// Carries only the field text, with no name or index, so handlers must know from context which
	/// field changed.
	/// </summary>
	public class TActualFieldChangedEventArgs : EventArgs
	{
        #region members
        private string m_strFieldContent;
        #endregion
        #region c'tor
        public TActualFieldChangedEventArgs( string strFieldContent )
		{
			m_strFieldContent = strFieldContent;
		}
        #endregion

        #region public properties
        /// <summary>
        /// Gets the field content.
        /// </summary>
        public string FieldContent
		{
			get
			{
				return m_strFieldContent;
			}
		}
        #endregion
    }

	/// <summary>
	/// The affected field is held in a settable property that stays null until the raiser assigns
	/// it; the deleted-field arguments below work the same way.
	/// </summary>
	public class TFieldAddedEventArgs : EventArgs
	{

        #region public properties
        /// <summary>
        /// Gets or sets the report field.
        /// </summary>
        /// <value>The report field.</value>
        public TReportField ReportField { get; set; }
        #endregion

    }

	public class TFieldDeletedEventArgs : EventArgs
	{
        #region public properties
        /// <summary>
        /// Gets or sets the report field.
        /// </summary>
        /// <value>The report field.</value>
        public TReportField ReportField { get; set; }
        #endregion
    }

    /// <summary>
    /// Unlike the other argument classes, every property here is settable, so a handler can read
    /// the wanted width and height and use Stream, which its description names as the place for the
    /// image. Nothing here enforces either.
    /// </summary>
    public class TChartEventArgs : EventArgs
    {
        [Description("Height of the chart image ."), Category("TChart")]
        public int Height { get; set; }

        [Description("Width of the wanted chart image."), Category("TChart")]
        public int Width { get; set; }

        [Description("Stream to save the image in."), Category("TChart")]
        public System.IO.Stream Stream { get; set; }

		[Description(" ."), Category("TChart")]
		public TReport TReport { get; set; }
    }

	public delegate void EntryFieldChangedEventHandler( object sender, EntryFieldChangedEventArgs e );

	public delegate void FormButtonEventHandler( object sender, FormButtonEventArgs e );

	public delegate void TActualFieldChangedEventHandler( object sender, TActualFieldChangedEventArgs e );

	public delegate void TChartEventHandler( object sender, TChartEventArgs e );

	public delegate void TFieldAddedEventHandler( object sender, TFieldAddedEventArgs e );

	public delegate void TFieldDeletedEventHandler( object sender, TFieldDeletedEventArgs e );
}
