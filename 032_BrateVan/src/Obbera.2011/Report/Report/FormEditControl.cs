namespace BrateVan {
	using System;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using Infragistics.Win;
	using DalmeRex;
	using Obbera.UI;
	using Obbera.UI.Controls;
	using SydaTia;
	using NValidate;

	#region EventHandler

	public delegate void TChartEventHandler(Object sender, TChartEventArgs e);

	public class TChartEventArgs: System.EventArgs
	{
		public TChartEventArgs(bool bLoadChart, string strParameter)
		{
			this.bLoadChart=bLoadChart;
			this.strParameter=strParameter;
		}
		public TChartEventArgs(Bitmap chart)
		{
			this.chart=chart;
		}
		public bool LoadChart
		{
			get {return bLoadChart;}
		}
		public string Parameter
		{
			get {return strParameter;}
		}

		public Bitmap Chart
		{
			get {return chart;}
			set {chart=value;}
		}
		public bool IsColor
		{
			get {return bLoadChart;}
		}
		private bool bLoadChart;
		private string strParameter;
		private Bitmap chart;
	}

	public delegate void FormButtonEventHandler(Object sender, FormButtonEventArgs e);

#if BRATEVAN_SECOND_COPY // built from C++NET2010/BrateVan/FormButtonEventArgs.cs
	public class FormButtonEventArgs: System.EventArgs
	{
		public FormButtonEventArgs(string buttonID)
		{
			this.buttonID=buttonID;
		}
		public string ButtonID
		{
			get {return buttonID;}
		}
		private string buttonID;
	}
#endif

	public delegate void EntryFieldChangedEventHandler(Object sender, EntryFieldChangedEventArgs e);

#if BRATEVAN_SECOND_COPY // built from C++NET2010/BrateVan/EntryFieldChangedEventArgs.cs
	public class EntryFieldChangedEventArgs: System.EventArgs
	{
		public EntryFieldChangedEventArgs(bool bRequired, float fMinValue, float fMaxValue, string strHint)
		{
			required=bRequired;
			minValue=fMinValue;
			maxValue=fMaxValue;
			hint=strHint;
		}
		public bool Required
		{
			get {return required;}
		}
		public float MinValue
		{
			get {return minValue;}
		}
		public float MaxValue
		{
			get {return maxValue;}
		}
		public string Hint
		{
			get {return hint;}
		}
		private bool required;
		private float minValue;
		private float maxValue;
		private string hint;
	}
#endif
	#endregion

	public class FormEditControl: System.Windows.Forms.UserControl
	{
		private const int VK_TAB = 0x9;

		[DllImport("User32", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=true, ExactSpelling=true)]
		private static extern short GetKeyState(int nVirtKey);
		private const int VK_SHIFT = 0x10;

		public event TChartEventHandler ChartNeeded;

		private event System.EventHandler Dirty_C;

		public event System.EventHandler Dirty
		{
			add {Dirty_C+=value;}
			remove {Dirty_C-=value;}
		}

		private event FormButtonEventHandler FormButton;

		public event FormButtonEventHandler FormButtonClicked
		{
			add { FormButton+=value;}
			remove { FormButton-=value;}
		}

		private EntryFieldChangedEventHandler EntryFieldChanged_C;
		public event EntryFieldChangedEventHandler EntryFieldChanged
		{
			add {EntryFieldChanged_C+=value;}
			remove {EntryFieldChanged_C-=value;}
		} 

		public FormEditControl(Database database)
		{
			m_database=database;

			m_strFieldIDMouseOver=String.Empty;
			m_strButtonID=String.Empty;

			SetStyle(ControlStyles.ResizeRedraw,true);
			SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true); 
			TabStop=true;
			Font=UIDefaults.DialogFont;
			BackColor=UIDefaults.BackColor;
			m_colorField=Color.GhostWhite;
			m_colorActualField=Color.Beige;
			m_colorRequiredField=Color.PeachPuff;
	
			m_vscrollBar=new System.Windows.Forms.VScrollBar();
			m_vscrollBar.Scroll+=new ScrollEventHandler(OnVScroll);
			Controls.Add(m_vscrollBar);
			m_hscrollBar=new System.Windows.Forms.HScrollBar();
			m_hscrollBar.Scroll+=new ScrollEventHandler(OnHScroll);
			Controls.Add(m_hscrollBar);

			m_bShowHints=true;
			m_toolTipHint=new Infragistics.Win.ToolTip(this);
			m_toolTipHint.DisplayStyle=ToolTipDisplayStyle.BalloonTip;
			m_toolTipHint.InitialDelay=0;
			m_toolTipHint.AutoPopDelay=5000;

			m_bSetTextActual=false;
			m_textActual=new TTextBox();
			m_textActual.BorderStyle=BorderStyle.FixedSingle;
			m_textActual.Multiline=true;
			m_textActual.AcceptsTab=true;
			m_textActual.TextChanged+=new EventHandler(OnTextChanged);
			m_textActual.MouseWheel+=new MouseEventHandler(OnMouseWheeled);
			m_textActual.Hide();
			Controls.Add(m_textActual);
			ResizeHandler();

			m_bitmapChart=null;
			m_strBitmapParameter=String.Empty;
			m_report=null;
			m_reportFieldActual=null;
			m_fieldsData=new FieldList();
		}

		public TReport Report
		{
			get {return m_report;}
			set 
			{
				m_report=value;
				Invalidate();
			}
		}
 
		public bool ShowHints
		{
			get {return m_bShowHints;}
			set {m_bShowHints=value;}
		}

		public bool CheckEmpty()
		{
			string strFieldID,strValue;
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Type==TReportFieldType.entryField || reportField.Type==TReportFieldType.checkBoxField)
				{
					strFieldID=reportField.FieldID;
					strValue=m_fieldsData.GetField(strFieldID);
					if(strValue.Length!=0)
						return false;
				}
			}
			return true;
		}

		public bool CheckRequired()
		{
			string strFieldID,strValue;
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Type==TReportFieldType.entryField || reportField.Type==TReportFieldType.checkBoxField)
				{
					strFieldID=reportField.FieldID;
					strValue=m_fieldsData.GetField(strFieldID);
					if(strValue.Length==0 && reportField.Required)
						return false;
				}
			}
			return true;
		}

		public bool CheckLimits()
		{
			string strFieldID,strValue;
			float f;
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Type==TReportFieldType.entryField)
				{
					strFieldID=reportField.FieldID;
					strValue=m_fieldsData.GetField(strFieldID);
					f=Single.NaN;
					try
					{
						f=Single.Parse(strValue);
					}
					catch
					{}
					if(!Single.IsNaN(f) && !Single.IsNaN(reportField.MinValue) && !Single.IsNaN(reportField.MaxValue))
					{
						if(f<reportField.MinValue || f>reportField.MaxValue)
							return false;
					}
				}
			}
			return true;
		}

		public FieldList FieldsData 
		{
			get {return m_fieldsData;}
			set
			{
				m_fieldsData=value;
				// neue Datenfelder erzeugen
				foreach(TReportField reportField in m_report.ReportFields)
				{
					if(reportField.Type==TReportFieldType.entryField || reportField.Type==TReportFieldType.checkBoxField)
					{
						if(!m_fieldsData.IsAvailable(reportField.FieldID))
						{
							m_fieldsData.AddField(reportField.FieldID,String.Empty);
						}
					}
					if(reportField.Type==TReportFieldType.entryField)
					{
						string strFieldID=reportField.FieldID;
						string strValue=m_fieldsData.GetField(strFieldID);
						reportField.SelectionStart=strValue.Length;
					}
				}
				foreach(TReportField reportField in m_report.ReportFields)
				{
					if(reportField.Type==TReportFieldType.checkBoxField && reportField.CheckBoxGroup.Length > 0)
					{
						string strValue=m_fieldsData.GetField(reportField.FieldID);
						if(strValue.Length == 0 || strValue == "1")
						{
							// no checkbox this group should be "on"
							foreach(TReportField reportFieldOther in m_report.ReportFields)
							{
								if(reportField.FieldID != reportFieldOther.FieldID)
								{
									// other checkbox
									if(reportField.CheckBoxGroup == reportFieldOther.CheckBoxGroup)
									{
										string strValueOther=m_fieldsData.GetField(reportFieldOther.FieldID);
										if(strValueOther == "1")
										{
											m_fieldsData.SetField(reportField.FieldID, "0");
										}
									}
								}
							}
						}
					}
				}
				CheckRequiredConditions();
				FindTopLeftField();
				OnEntryFieldChanged();
	 			Invalidate();
			}
		}

		public void SetChangedFieldsData(FieldList fields)
		{
			// check changed fields
			TReportFields reportFields=m_report.ReportFields;
			foreach(TReportField reportField in reportFields)
			{
 				string strFieldID=reportField.FieldID;
				if(strFieldID.Length>0)
					fields.SetField(strFieldID,m_fieldsData.GetField(strFieldID));
			}
		}

		public void InvalidateBitmap()
		{
			if(m_bitmapChart!=null)
				m_bitmapChart.Dispose();
			m_strBitmapParameter=String.Empty;
			m_bitmapChart=null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			

			base.OnPaint(e);
			if(m_report==null)
				return;

			using(SolidBrush brush=new SolidBrush(SystemColors.ControlDark))
				g.FillRectangle(brush,0,0,Width,Height);

			int iPageWidth=m_report.PageWidth*3*m_report.Zoom/1000;
			int iPageHeight=m_report.PageHeight*3*m_report.Zoom/1000;
			int iFormWidth=Width-m_vscrollBar.Width-2;
			int iFormHeight=Height-m_hscrollBar.Height-2;
			m_iBorderLeft=(iFormWidth-iPageWidth)/2 +1;
			if(m_iBorderLeft<1)
				m_iBorderLeft=1;
			m_iBorderTop=(iFormHeight-iPageHeight)/2 +1;
			if(m_iBorderTop<1)
				m_iBorderTop=1;

			m_vscrollBar.SmallChange=m_report.PageGrid;
			m_hscrollBar.SmallChange=m_report.PageGrid;
			if(iFormHeight<iPageHeight)
			{
				m_vscrollBar.Enabled=true;
				m_vscrollBar.Minimum=0;
				m_vscrollBar.Maximum=m_report.PageHeight;
				if(iFormHeight>0)
					m_vscrollBar.LargeChange=iFormHeight*1000/(3*m_report.Zoom);
				else
				{
					m_vscrollBar.LargeChange=1;
				}
				if(m_iOffsetY>m_report.PageHeight-(1000*iFormHeight)/(3*m_report.Zoom))
					m_iOffsetY=m_report.PageHeight-(1000*iFormHeight)/(3*m_report.Zoom);
				m_vscrollBar.Value=m_iOffsetY;
			}
			else
			{
				m_vscrollBar.Enabled=false;
				m_iOffsetY=0;
			}

			if(iFormWidth<iPageWidth)
			{
				m_hscrollBar.Enabled=true;
				m_hscrollBar.Minimum=0;
				m_hscrollBar.Maximum=m_report.PageWidth;
				if(iFormWidth>0)
					m_hscrollBar.LargeChange=iFormWidth*1000/(3*m_report.Zoom);
				else
				{
					m_hscrollBar.LargeChange=1;
				}
 				if(m_iOffsetX>m_report.PageWidth-(1000*iFormWidth)/(3*m_report.Zoom))
					m_iOffsetX=m_report.PageWidth-(1000*iFormWidth)/(3*m_report.Zoom);
				m_hscrollBar.Value=m_iOffsetX;
			}
			else
			{
				m_hscrollBar.Enabled=false;
				m_iOffsetX=0;
			}

			using(SolidBrush brush=new SolidBrush(Color.White))
				g.FillRectangle(brush,m_iBorderLeft,m_iBorderTop,iPageWidth,iPageHeight);

			using(SolidBrush brushField=new SolidBrush(m_colorField))
			using(SolidBrush brushRequiredField=new SolidBrush(m_colorRequiredField))
			using(SolidBrush brushTooBad=new SolidBrush(Color.Cyan))
			using(SolidBrush brushActualField=new SolidBrush(m_colorActualField))
			using(SolidBrush brushText=new SolidBrush(Color.Black))
			using(SolidBrush brushData=new SolidBrush(Color.Black))
 			using(Font stdFont=new Font(m_report.FontName,(float)(3.5277*m_report.FontSize*3*m_report.Zoom/1000.0),TReport.GetFontStyle(m_report.Bold,m_report.Italics,m_report.Underline,m_report.Strikeout),GraphicsUnit.Pixel))
			using(Pen penField=new Pen(Color.FromArgb(255,192,192,192)))
			using(Pen penRequiredField=new Pen(Color.FromArgb(255,255,0,0)))
			using(Pen penCheckbox=new Pen(Color.Black))
			{
				foreach(TReportField reportField in m_report.ReportFields)
				{
					if(reportField.Page!=m_report.ActualPage)
						continue;
					Rectangle rect=PageToScreenRect(reportField.Rectangle);

					if(reportField.RoundedRectangle)
					{
 						if(reportField.BackColor!=Color.White)
						{
							Rectangle rectHead=reportField.Rectangle;
							rectHead.Height=120;
							using(SolidBrush headBrush=new SolidBrush(reportField.BackColor))
							{
								g.FillRectangle(headBrush,PageToScreenRect(rectHead));
							}
						}

						RoundedRectangle roundRectangle=new RoundedRectangle(g);
						using(Pen pen=new Pen(reportField.Color,0.05f*m_report.Zoom))
						{
							roundRectangle.DrawRoundRectangle(pen,rect.X,rect.Y,rect.Width,rect.Height,
								0.05f*m_report.Zoom);
						}
					}
					else
					{
						// Background
						if(reportField.BackColor!=Color.White)
						{
							using(SolidBrush brush=new SolidBrush(reportField.BackColor))
							{
								g.FillRectangle(brush,rect);
							}
						}
					}

					switch(reportField.Type)
					{
						case TReportFieldType.entryField:
						case TReportFieldType.checkBoxField:
							string strFieldID=reportField.FieldID;
							string strValue=m_fieldsData.GetField(strFieldID);
							if(reportField.Required && strValue.Length==0)
								g.FillRectangle(brushRequiredField,rect);
							else
							{
								float f=Single.NaN;
								try
								{
									f=Single.Parse(strValue);
								}
								catch
								{}
								if(Single.IsNaN(f) || Single.IsNaN(reportField.MinValue) || Single.IsNaN(reportField.MaxValue))
									g.FillRectangle(brushField,rect);
								else
								{
									if(reportField.MinValue <= f && f <= reportField.MaxValue)
											g.FillRectangle(brushField,rect);
									else
											g.FillRectangle(brushTooBad,rect);
								}
							}
							break;
					}

					StringFormat stringFormat=new StringFormat();
					switch(reportField.Alignment)
					{
						case TextDrawAlign.TextTopLeft:
							stringFormat.Alignment=StringAlignment.Near;
							break;
						case TextDrawAlign.TextCenterLeft:
							stringFormat.Alignment=StringAlignment.Near;
							stringFormat.LineAlignment=StringAlignment.Center;
							break;
						case TextDrawAlign.TextCenterCenter:
							stringFormat.Alignment=StringAlignment.Center;
							break;
						case TextDrawAlign.TextCenterRight:
							stringFormat.Alignment=StringAlignment.Far;
							break;
					}

					Font font=stdFont;
					if(reportField.FontType == TReportFieldFont.special)
						font=new Font(reportField.FontName,(float)(reportField.FontSize*3.5277*3*m_report.Zoom/1000.0),TReport.GetFontStyle(reportField.Bold,reportField.Italics,reportField.Underline,reportField.Strikeout),GraphicsUnit.Pixel);

  					Color color=reportField.Color;
					switch(reportField.Type)
					{
						case TReportFieldType.staticField:
						{
							// because of Interline spaces between lines, but same height as dataField (see Paint())
							Rectangle rectStatic=rect;
							rectStatic.Height=rect.Height+10;
							TextDrawing.Write(g,reportField.Text,reportField.Color,font,rectStatic,reportField.Alignment);
							break;
						}
						case TReportFieldType.dataField:
							if(reportField.FontType == TReportFieldFont.crossbox)
							{
								string strValueCrossbox=m_fieldsData.GetField(reportField.Text);
								using(Pen pen=new Pen(reportField.Color))
								{
									g.DrawLine(pen,rect.Left+2,rect.Top+2,rect.Left+rect.Width-2,rect.Top+2);
									g.DrawLine(pen,rect.Left+2,rect.Top+2,rect.Left+2,rect.Top+rect.Height-2);
									g.DrawLine(pen,rect.Left+2,rect.Top+rect.Height-2,rect.Left+rect.Width-2,rect.Top+rect.Height-2);
									g.DrawLine(pen,rect.Left+rect.Width-2,rect.Top+2,rect.Left+rect.Width-2,rect.Top+rect.Height-2);
									if(strValueCrossbox.Length!=0 && strValueCrossbox != "0")
									{
										g.DrawLine(pen,rect.Left+2,rect.Top+2,rect.Left+rect.Width-2,rect.Top+rect.Height-2);
										g.DrawLine(pen,rect.Left+2,rect.Top+rect.Height-2,rect.Left+rect.Width-2,rect.Top+2);
									}
								}
								break;
							}
  							// because of Interline spaces between lines, but same height as staticField (see above)
							Rectangle rectData=rect;
							rectData.Height=rect.Height+10;
							TextDrawing.Write(g,m_fieldsData.GetField(reportField.Text),
								reportField.Color,
								font,
								rectData,reportField.Alignment);
							break;
						case TReportFieldType.graphicsField:
						{
							Bitmap bitmap=reportField.Bitmap;
							if(bitmap!=null)
							{
								double prop1=(double)bitmap.Width/(double)rect.Width;
								double prop2=(double)bitmap.Height/(double)rect.Height;
								// Proportion
								if(prop2>prop1)
									prop1=prop2;
								Rectangle r=new Rectangle(rect.X,rect.Y,
									(int)(bitmap.Width/prop1),
									(int)(bitmap.Height/prop1));
								g.DrawImage(reportField.Bitmap,r);
							}
							break;
						}
						case TReportFieldType.chartField:
							if(reportField.Text.ToUpper()=="LOGO")
							{
								InvalidateBitmap();
								m_strBitmapParameter=reportField.Text;
								Logo logo=new Logo(m_database);
								m_bitmapChart=logo.UserLogo;
							}
							else
							{
								if(reportField.Text!=m_strBitmapParameter)
								{
									InvalidateBitmap();
									m_strBitmapParameter=reportField.Text;
								}
								if(ChartNeeded!=null && m_bitmapChart==null)
								{
									TChartEventArgs temp=new TChartEventArgs(true,reportField.Text);
									ChartNeeded(this,temp);
									m_bitmapChart=temp.Chart;
								}
							}
							if(m_bitmapChart!=null)
							{
								float prop1=(float)m_bitmapChart.Width/(float)rect.Width;
								float prop2=(float)m_bitmapChart.Height/(float)rect.Height;
								if(prop2>prop1)
								{
									float off=(m_bitmapChart.Width/prop1-m_bitmapChart.Width/prop2)/2;
									RectangleF r=new RectangleF(rect.X+off,rect.Y,m_bitmapChart.Width/prop2,m_bitmapChart.Height/prop2);
									g.DrawImage(m_bitmapChart,r);
								}
								else
								{
									float off=(m_bitmapChart.Height/prop2-m_bitmapChart.Height/prop1)/2;
									RectangleF r=new RectangleF(rect.X,rect.Y+off,m_bitmapChart.Width/prop1,m_bitmapChart.Height/prop1);
									g.DrawImage(m_bitmapChart,r);
								}
							}
							break;
						case TReportFieldType.button:
						{
							if(m_strFieldIDMouseOver==reportField.FieldID)
							{
								ColorScheme colorScheme=ColorScheme.Instance;
								Color colorText=colorScheme.TextColor;
								Color colorBorder=colorScheme.BorderColor;
								Color colorBtnMouseOverBegin=colorScheme.ButtonMouseOverBegin;             
								Color colorBtnMouseOverMiddleBegin=colorScheme.ButtonMouseOverMiddleBegin;
								Color colorBtnMouseOverMiddleEnd=colorScheme.ButtonMouseOverMiddleEnd;   
								Color colorBtnMouseOverEnd=colorScheme.ButtonMouseOverEnd;
 								if(reportField.FieldID==m_strButtonID)
								{
									// selected
									colorBtnMouseOverBegin=colorScheme.ButtonSelectedBegin;             
									colorBtnMouseOverMiddleBegin=colorScheme.ButtonSelectedMiddleBegin;
									colorBtnMouseOverMiddleEnd=colorScheme.ButtonSelectedMiddleEnd;   
									colorBtnMouseOverEnd=colorScheme.ButtonSelectedEnd;
								}
								// gradient for background
								ColorBlend colorBlendBtn=new ColorBlend();                
								colorBlendBtn.Colors=new Color[]{colorBtnMouseOverBegin,colorBtnMouseOverMiddleBegin,colorBtnMouseOverMiddleEnd,colorBtnMouseOverEnd};
								colorBlendBtn.Positions=new float[]{0.0f,colorScheme.PaintRatio,colorScheme.PaintRatio,1f};
								using(LinearGradientBrush background=new LinearGradientBrush(rect,colorBtnMouseOverBegin,colorBtnMouseOverEnd,90.0f))
								{
									background.InterpolationColors=colorBlendBtn;
									g.FillRectangle(background,rect);
								}
								using(Pen penBorder=new Pen(colorBorder,1.0f))
								{
									g.DrawRectangle(penBorder,rect);
								}
							}
							else
							{
								// gradient for background
								ColorScheme colorScheme=ColorScheme.Instance;
								Color colorText=colorScheme.TextColor;
								Color colorBorder=colorScheme.BorderColor;
								Color colorBtnNormalBegin=colorScheme.ButtonNormalBegin;             
								Color colorBtnNormalMiddleBegin=colorScheme.ButtonNormalMiddleBegin;
								Color colorBtnNormalMiddleEnd=colorScheme.ButtonNormalMiddleEnd;   
								Color colorBtnNormalEnd=colorScheme.ButtonNormalEnd;
								ColorBlend colorBlendBtn=new ColorBlend();                
								colorBlendBtn.Colors=new Color[]{colorBtnNormalBegin,colorBtnNormalMiddleBegin,colorBtnNormalMiddleEnd,colorBtnNormalEnd};
 								colorBlendBtn.Positions=new float[]{0.0f,colorScheme.PaintRatio,colorScheme.PaintRatio,1f};
								using(LinearGradientBrush background=new LinearGradientBrush(rect,colorBtnNormalBegin,colorBtnNormalEnd,90.0f))
								{
									background.InterpolationColors=colorBlendBtn;
									g.FillRectangle(background,rect);
								}
								using(Pen penBorder=new Pen(colorBorder,1.0f))
								{
									g.DrawRectangle(penBorder,rect);
								}
							}
                        }
							break;
						case TReportFieldType.entryField:
							if(reportField==m_reportFieldActual)
							{
								Rectangle recttextActual=PageToScreenRect(m_reportFieldActual.Rectangle);
								m_textActual.Left=recttextActual.Left+1;
								m_textActual.Top=recttextActual.Top+1;
								m_textActual.Width=recttextActual.Width-1;
								m_textActual.Height=recttextActual.Height-1;
								string strFieldID=reportField.FieldID;
								string strValue=m_fieldsData.GetField(strFieldID);
								if(reportField.Required && strValue.Length==0)
									m_textActual.BackColor=m_colorRequiredField;
								else
									m_textActual.BackColor=m_colorActualField;
							}
							else
							{
								string strFieldID=reportField.FieldID;
								string strValue=m_fieldsData.GetField(strFieldID);
								g.DrawString(strValue,font,brushData,rect,stringFormat);
							}
							if(reportField==m_reportFieldActual)
								g.DrawRectangle(Pens.Black,rect);
							else
								g.DrawRectangle(penField,rect);
							break;
						case TReportFieldType.checkBoxField:
						{
							string strFieldID=reportField.FieldID;
							string strValue=m_fieldsData.GetField(strFieldID);
							if(strValue=="1")
							{
								g.DrawLine(penCheckbox,rect.Left,rect.Top,
									rect.Left+rect.Width,rect.Top+rect.Height);
								g.DrawLine(penCheckbox,rect.Left,rect.Top+rect.Height,
									rect.Left+rect.Width,rect.Top);
							}
							if(reportField==m_reportFieldActual)
							{
								g.DrawRectangle(penRequiredField,rect);
								color=penRequiredField.Color;
							}
							else
								g.DrawRectangle(penField,rect);
							break;
						}
					}
					PaintBorder(g,reportField.BorderLeft,rect.X,rect.Y,rect.X,rect.Y+rect.Height,color);
					PaintBorder(g,reportField.BorderRight,rect.X+rect.Width,rect.Y,rect.X+rect.Width,rect.Y+rect.Height,color);
					PaintBorder(g,reportField.BorderTop,rect.X,rect.Y,rect.X+rect.Width,rect.Y,color);
					PaintBorder(g,reportField.BorderBottom,rect.X,rect.Y+rect.Height,rect.X+rect.Width,rect.Y+rect.Height,color);
				}
			}
			using(SolidBrush brush=new SolidBrush(SystemColors.Control))
				g.FillRectangle(brush,
					Width-m_vscrollBar.Width,Height-m_hscrollBar.Height,
					m_vscrollBar.Width,m_hscrollBar.Height);
			using(Pen pen=new Pen(ControlPaint.Dark(BackColor)))
				g.DrawRectangle(pen,0,0,Width-1,Height-1);
		}

		private void PaintBorder(Graphics g,int iType,int iCol1,int iLine1,int iCol2,int iLine2,Color colorBorder)
		{
			if(iType==0)
				return;
			using(Pen pen=new Pen(colorBorder))
			{
				switch(iType)
				{
					case 1:
						pen.DashStyle=System.Drawing.Drawing2D.DashStyle.Solid;
						break;
					case 2:
						pen.DashStyle=System.Drawing.Drawing2D.DashStyle.Dot;
						break;
					case 3:
						pen.DashStyle=System.Drawing.Drawing2D.DashStyle.Dash;
						break;
				}
				g.DrawLine(pen,iCol1,iLine1,iCol2,iLine2);
			}
		}

		private Rectangle PageToScreenRect(Rectangle rectFormular)
		{
			Rectangle rect=Rectangle.Empty;
			rect.X=(rectFormular.X-m_iOffsetX)*3*m_report.Zoom/1000 + m_iBorderLeft;
			rect.Y=(rectFormular.Y-m_iOffsetY)*3*m_report.Zoom/1000 + m_iBorderTop;
			rect.Width=rectFormular.Width*3*m_report.Zoom/1000;
			if(rectFormular.Width==0)
				rect.Width=1;
			if(rectFormular.Width<0)
			{
				rect.X+=rect.Width;
				rect.Width=-rect.Width;
			}
			rect.Height=rectFormular.Height*3*m_report.Zoom/1000;
			if(rectFormular.Height==0)
				rect.Height=1;
			if(rectFormular.Height<0)
			{
				rect.Y+=rect.Height;
				rect.Height=-rect.Height;
			}
			return rect;
		}

		private Point MouseToPageCoord(int iX,int iY,bool fRoundToRaster)
		{
			Point point=new Point(0,0);
			int iPageX=(iX-m_iBorderLeft)*1000/(3*m_report.Zoom)+m_iOffsetX;
			int iPageY=(iY-m_iBorderTop)*1000/(3*m_report.Zoom)+m_iOffsetY;
			if(fRoundToRaster)
			{
				iPageX=((iPageX+m_report.PageGrid/2)/m_report.PageGrid)*m_report.PageGrid;
				iPageY=((iPageY+m_report.PageGrid/2)/m_report.PageGrid)*m_report.PageGrid;
			}
			if(iPageX<0 || iPageX>m_report.PageWidth || iPageY<0 || iPageY>m_report.PageHeight)
				throw new Exception("Mouse is outside formular");
			point.X=iPageX;
			point.Y=iPageY;
			return point;
		}

		private void ResizeHandler()
		{
			m_vscrollBar.Location=new Point(Width-m_vscrollBar.Width-1,1);
			m_vscrollBar.Height=Height-m_hscrollBar.Height-2;
  			m_hscrollBar.Location=new Point(1,Height-m_hscrollBar.Height-1);
			m_hscrollBar.Width=Width-m_vscrollBar.Width-2;
		}

		protected override void OnResize(EventArgs e)
		{
			m_iOffsetX=m_hscrollBar.Value;
			m_iOffsetY=m_vscrollBar.Value;
			ResizeHandler();
			Invalidate();
		}

		private void OnHScroll(Object sender, ScrollEventArgs e)
		{
			m_iOffsetX=e.NewValue;
			Invalidate();
		}

		private void OnVScroll(Object sender, ScrollEventArgs e)
		{
			m_iOffsetY=e.NewValue;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				try
				{
					Point pointPage=MouseToPageCoord(e.X,e.Y,false);
					foreach(TReportField reportField in m_report.ReportFields)
					{
						if(reportField.Page!=m_report.ActualPage)
							continue;
						if(reportField.Type==TReportFieldType.checkBoxField || reportField.Type==TReportFieldType.entryField)
						{
							if(reportField.Rectangle.Contains(pointPage))
							{
								SetActualField(reportField);
								if(reportField.Type==TReportFieldType.checkBoxField)
									SetCheckBoxField();
								if(Dirty_C!=null)
        							Dirty_C(this,new EventArgs());
								base.OnMouseDown(e);
								return;
							}
						}
					}
					m_strButtonID = m_strFieldIDMouseOver;
				    if(m_strButtonID.Length > 0)
						Invalidate();
				}
				catch	// keine Exception werfen 
				{ }
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(m_strButtonID.Length > 0)
			{	
				if(FormButton != null)
					FormButton(this, new FormButtonEventArgs(m_strButtonID));
			}

			Invalidate();
		    m_strButtonID=String.Empty;

			base.OnMouseUp (e);
		}
 
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// Hints
			string strFieldIDMouseOver=String.Empty;
			string strHint=String.Empty;
			Point pointHint=Point.Empty;

			try
			{
				Point pointPage=MouseToPageCoord(e.X,e.Y,false);
				foreach(TReportField reportField in m_report.ReportFields)
				{
					if(reportField.Page!=m_report.ActualPage)
						continue;

					if(reportField.Type==TReportFieldType.entryField || reportField.Type==TReportFieldType.checkBoxField
						|| reportField.Type == TReportFieldType.button)
        			{
						if(reportField.Rectangle.Contains(pointPage))
						{
							if(reportField.Hint.Length>0)
							{
								strHint=reportField.Hint;
								Rectangle rectField=PageToScreenRect(reportField.Rectangle);
								pointHint=new Point(rectField.Left,rectField.Bottom+15);
							}
							if(reportField.Type == TReportFieldType.button)
								strFieldIDMouseOver=reportField.FieldID;
						}
					}
				}
			}
			catch	// keine Exception werfen 
			{}

			if(strHint.Length>0 && m_bShowHints)
			{
				m_toolTipHint.ToolTipText=strHint;
				m_toolTipHint.Show(PointToScreen(pointHint),250,
					true,true,true,Rectangle.Empty,false,false);
					// not *.Empty, not duration, fade-in, fade-out, rectangle, oldOnTop, oldIsVisible
			}
			else
			{
				m_toolTipHint.Hide();
			}
			if(m_strFieldIDMouseOver != strFieldIDMouseOver)
			{
 				m_strFieldIDMouseOver=strFieldIDMouseOver;
				m_strButtonID=String.Empty;
				Invalidate();
			}
			if(strFieldIDMouseOver.Length == 0)
				m_strButtonID=String.Empty;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == (Keys.LButton | Keys.Back | Keys.Shift))
				return true;		// shift+tab
			if (keyData == (Keys.Tab))
				return true;
			return base.IsInputKey(keyData);	
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(m_reportFieldActual!=null)
			{
				if (e.KeyCode == (Keys.LButton | Keys.Back | Keys.Shift))	// shift+tab
				{
					GotoPreviousField();
					e.Handled = true;
					Invalidate();
					base.OnKeyDown(e);
					return;
				}
				if (e.KeyCode == (Keys.Tab))
				{
					if ((GetKeyState(VK_SHIFT) & 32768) != 0)
						GotoPreviousField();
					else
						GotoNextField();
					e.Handled = true;
					Invalidate();
					base.OnKeyDown(e);
					return;
				}
				TReportFieldType type=m_reportFieldActual.Type;
				switch(type)
				{
					case TReportFieldType.checkBoxField:
						if(e.KeyCode==Keys.Space)
						{
							SetCheckBoxField();
							e.Handled=true;
							Invalidate();
							base.OnKeyDown(e);
							return;
						}
						break;
				}
			}
			base.OnKeyDown(e);
		}

		private void SetCheckBoxField()
		{
			string strFieldID=m_reportFieldActual.FieldID;
			string strValue = m_fieldsData.GetField(strFieldID);
			string strGroup = m_reportFieldActual.CheckBoxGroup;
			if(strValue=="1")
			{
				if(strGroup.Length == 0)
					m_fieldsData.SetField(strFieldID,"0");
			}
			else
			{
				// reset all group entries
				if(strGroup.Length > 0)
				{
					// no checkbox this group should be "on"
					foreach(TReportField reportField in m_report.ReportFields)
					{
						if(reportField.CheckBoxGroup==strGroup)
							m_fieldsData.SetField(reportField.FieldID, "0");
					}
				}
				m_fieldsData.SetField(strFieldID,"1");
 				if(m_reportFieldActual.SetOtherCheckbox.Length > 0)
				{
					TReportField reportFieldActual = m_reportFieldActual;

					// update other checkbox of other group
					foreach(TReportField reportField in m_report.ReportFields)
					{
						if(reportField.FieldID==m_reportFieldActual.SetOtherCheckbox)
						{
							m_reportFieldActual=reportField;
							break;
						}
					}
					SetCheckBoxField();
					
					// restore	
					m_reportFieldActual=reportFieldActual;
				}
			}
			CheckRequiredConditions();
		}

		private void CheckRequiredConditions()
		{
			// set the required state of fields depending on their condition field
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.ConditionRequired.Length == 0)
					continue;
				string strFieldIDCondition=reportField.ConditionRequired;	// html-name or group-name
				foreach(TReportField reportFieldOther in m_report.ReportFields)
				{
					if(reportField == reportFieldOther)
						continue;
					if(strFieldIDCondition == reportFieldOther.FieldID)
					{
						// Field is on
						string strValueOther=m_fieldsData.GetField(reportFieldOther.FieldID);
						if(strValueOther == "1")
						{
							if(reportFieldOther.ConditionRequired.Length>0)
							{			
								if(!reportFieldOther.Required)
									reportField.Required=false;
								else
									reportField.Required=true;
							}
							else
								reportField.Required=true;
						}
						else
						{
							reportField.Required=false;
						}
						break;
					}
				}
			}
		}
	
		public void FindTopLeftField()
		{
			TReportField reportFieldMin=null;
			int m=Int32.MaxValue;	// compare value
			// search all entry fields
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Page!=m_report.ActualPage)
 					continue;
				switch(reportField.Type)
				{
					case TReportFieldType.entryField:
					case TReportFieldType.checkBoxField:
						Rectangle rect=reportField.Rectangle;	// X<->Y convert
					    int m1=rect.X+10000*reportField.Rectangle.Y;
						if(m1<m)
						{
							reportFieldMin=reportField;
							m=m1;
						}
						break;
				}
			}
			SetActualField(reportFieldMin);
		}

		private void GotoNextField()
		{
			TReportField reportFieldMin=null;
			int m=Int32.MaxValue;		// compare value
			int m_this=0;
			int m1;
			if(m_reportFieldActual!=null)
			{
				Rectangle rect=m_reportFieldActual.Rectangle;	// X<->Y convert
				m_this=rect.X+10000*m_reportFieldActual.Rectangle.Y;
			}
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Page!=m_report.ActualPage)
 					continue;
				switch(reportField.Type)
				{
					case TReportFieldType.entryField:
					case TReportFieldType.checkBoxField:
						Rectangle rect=reportField.Rectangle;	// X<->Y convert
						m1=rect.X+10000*reportField.Rectangle.Y;
						if(m1>m_this && m1<m)
						{
							reportFieldMin=reportField;
							m=m1;
						}
						break;
  				}		
			}
			if(reportFieldMin!=null)
			{
				SetActualField(reportFieldMin);
				return;
			}
			FindTopLeftField();
		}

		private void GotoPreviousField()
		{
			TReportField reportFieldMin=null;
			int m=Int32.MinValue;	// compare value
			int m_this=Int32.MaxValue;
			int m1;
			if(m_reportFieldActual!=null)
			{
				Rectangle rect=m_reportFieldActual.Rectangle;	// X<->Y convert
				m_this=rect.X+10000*m_reportFieldActual.Rectangle.Y;
			}
			foreach(TReportField reportField in m_report.ReportFields)
			{
				if(reportField.Page!=m_report.ActualPage)
 					continue;
				switch(reportField.Type)
				{
					case TReportFieldType.entryField:
					case TReportFieldType.checkBoxField:
						Rectangle rect=reportField.Rectangle;	// X<->Y convert
						m1=rect.X+10000*reportField.Rectangle.Y;
						if(m1<m_this && m1>m)
						{
							reportFieldMin=reportField;
							m=m1;
						}
						break;
  				}		
			}
 			if(reportFieldMin!=null)
			{
				SetActualField(reportFieldMin);
				return;
			}
			FindTopLeftField();
		}

		private void SetActualField(TReportField reportField)
		{
			m_reportFieldActual=reportField;
			if(m_reportFieldActual==null)
			{
				m_textActual.Hide();
				m_textActual.Text=String.Empty;
				return;
			}
			m_bSetTextActual=true;
			// Texteingabe
			switch(reportField.Type)
			{
				case TReportFieldType.entryField:
					m_textActual.BackColor=m_colorActualField;
					m_textActual.ForeColor=Color.Black;
					m_textActual.BorderStyle=BorderStyle.None;
					string strFieldID=reportField.FieldID;
					m_textActual.Text=m_fieldsData.GetField(strFieldID);
					if(m_reportFieldActual.FontType == TReportFieldFont.special)
						m_textActual.Font=new Font(reportField.FontName,(float)(reportField.FontSize*3.5277*3*m_report.Zoom/1000.0),TReport.GetFontStyle(reportField.Bold,reportField.Italics,reportField.Underline,reportField.Strikeout),GraphicsUnit.Pixel);
					else
						m_textActual.Font=new Font(m_report.FontName,(float)(3.5277*m_report.FontSize*3*m_report.Zoom/1000.0),TReport.GetFontStyle(m_report.Bold,m_report.Italics,m_report.Underline,m_report.Strikeout),GraphicsUnit.Pixel);

					switch(m_reportFieldActual.EntryType)
					{
						case TReportEntryType.alphanumeric:
							m_textActual.Masked=TTextBox.Mask.String;
							break;
						case TReportEntryType.numeric:
							m_textActual.Masked=TTextBox.Mask.Double;
							break;
						case TReportEntryType.digits:
							m_textActual.Masked=TTextBox.Mask.Integer;
							break;
						case TReportEntryType.time:
							m_textActual.Masked=TTextBox.Mask.Time;
							break;

					}
					Rectangle rectEntry=PageToScreenRect(m_reportFieldActual.Rectangle);
					m_textActual.Left=rectEntry.Left;
					m_textActual.Top=rectEntry.Top;
					m_textActual.Width=rectEntry.Width;
					m_textActual.Height=rectEntry.Height;
					m_textActual.SelectionStart=m_reportFieldActual.SelectionStart;
					m_textActual.SelectionLength=m_reportFieldActual.SelectionLength;
					m_textActual.Show();
					m_textActual.Focus();
					break;
				case TReportFieldType.checkBoxField:
					m_textActual.Hide();
					m_textActual.Text=String.Empty;
					Focus();
					break;
			}
			OnEntryFieldChanged();
			Invalidate();
			m_bSetTextActual=false;
		}

		private void OnTextChanged(object sender,EventArgs e)
		{
			if(m_bSetTextActual)
				return;
			if(m_reportFieldActual==null)
				return;
			string strText=m_textActual.Text;
			if(strText.IndexOf('\t')>=0)
			{
				strText=strText.Replace("\t",String.Empty);
				m_textActual.Text=strText;
                if ((GetKeyState(VK_SHIFT) & 32768) != 0)
					GotoPreviousField();
				else
					GotoNextField();
				return;
			}
			if(m_reportFieldActual.Type==TReportFieldType.checkBoxField && strText.IndexOf(' ')>=0)
			{
				// delete space
				strText=strText.Replace(" ",String.Empty);
			    m_textActual.Text=strText;
				string strFieldID=m_reportFieldActual.FieldID;
				string strValue = m_fieldsData.GetField(strFieldID);
				if(strValue=="1")
					m_fieldsData.SetField(strFieldID,"0");
				else
					m_fieldsData.SetField(strFieldID,"1");
			}
			if(m_reportFieldActual.Type==TReportFieldType.entryField)
			{
				string strFieldID=m_reportFieldActual.FieldID;
				m_fieldsData.SetField(strFieldID,m_textActual.Text);
				m_reportFieldActual.SelectionStart=m_textActual.SelectionStart;
 				m_reportFieldActual.SelectionLength=m_textActual.SelectionLength;
				if(Dirty_C!=null)
					Dirty_C(this,new EventArgs());
			}
		}

		private void OnEntryFieldChanged()
		{
			if(EntryFieldChanged_C!=null && m_reportFieldActual!=null)
			{
				EntryFieldChanged_C(this,
					new EntryFieldChangedEventArgs(
					m_reportFieldActual.Required,
					m_reportFieldActual.MinValue,
					m_reportFieldActual.MaxValue,
					m_reportFieldActual.Hint));
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			OnMouseWheeled(this,e);
		}

		private void OnMouseWheeled(object sender,MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			int v=m_vscrollBar.Value-e.Delta;
			if(v<0)
				v=0;
			if(v>m_vscrollBar.Maximum)
				v=m_vscrollBar.Maximum;
			m_vscrollBar.Value=v;
			m_iOffsetY=m_vscrollBar.Value;
			Invalidate();
		}

		private Database m_database;
		private TReport m_report;
		private System.Windows.Forms.VScrollBar m_vscrollBar;
		private System.Windows.Forms.HScrollBar m_hscrollBar;
		private TTextBox m_textActual;
		private bool m_bSetTextActual;
		private int m_iBorderLeft;
		private int m_iBorderTop;
		private int m_iOffsetX;
		private int m_iOffsetY;
		private Color m_colorField;
		private Color m_colorActualField;
		private Color m_colorRequiredField;
		private TReportField m_reportFieldActual;
		private FieldList m_fieldsData;
		private Bitmap m_bitmapChart;
		private string m_strBitmapParameter;
		private bool m_bShowHints;
		private Infragistics.Win.ToolTip m_toolTipHint;
		private string m_strFieldIDMouseOver;
		private string m_strButtonID;
	}
}
