/*
 * Builds the colour-scheme page: four radio buttons for Blue, Black, Silver and a user colour,
 * plus a colour button that is enabled only for the user choice. Unlike the other settings pages,
 * it does not wait for Apply. Each radio change writes the scheme to Config and to the shared
 * ColorScheme instance at once and then refreshes the top-level form, and each colour change
 * stores the user colour straight away. Init must run first, because the handlers and OnResize use
 * the controls it creates.
 */
using System;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using System.Windows.Forms;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	class TabPageColorScheme : TabPageConfigure
	{
		Database			m_database;
		ResourceManager		m_rm;
		TRadioButton		m_radioOffice2007Blue;
		TRadioButton		m_radioOffice2007Black;
		TRadioButton		m_radioOffice2007Silver;
		TRadioButton		m_radioOffice2007User;
		TColorButton		m_colorButton;
		TInfoBox			m_infoNextStart;

		public TabPageColorScheme(ResourceManager rm, Database database)
		{
			m_rm			= rm;
			m_database		= database;
			Text			= SydaTia.Localize.GetText(m_rm, "Tab.ColorScheme.Text");
		}

		public override void Init()
		{
			Config config = new Config(m_database);
			// The scheme is read once, before the controls are built, and the switch below checks
			// the matching radio button.
			Obbera.UI.ColorSchemeType scheme=config.ColorSchemeType;

  			m_radioOffice2007Blue = new TRadioButton();
			m_radioOffice2007Blue.AutoSize = true;
			m_radioOffice2007Blue.Left = 10;
			m_radioOffice2007Blue.Top = 10;
			m_radioOffice2007Blue.Width = 200;
			m_radioOffice2007Blue.Text = SydaTia.Localize.GetText(m_rm, "Label.ColorOffice2007Blue.Text"); 
			
			TabPage.Controls.Add(m_radioOffice2007Blue);

			m_radioOffice2007Black = new TRadioButton();
			m_radioOffice2007Black.AutoSize = true;
			m_radioOffice2007Black.Left = 10;
			m_radioOffice2007Black.Top = m_radioOffice2007Blue.Bottom + 8;
			m_radioOffice2007Black.Width = 200;
			m_radioOffice2007Black.Text = SydaTia.Localize.GetText(m_rm, "Label.ColorOffice2007Black.Text"); 
			
			TabPage.Controls.Add(m_radioOffice2007Black);

			m_radioOffice2007Silver = new TRadioButton();
			m_radioOffice2007Silver.AutoSize = true;
			m_radioOffice2007Silver.Left = 10;
			m_radioOffice2007Silver.Top = m_radioOffice2007Black.Bottom + 8;
			m_radioOffice2007Silver.Width = 200;
			m_radioOffice2007Silver.Text = SydaTia.Localize.GetText(m_rm, "Label.ColorOffice2007Silver.Text"); 
			
			TabPage.Controls.Add(m_radioOffice2007Silver);

			m_radioOffice2007User = new TRadioButton();
			m_radioOffice2007User.AutoSize = true;
			m_radioOffice2007User.Left = 10;
			m_radioOffice2007User.Top = m_radioOffice2007Silver.Bottom + 8;
			m_radioOffice2007User.Width = 200;
			m_radioOffice2007User.Text = SydaTia.Localize.GetText(m_rm, "Label.ColorUser.Text"); 
			
			TabPage.Controls.Add(m_radioOffice2007User);

			m_colorButton = new TColorButton();
			m_colorButton.ColorButton=config.UserColor;
			m_colorButton.LivePreview=true;
			m_colorButton.Left = m_radioOffice2007User.Right+10;
			m_colorButton.Top = m_radioOffice2007User.Top;
			TabPage.Controls.Add(m_colorButton);

			m_infoNextStart = new TInfoBox();
			m_infoNextStart.Text = SydaTia.Localize.GetText(m_rm, "Infobox.ColorScheme.Text");
			m_infoNextStart.Left = 10;
			// This position is provisional; OnResize, called at the end of Init, moves the box to
			// 90 px above the page bottom.
			m_infoNextStart.Top = m_radioOffice2007Silver.Bottom + 25;
			m_infoNextStart.Height = 80;
			TabPage.Controls.Add(m_infoNextStart);

			// Any scheme other than Blue, Silver or User checks the Black button. The colour
			// button is enabled only for User, the same rule OnTextChanged keeps later.
			switch(scheme)
			{
				case Obbera.UI.ColorSchemeType.Blue:
					m_radioOffice2007Blue.Checked = true;
					m_colorButton.Enabled=false;
					break;
				case Obbera.UI.ColorSchemeType.Silver:
					m_radioOffice2007Silver.Checked = true;
					m_colorButton.Enabled=false;
					break;
				case Obbera.UI.ColorSchemeType.User:
					m_radioOffice2007User.Checked = true;
					m_colorButton.Enabled=true;
					break;
				default:
					m_radioOffice2007Black.Checked = true;
					m_colorButton.Enabled=false;
					break;
			}

			// The handlers are attached only after the initial selection is made, so setting it
			// does not write the scheme back to Config.
			m_radioOffice2007Blue.CheckedChanged	 += new System.EventHandler(this.OnTextChanged);			
			m_radioOffice2007Black.CheckedChanged	 += new System.EventHandler(this.OnTextChanged);
			m_radioOffice2007Silver.CheckedChanged	 += new System.EventHandler(this.OnTextChanged);			
			m_radioOffice2007User.CheckedChanged	 += new System.EventHandler(this.OnTextChanged);
			m_colorButton.ColorChanged+= new System.EventHandler(OnColorButtonClicked);

			TabPage.Resize += new EventHandler(OnResize);
			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// The box is pinned 90 px above the bottom and made 24 px narrower than the page, with no
		/// minimum top. For example, a page 200 high and 600 wide gives top 110 and width 576.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			m_infoNextStart.Top = TabPage.Height - 90;
			m_infoNextStart.Width = TabPage.Width - 24;
		}


		/// <summary>
		/// All four radio buttons share this handler. Switching the selection raises CheckedChanged
		/// on both the old and the new button, and each call writes whichever button is now checked
		/// to Config and to the live ColorScheme, so both calls store the same value.
		/// </summary>
		void OnTextChanged(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			Obbera.UI.ColorScheme colorScheme = Obbera.UI.ColorScheme.Instance;
			if(m_radioOffice2007Blue.Checked == true)
			{
				config.ColorSchemeType = Obbera.UI.ColorSchemeType.Blue;
				colorScheme.ColorSchemeType = Obbera.UI.ColorSchemeType.Blue;
				m_colorButton.Enabled=false;
			}
			if(m_radioOffice2007Black.Checked == true)
			{
				config.ColorSchemeType = Obbera.UI.ColorSchemeType.Black;
				colorScheme.ColorSchemeType = Obbera.UI.ColorSchemeType.Black;
				m_colorButton.Enabled=false;
			}
			if(m_radioOffice2007Silver.Checked == true)
			{
				config.ColorSchemeType = Obbera.UI.ColorSchemeType.Silver;
				colorScheme.ColorSchemeType = Obbera.UI.ColorSchemeType.Silver;
				m_colorButton.Enabled=false;
			}
			if(m_radioOffice2007User.Checked == true)
			{
				config.ColorSchemeType = Obbera.UI.ColorSchemeType.User;
				colorScheme.ColorSchemeType = Obbera.UI.ColorSchemeType.User;
				m_colorButton.Enabled=true;
			}
			// Update form, will be done recursive to all forms of a modul but not 
			// across multiple moduls
			Form topForm = (Form)this.TabPage.TopLevelControl;
			topForm.Refresh();
		}
		
		/// <summary>
		/// Stores the picked colour in Config and switches only the live ColorScheme to User; the
		/// stored scheme type is left to the radio handler. This event can only come while User is
		/// checked, because the button is disabled otherwise.
		/// </summary>
		void OnColorButtonClicked(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			Obbera.UI.ColorScheme colorScheme = Obbera.UI.ColorScheme.Instance;
			config.UserColor=m_colorButton.ColorButton;
			colorScheme.ColorSchemeType = Obbera.UI.ColorSchemeType.User;
		}

		/// <summary>
		/// Every change is saved in the handlers as it happens, so there is nothing left to write
		/// here.
		/// </summary>
		public override ApplyResult Apply()
		{
			return ApplyResult.OK;
		}
	}
}
