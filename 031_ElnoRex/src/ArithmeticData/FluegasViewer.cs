using System;
using System.Resources;

using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using SydaTia;

namespace ElnoRex.FluegasMatrix
{
	internal class FluegasViewer : UserControl
	{
		FluegasValue m_actualValue;
		ResourceManager m_rm;
		float m_fLimitO2;
		float m_fLimitCO;
		float m_fLimitCO2;

		public FluegasViewer()
		{
			// bei Resize nicht nur Client-Bereich, sondern den gesamten Bereich des Controls (inkl. Scroll-Bars)
			// löschen und neu zeichnen
			SetStyle(ControlStyles.ResizeRedraw, true);
			// Doppel-Pufferung aktivieren, damit Neuzeichnen schneller geht und ohne Flackern erfolgt
			this.SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);

			// transparenten Hintergrund vereinbaren
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			// This needs SupportsTransparentBackColor set above, otherwise WinForms throws.
			this.BackColor=Color.Transparent;

			this.Font = Obbera.UI.UIDefaults.DialogFont;

            // resource-manager erzeugen und mit Ressourcen unseres Assembly bestücken
            m_rm = new ResourceManager("ElnoRex.ElnoRex", GetType().Assembly);

			// set values to zero
			m_fLimitO2 = 0;
			m_fLimitCO = 0;
			m_fLimitCO2 = 0;

			this.ActualValue = new FluegasValue();
		}

		#region Eigenschaften

		public FluegasValue ActualValue
		{
			get
			{
				return m_actualValue;
			}
			set
			{
				// OnPaint reads this object without a null check, so it must not be null.
				m_actualValue = value;
				Invalidate();
			}
		}
		#endregion

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// set graphics-object
			Graphics g = e.Graphics;

			// let's call base paint!
			base.OnPaint(e);

			// Five rows with a 10 px gap after each, and the 40 reserves the gaps. Height 240
			// gives 40 px rows at y = 0, 50, 100, 150, 200.
			int iLineHeight = (Height-40)/5;

			string[] strNames=new string[5];

			// Type 0 also stays for temperature and qA, which are never compared against a limit.
			int[] arrType=new int[5];
			for(int i=0; i<arrType.Length; i++)
				arrType[i]=0;	// default: keine Farbe

			// O2: typischerweise <21 %vol, Obergrenze im LF <10 %vol
			strNames[0]=Localize.GetText(m_rm, "Ident.O2");
			// CO2: typischerweise 0-20 %vol, oberhalb CO2max <20 %vol
			strNames[1]=Localize.GetText(m_rm, "Ident.CO2");
			// CO: typischerweise 0-x ppm, Obergrenze im LF <300 ppm brutto
			strNames[2]=Localize.GetText(m_rm, "Ident.CO");
			// TA: typischerweise -20-100 °C, Obergrenze im LF <????? °C
			strNames[3]=Localize.GetText(m_rm, "Ident.AT");
			// qA: typischerweise 0-20 %vol, Obergrenze im LF <75 %vol
			strNames[4]=Localize.GetText(m_rm, "Ident.qA");

