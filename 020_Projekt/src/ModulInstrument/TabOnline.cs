/*
 * A tab page for editing an online logger programme of twelve phase rows plus a loop flag, stored
 * as XML in machine configuration. Init builds one column of controls per setting, one row per
 * phase, and routes every edit to OnDirty. SetMeasureType records the measurement type name, finds
 * its number among the configured user types and loads that number's stored XML through
 * FillFromXML. Apply checks each phase's duration, writes all rows back to XML and stores it under
 * the key found by the same name search. Init must run first, because the other methods index the
 * control arrays it creates.
 */
using System;
using System.Xml;
using System.IO;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
// using NV.Controls;
// using Obbera.InstrumentBase.Data;
using Infragistics.Win.UltraWinTabControl;
// using Obbera.InstrumentBase;
using Obbera.UI.Option;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Overrides Init, SetMeasureType and Apply of TabPageLoggerPgm; the fields below hold the
	/// configuration access and the per-row control arrays that these overrides share.
	/// </summary>
	internal class TabOnline : TabPageLoggerPgm
	{
        //=========================================================================================
		// public (constructor)
		//=========================================================================================
		public TabOnline( ResourceManager rm, Database database )
		{
			// Only references are stored here; no controls exist until Init runs.
			m_database = database;
			m_rm = rm;
            // Stays empty until SetMeasureType is called; Apply matches stored type names against
            // this value, so an Apply before SetMeasureType searches for an empty name.
            m_strMeasureType = string.Empty;
			Text = Localize.GetText( m_rm, "Tab.OnlineProgram.Text" );
		}

        //=========================================================================================
		// public methods
		//=========================================================================================

		public override void Init()
		{
		    // The grid is a fixed number of pixels wide and tall, so scrolling lets a small tab
		    // page still reach every row and the info box.
		    TabPage.AutoScroll = true;
			
			// The three abort-condition labels start at (10,10) and are moved further down, once
			// the column positions are known, to sit above their column groups.
			m_labelAbortCondition = new TLabel( Localize.GetText( m_rm, "Label.AbortCondition.Text"), 10, 10 );
			TabPage.Controls.Add( m_labelAbortCondition );
			
			m_labelCondition1 = new TLabel( Localize.GetText( m_rm, "Label.AbortCondition1.Text"), 10, 10 );
			TabPage.Controls.Add( m_labelCondition1 );
			
			m_labelCondition2 = new TLabel( Localize.GetText( m_rm, "Label.AbortCondition2.Text"), 10, 10 );
			TabPage.Controls.Add( m_labelCondition2 );
			
			// Row tops are computed from this label's Bottom, so it must be created and placed
			// before any row control.
			m_labelDescription = new TLabel( Localize.GetText( m_rm, "Label.Description.Text"), 10, m_labelAbortCondition.Bottom + 4 );
			TabPage.Controls.Add( m_labelDescription );

            // nLeft walks the columns from left to right: description 10, phase 105, cycle 200,
            // duration 320, max count 440, channel 560, condition 655, limit 750.
            int nLeft = 10;

            m_textDescription = new TTextBox[MaxPhases];
            for( int i=0; i<MaxPhases; i++ )
            {
                m_textDescription[i] = new TTextBox();
                // Row i sits 8 pixels below the header plus i times (box height + 8); every other
                // column copies these tops, so this array fixes the row layout for the whole grid.
                m_textDescription[i].Top = m_labelDescription.Bottom + i * (m_textDescription[i].Height + 8) + 8;
                m_textDescription[i].Left = nLeft;
                m_textDescription[i].Width = 80;
                // Every editable control in the grid is wired to OnTextChanged, so any change
                // marks the page dirty.
                m_textDescription[i].TextChanged += new EventHandler( OnTextChanged );
                TabPage.Controls.Add( m_textDescription[ i ] );
            }

            nLeft += 95;
            m_labelPhase = new TLabel( Localize.GetText( m_rm, "Label.Phase.Text" ), nLeft, m_labelDescription.Top );
            TabPage.Controls.Add( m_labelPhase );
            m_comboPhase = new ComboBox[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
                m_comboPhase[i] = new TComboBox();
                m_comboPhase[i].DropDownStyle = ComboBoxStyle.DropDownList;
                m_comboPhase[i].Top = m_textDescription[i].Top;
                m_comboPhase[i].Left = nLeft;
                m_comboPhase[i].Width = 80;

                // Item order matters: FillFromXML and Apply store the SelectedIndex, 0 for gas and
                // 1 for rinse, and Apply's duration limits depend on it.
                m_comboPhase[i].Items.Add( Localize.GetText( m_rm, "Combo.PhaseGas.Text" ) );
                m_comboPhase[i].Items.Add(Localize.GetText(m_rm, "Combo.PhaseRinse.Text"));
                // DropDownList does not allow free text, so an index is set here to keep the
                // stored value within the two entries.
                m_comboPhase[i].SelectedIndex = 0;
                m_comboPhase[i].SelectedIndexChanged += new EventHandler(OnTextChanged);
                TabPage.Controls.Add(m_comboPhase[i]);
            }

            nLeft += 95;
            m_labelCycle = new TLabel(Localize.GetText(m_rm, "Label.Cycle.Text"), nLeft, m_labelDescription.Top);
            TabPage.Controls.Add(m_labelCycle);
            m_upDownCycle = new NumericUpDown[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
		        m_upDownCycle[i]         = new NumericUpDown();
				m_upDownCycle[i].Top     = m_textDescription[i].Top;
				m_upDownCycle[i].Left    = nLeft;
				m_upDownCycle[i].Width   = 80;
                m_upDownCycle[i].Minimum = 0;
                // A stored Cycle above 3600 cannot be set here and is skipped by FillFromXML's
                // catch, leaving the default of 1.
                m_upDownCycle[i].Maximum = 3600;
		        m_upDownCycle[i].ValueChanged += new EventHandler(OnTextChanged);
		        TabPage.Controls.Add(m_upDownCycle[i]);
            }
            
            nLeft += 120;
            m_labelDuration = new TLabel(Localize.GetText(m_rm, "Label.Duration.Text"), nLeft, m_labelAbortCondition.Bottom + 4);
            TabPage.Controls.Add(m_labelDuration);
            // Condition1 moves to the first column of its group (duration and max count), and
            // Condition2 and the main abort label follow below in the same way.
            m_labelCondition1.Left = nLeft;
            m_upDownDuration = new NumericUpDown[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
		        m_upDownDuration[i]         = new NumericUpDown();
				m_upDownDuration[i].Top     = m_textDescription[i].Top;
				m_upDownDuration[i].Left    = nLeft;
				m_upDownDuration[i].Width   = 80;
                m_upDownDuration[i].Minimum = 0;
                // The control accepts any non-negative int, but Apply only accepts a non-zero
                // duration of 1–240 for gas or 1–1440 for rinse.
                m_upDownDuration[i].Maximum = Int32.MaxValue;
		        m_upDownDuration[i].ValueChanged += new EventHandler(OnTextChanged);
		        TabPage.Controls.Add(m_upDownDuration[i]);
            }
            
            nLeft += 120;
            m_labelMaxCount = new TLabel(Localize.GetText(m_rm, "Label.MaxCount.Text"), nLeft, m_labelAbortCondition.Bottom + 4);
            TabPage.Controls.Add(m_labelMaxCount);
            m_labelCondition2.Left = nLeft;
            m_upDownMaxCount = new NumericUpDown[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
		        m_upDownMaxCount[i]         = new NumericUpDown();
				m_upDownMaxCount[i].Top     = m_textDescription[i].Top;
				m_upDownMaxCount[i].Left    = nLeft;
				m_upDownMaxCount[i].Width   = 80;
                m_upDownMaxCount[i].Minimum = 0;
                m_upDownMaxCount[i].Maximum = Int32.MaxValue;
		        m_upDownMaxCount[i].ValueChanged += new EventHandler(OnTextChanged);
		        TabPage.Controls.Add(m_upDownMaxCount[i]);
            }

            nLeft += 120;
            // The main abort-condition label is placed over the channel, condition and limit
            // columns.
            m_labelAbortCondition.Left = nLeft;
            m_labelChannel = new TLabel(Localize.GetText(m_rm, "Label.Channel.Text"), nLeft, m_labelDuration.Top);
            TabPage.Controls.Add(m_labelChannel);

            m_textChannel = new TTextBox[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
                m_textChannel[i] = new TTextBox();
                m_textChannel[i].Top = m_upDownDuration[i].Top;
                m_textChannel[i].Left = nLeft;
                m_textChannel[i].Width = 80;
                m_textChannel[i].TextChanged += new EventHandler(OnTextChanged);
                TabPage.Controls.Add( m_textChannel[ i ] );
            }

            nLeft += 95;
            m_labelCondition = new TLabel(Localize.GetText(m_rm, "Label.Condition.Text"), nLeft, m_labelDuration.Top);
            TabPage.Controls.Add(m_labelCondition);
            m_comboCondition = new ComboBox[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
                m_comboCondition[i] = new TComboBox();
                m_comboCondition[i].DropDownStyle = ComboBoxStyle.DropDownList;
                m_comboCondition[i].Top = m_upDownDuration[i].Top;
                m_comboCondition[i].Left = nLeft;
                m_comboCondition[i].Width = 80;

                // As with the phase combo, the stored value is the index, so this item order
                // defines what 0 and 1 mean in the XML.
                m_comboCondition[i].Items.Add(Localize.GetText(m_rm, "Combo.ConditionGT.Text"));
                m_comboCondition[i].Items.Add(Localize.GetText(m_rm, "Combo.ConditionLT.Text"));
                m_comboCondition[i].SelectedIndex = 0;
                m_comboCondition[i].SelectedIndexChanged += new EventHandler(OnTextChanged);
                TabPage.Controls.Add(m_comboCondition[i]);
            }

            nLeft += 95;
            m_labelLimit = new TLabel(Localize.GetText(m_rm, "Label.Limit.Text"), nLeft, m_labelDuration.Top);
            TabPage.Controls.Add(m_labelLimit);
            m_textLimit = new TTextBox[MaxPhases];
            for(int i = 0; i < MaxPhases; i++)
            {
                m_textLimit[i] = new TTextBox();
                m_textLimit[i].Top = m_upDownDuration[i].Top;
                m_textLimit[i].Left = nLeft;
                m_textLimit[i].Width = 80;
                // Masked to floating-point input; the text is still stored and loaded as a plain
                // string without parsing.
                m_textLimit[i].Masked = TTextBox.Mask.Floating;
                m_textLimit[i].TextChanged += new EventHandler(OnTextChanged);
                TabPage.Controls.Add( m_textLimit[ i ] );
            }

            m_checkLoop = new TCheckBox();
            m_checkLoop.Width = 400;
            m_checkLoop.Text = Localize.GetText( m_rm, "Check.Loop.Text" );
            m_checkLoop.Left = m_textDescription[0].Left;
            // Index 11 is the last row only while MaxPhases is 12; a smaller MaxPhases would make
            // this index fall outside the array.
            m_checkLoop.Top = m_textDescription[11].Bottom + 15;
            m_checkLoop.CheckedChanged += new EventHandler( OnTextChanged );
            TabPage.Controls.Add( m_checkLoop );

            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText( m_rm, "Info.AbortPhase.Text" );
            TabPage.Controls.Add( m_infoBox );

			//Lokale Methode für die Tab-Control-Größen
			TabPage.Resize += new EventHandler(OnResize);
		
		}

		//-----------------------------------------------------------------------------------------
		// OnResize
		//-----------------------------------------------------------------------------------------
		private void OnResize(object sender, EventArgs e)
		{
			// The info box spans the page width minus 24 and is 60 high; it is placed only on
			// resize, so its position depends on the first Resize event.
			m_infoBox.Left = 10;
			m_infoBox.Width = TabPage.Width - 24;
			// Keeps the box 90 pixels above the page bottom but never over the loop check box;
			// e.g. page height 500 gives top 410, but a check box bottom of 420 pushes it to 425.
			int nTop = TabPage.Height - 90;
			if (m_checkLoop.Bottom + 5 > nTop)
				nTop = m_checkLoop.Bottom + 5;
			
			m_infoBox.Top = nTop;
			m_infoBox.Height = 60;
			
		}

        //-----------------------------------------------------------------------------------------
        // OnTextChanged
        //-----------------------------------------------------------------------------------------
        private void OnTextChanged( object sender, EventArgs e )
        {
            // Values set by FillFromXML also raise these events when they change a control, so
            // loading a programme can mark the page dirty too.
            OnDirty();
        }
        //-----------------------------------------------------------------------------------------
        // SetMeasureType
        //-----------------------------------------------------------------------------------------
        public override void SetMeasureType( string strMeasureType )
        {
            // Stored before the search, so Apply uses this name even if no configured type matches
            // it.
            m_strMeasureType = strMeasureType;
            Config conf = new Config(m_database);
            // User measurement types are numbered from 10000 up to, but not including, NextNumber;
            // e.g. NextNumber 10003 checks 10000, 10001 and 10002, and a missing entry gives 10000
            // and no loop at all.
            string strCount = conf.getValueMachine("UserMeasType.NextNumber", "10000");
            int nCount = Convert.ToInt32(strCount);
            for (int i = 10000; i < nCount; i++)
            {
                string strPgm = conf.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
                // The first number whose stored name equals the given type wins; if none match,
                // FillFromXML is not called and the controls keep their previous values.
                if (strPgm == strMeasureType)
                {
                    // The programme XML for type number i is read from the matching Online key; an
                    // empty value still resets all rows to defaults in FillFromXML.
                    string strXML = conf.getValueLongMachine("UserMeasPgm.Online." + i.ToString(), string.Empty);
                    FillFromXML(strPgm, strXML);
                    break;
                }
            }
        }

        //-----------------------------------------------------------------------------------------
        // FillFromXML
        //-----------------------------------------------------------------------------------------
        private void FillFromXML( string strMeasureType, string strXML )
        {
            // Index of the row that the following end elements fill; it starts at row 0, so values
            // before any Section element go to the first row.
            int nSection = 0;
            string strInnerText = string.Empty;

            // Werte auf Default setzen
            for( int i=0; i<MaxPhases; i++ )
            {
                // Every row is reset first, so rows missing from the XML show these defaults:
                // empty text, duration 0, max count 100000, gas, cycle 1, first condition.
                m_textDescription[ i ].Text = string.Empty;
                m_upDownDuration[ i ].Value = 0;
                m_upDownMaxCount[ i ].Value = 100000;
                m_comboPhase[ i ].SelectedIndex = 0;
                m_upDownCycle[ i ].Value = 1;
                m_textChannel[ i ].Text = string.Empty;
                m_comboCondition[ i ].SelectedIndex = 0;
                m_textLimit[ i ].Text = string.Empty;
                
            }

            // With empty XML only the defaults above apply, and the loop check box keeps its
            // current state.
            if( strXML.Length > 0 )
            {
                StringReader sr = new StringReader( strXML );
                XmlTextReader reader = new XmlTextReader( sr );
                // Clearing the resolver keeps the reader from fetching external resources
                // referenced by the XML.
                reader.XmlResolver = null;

                while( reader.Read() )
                {
                    switch( reader.NodeType )
                    {
                        case XmlNodeType.Element:						
                            switch( reader.Name)
                            {
                                case "Section":
                                    if( reader.HasAttributes)
                                    {
                                        for( int i = 0; i <reader.AttributeCount; i++)
                                        {
                                            reader.MoveToAttribute( i );
                                            if( reader.Name == "Number" )
                                            {
                                                // The Number attribute is 1-based; Number="3"
                                                // selects row index 2, matching Apply, which writes
                                                // index + 1.
                                                nSection =  Convert.ToInt32( reader.Value ) - 1;
                                            }
                                        }
                                        // Returns the reader from the attribute to the element so
                                        // the next Read continues with the element's content.
                                        reader.MoveToElement();
                                    }
                                    // Clearing at each start element means an element with no text
                                    // node ends with an empty string instead of the text of an
                                    // earlier element.
                                    strInnerText = string.Empty;
                                    break;
                                default:
                                    strInnerText = string.Empty;
                                    break;
                            }
                            break;
                        
                        case XmlNodeType.EndElement:
                            switch( reader.Name )
                            {
                                case "Description":
                                    m_textDescription[nSection].Text = strInnerText;
                                    strInnerText = string.Empty;
                                    break;
                                case "Duration":
                                    // A value that is not an integer, or lies outside the
                                    // control's range (e.g. a negative duration), throws, and the
                                    // catch keeps the default set above.
                                    try
                                    {
                                        m_upDownDuration[nSection].Value = Convert.ToInt32( strInnerText );
                                    }
                                    catch{}
                                    strInnerText = string.Empty;
                                    break;
                                case "Phase":
                                    try
                                    {
                                        // An index other than 0 or 1 is rejected by the combo box
                                        // and caught here, leaving the gas default.
                                        m_comboPhase[nSection].SelectedIndex = Convert.ToInt32( strInnerText );
                                    }
                                    catch{}
                                    strInnerText = string.Empty;
                                    break;
                                case "MaxCount":
                                    try
                                    {
                                        m_upDownMaxCount[nSection].Value = Convert.ToInt32( strInnerText );
                                    }
                                    catch{}
                                    strInnerText = string.Empty;
                                    break;
                                case "Cycle":
                                    try
                                    {
                                        m_upDownCycle[nSection].Value = Convert.ToInt32( strInnerText );
                                    }
                                    catch{}
                                    strInnerText = string.Empty;
                                    break;
                                case "Channel":
                                    m_textChannel[nSection].Text = strInnerText;
                                    strInnerText = string.Empty;
                                    break;
                                case "Condition":
                                    try
                                    {
                                        m_comboCondition[nSection].SelectedIndex = Convert.ToInt32( strInnerText );
                                    }
                                    catch{}
                                    strInnerText = string.Empty;
                                    break;
                                case "Limit":
                                    m_textLimit[nSection].Text = strInnerText;
                                    strInnerText = string.Empty;
                                    break;
                                case "Loop":
                                    // Loop is written outside the Section elements and is not
                                    // indexed by nSection; only the text "1" checks the box.
                                    m_checkLoop.Checked = strInnerText == "1";
                                    strInnerText = string.Empty;
                                    break;
                            }
                            break;

                        case XmlNodeType.Text:
                            // Holds the most recent text node until the matching end element
                            // assigns it to a control.
                            strInnerText = reader.Value;
                            break;
                        
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                reader.Close();
                sr.Close();
            }
        }

        //-----------------------------------------------------------------------------------------
        // Apply
        //-----------------------------------------------------------------------------------------
        public override bool Apply()
        {
            // When Selected is false, returns true without validating or saving, so unsaved edits
            // are not written on this call.
            if( Selected == false )
                return true;
            
            // loop through phases 
            for(int i = 0; i < MaxPhases; i++)
            {
                int nDuration = (int)m_upDownDuration[i].Value;
                // A duration of 0 marks an unused row and skips the range check.
                if( nDuration != 0 )
                {
                    int nSel = m_comboPhase[i].SelectedIndex;
                    switch(nSel)
                    {
                        case 0: //gas
                            // Gas phases allow 1–240; e.g. 300 shows message 17029 and returns
                            // false, so nothing is written.
                            if(nDuration < 1 ||nDuration > 240)
                            {
                                Error.showError(m_rm, 17029);
                                return false;
                            }
                            break;
                        case 1: //rinse
                            // Rinse phases allow 1–1440; a larger value shows message 17030 and
                            // stops the save the same way.
                            if(nDuration < 1 ||nDuration > 1440)
                            {
                                Error.showError(m_rm, 17030);
                                return false;
                            }
                            break;
                    }
                }
            }
            StringWriter sw= new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartDocument();
            xtw.WriteStartElement("LoggerProgramme");
            // The section count is written for readers of the XML; FillFromXML does not read it.
            xtw.WriteElementString("Sections",MaxPhases.ToString());

            //schreibt für 12 Phasen die Daten in xml;
            for(int i = 0; i < MaxPhases; i++)
            {
                xtw.WriteStartElement("Section");
                // Written as index + 1, the 1-based form that FillFromXML converts back.
                xtw.WriteAttributeString("Number", (i + 1).ToString());
                xtw.WriteElementString("Description", m_textDescription[i].Text);
                // Numeric values are written as decimals without places, e.g. "15", which
                // Convert.ToInt32 in FillFromXML parses back.
                xtw.WriteElementString("Duration", m_upDownDuration[i].Value.ToString());
                xtw.WriteElementString("MaxCount", m_upDownMaxCount[i].Value.ToString());
                // Phase and Condition are stored as combo indexes, so changing the item order in
                // Init changes the meaning of saved programmes.
                xtw.WriteElementString("Phase", m_comboPhase[i].SelectedIndex.ToString());
                xtw.WriteElementString("Cycle", m_upDownCycle[i].Value.ToString());
                xtw.WriteElementString("Channel", m_textChannel[i].Text);
                xtw.WriteElementString("Condition", m_comboCondition[i].SelectedIndex.ToString());
                xtw.WriteElementString("Limit", m_textLimit[i].Text);

                xtw.WriteEndElement();
            }

            // Written once, after all sections and inside the root element, as "1" or "0".
            xtw.WriteElementString("Loop", m_checkLoop.Checked ? "1" : "0");
            xtw.WriteEndElement();
            xtw.WriteEndDocument();

            xtw.Close();

            Config conf = new Config(m_database);
            string strCount = conf.getValueMachine("UserMeasType.NextNumber", "10000");
            int nCount = Convert.ToInt32(strCount);
            // Repeats the same type-number search as SetMeasureType; if no number matches
            // m_strMeasureType, the XML is built but not stored, and true is still returned.
            for (int i = 10000; i < nCount; i++)
            {
                string strPgm = conf.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
                if (strPgm == m_strMeasureType)
                {
                    // Stored under the same numbered key that SetMeasureType read, so a later load
                    // shows these values.
                    conf.setValueLongMachine("UserMeasPgm.Online." + i.ToString(), sw.ToString());
                    break;
                }
            }

            return true;
        }

		#region private members

        //=========================================================================================
		// private const(s)/readonly
		//=========================================================================================
		private const int MaxPhases = 12;

        //=========================================================================================
		// private member/properties
		//=========================================================================================
        private ResourceManager m_rm = null;
        private Database m_database = null;
        /// <summary>
        /// The name set by SetMeasureType; Apply looks up the storage key by it.
        /// </summary>
        private string m_strMeasureType = null;

        private Label   m_labelAbortCondition = null;
        private Label   m_labelCondition1 = null;
        private Label   m_labelCondition2 = null;
        private Label   m_labelDescription = null;
        private Label   m_labelDuration = null;
	    private Label 	m_labelMaxCount = null;
	    private Label 	m_labelPhase = null;
	    private Label 	m_labelCycle = null;
	    private Label 	m_labelChannel = null;
        private Label   m_labelCondition = null;
	    private Label   m_labelLimit = null;
		    
	    /// <summary>
	    /// Each array holds one control per row, index 0 to MaxPhases − 1, filled in Init.
	    /// </summary>
	    private TextBox[] 	   m_textDescription		= null;
	    private NumericUpDown[] m_upDownDuration	= null;
	    private NumericUpDown[] m_upDownMaxCount	= null;
	    private ComboBox[]      m_comboPhase	    = null;
	    private NumericUpDown[] m_upDownCycle		= null;
	    private TextBox[]       m_textChannel		= null;
	    private ComboBox[]      m_comboCondition	= null;
	    /// <summary>
	    /// Typed as TTextBox, unlike the other text arrays, because Init sets its floating-point
	    /// mask.
	    /// </summary>
	    private TTextBox[]      m_textLimit          = null;

        private TCheckBox m_checkLoop = null;

        /// <summary>
        /// Sized and placed in OnResize, not in Init.
        /// </summary>
        private TInfoBox m_infoBox = null;

		#endregion //#region private members
	}

	/// <summary>
	/// Einheiten für Limits
	/// </summary>
	internal enum UnitLimit
	{
		none 	= 0,
		sec		= 1,
		min		= 2
	}
}