			// O2: typischerweise <21 %vol, Obergrenze im LF <10 %vol
			string[] strValues=new string[5];
			if(Single.IsNaN(ActualValue.O2))
				strValues[0]="- "+Unit.GetUnitName(Einheit.VolProz);
			else
			{
				strValues[0]=ActualValue.O2.ToString("F1")+" "+Unit.GetUnitName(Einheit.VolProz);
				// Green below the limit, red otherwise. With the default limit of 0, any
				// non-negative reading shows red.
				if(ActualValue.O2<m_fLimitO2)
					arrType[0]=1;
				else
					arrType[0]=2;
			}
			// CO2: typischerweise 0-20 %vol, oberhalb CO2max <20 %vol
			if(Single.IsNaN(ActualValue.CO2))
				strValues[1]="- "+Unit.GetUnitName(Einheit.VolProz);
			else
			{
				strValues[1]=ActualValue.CO2.ToString("F2")+" "+Unit.GetUnitName(Einheit.VolProz);
				// Unlike O2 and CO, CO2 counts as in range above its limit.
				if(ActualValue.CO2>m_fLimitCO2)
					arrType[1]=1;
				else
					arrType[1]=2;
			}
			// CO: typischerweise 0-x ppm, Obergrenze im LF <300 ppm brutto
			if(Single.IsNaN(ActualValue.CO))
				strValues[2]="- "+Unit.GetUnitName(Einheit.ppm);
			else
			{
				strValues[2]=ActualValue.CO.ToString("F0")+" "+Unit.GetUnitName(Einheit.ppm);
				if(ActualValue.CO<m_fLimitCO)
					arrType[2]=1;
				else
					arrType[2]=2;
			}
			// TA: typischerweise -20-100 °C, Obergrenze im LF <????? °C
			if(Single.IsNaN(ActualValue.FluegasTempCelsius))
			{
				// Celsius wins, and Fahrenheit is shown only when Celsius is missing. If both are
				// missing, the dash carries °C.
				if(Single.IsNaN(ActualValue.FluegasTempFahrenheit))
					strValues[3]="- "+Unit.GetUnitName(Einheit.GradC);
				else
					strValues[3]=ActualValue.FluegasTempFahrenheit.ToString("F1")+" "+Unit.GetUnitName(Einheit.GradF);
			}
			else
				strValues[3]=ActualValue.FluegasTempCelsius.ToString("F1")+" "+Unit.GetUnitName(Einheit.GradC);

			// qA: typischerweise 0-20 %vol, Obergrenze im LF <75 %vol
			if(Single.IsNaN(ActualValue.qA))
				strValues[4]="- "+Unit.GetUnitName(Einheit.VolProz);
			else
				strValues[4]=ActualValue.qA.ToString("F2")+" "+Unit.GetUnitName(Einheit.VolProz);

			// A quarter of a row, but at least 1, because Font rejects a size of 0 on a very short
			// control.
			using (Font fnt = new Font("Arial", Math.Max(1, iLineHeight/4), FontStyle.Bold))
			{
				StringFormat sf=new StringFormat();
				sf.Alignment=StringAlignment.Center;
				sf.LineAlignment=StringAlignment.Center;

				for(int i=0; i<5; i++)
				{
					// background
					Brush myBr=null;
					// arrType only holds 0, 1 or 2, so a brush is always assigned.
					switch(arrType[i])
					{
						case 0:	
							myBr=new SolidBrush(Color.White);		// weiß: undefiniert
							break;
						case 1:	
							myBr=new SolidBrush(Color.FromArgb(160, 255, 160));		// grün: im Bereich
							break;
						case 2:	
							myBr=new SolidBrush(Color.FromArgb(255, 160, 160));		// rot: nicht im Bereich
							break;
					}
					// The -1 keeps the border drawn next inside the control.
					g.FillRectangle(myBr, 0, i*(iLineHeight+10), Width-1, iLineHeight-1);
					myBr.Dispose();
					g.DrawRectangle(Pens.Black, 0, i*(iLineHeight+10), Width-1, iLineHeight-1);

					// draw text name
					Rectangle rc1=new Rectangle(0, i*(iLineHeight+10), Width-1, iLineHeight/2);
					g.DrawString(strNames[i], fnt, Brushes.Black, rc1, sf);

					Rectangle rc=new Rectangle(0, i*(iLineHeight+10)+iLineHeight/2, Width-1, iLineHeight/2);
					g.DrawString(strValues[i], fnt, Brushes.Black, rc, sf);
				}
			}
		}

		#region Eigenschaften
		public float LimitO2
		{
			get
			{
				return m_fLimitO2;
			}
			set
			{
				// Setting a limit does not repaint. It takes effect on the next paint, e.g. after
				// ActualValue is set or a resize.
				m_fLimitO2=value;
			}
		}

		public float LimitCO
		{
			get
			{
				return m_fLimitCO;
			}
			set
			{
				m_fLimitCO=value;
			}
		}

		public float LimitCO2
		{
			get
			{
				return m_fLimitCO2;
			}
			set
			{
				m_fLimitCO2=value;
			}
		}
		#endregion
	}
}
