using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
//////////////////////////////////////////////////////////////////////
using Infragistics.Win;
using DalmeRex;
using Obbera.UI;

//////////////////////////////////////////////////////////////////////
// TDesignControl ("BrateVan")
//
// View-Klasse, um einen Report nach BrateVan.TReport zu zeichnen
// und Treffer von Objekten zu ermoeglichen
//////////////////////////////////////////////////////////////////////
namespace BrateVan
{
#if BRATEVAN_SECOND_COPY // built from BrateVan/Events.cs
	#region TFieldAddedEventArgs

	public class TFieldAddedEventArgs : EventArgs
	{
		#region Fields

		private Rectangle m_rectNewField;

		#endregion

		#region Constructor

		public TFieldAddedEventArgs(Rectangle rectNewField) : base()
		{
			m_rectNewField = rectNewField;
		}

		#endregion

		#region Properties

		public Rectangle NewFieldRectangle
		{
			get { return m_rectNewField; }
			set { m_rectNewField = value; }
		}

		#endregion
	}

	#endregion

	#region TFieldDeletedEventArgs

	public class TFieldDeletedEventArgs : EventArgs
	{
		#region Fields

		private TReportField m_reportFieldDeleted;

		#endregion

		#region Constructor

		public TFieldDeletedEventArgs(TReportField reportFieldDeleted) : base()
		{
			m_reportFieldDeleted = reportFieldDeleted;
		}

		#endregion

		#region Properties

		public TReportField ReportFieldDeleted
		{
			get { return m_reportFieldDeleted; }
			set { m_reportFieldDeleted = value; }
		}

		#endregion
	}

	#endregion

#endif
	#region TActualFieldCanegdEventArgs

	/////////////////////////////////////////////////////////
	public class TActualFieldChangedEventArgs : EventArgs
	{
		#region Fields

		private TReportField m_reportFieldActual;

		#endregion

		#region Constructor

		public TActualFieldChangedEventArgs(TReportField reportFieldActual) : base()
		{
			m_reportFieldActual = reportFieldActual;
		}

		#endregion

		#region Properties

		public TReportField ActualField
		{
			get { return m_reportFieldActual; }
			set { m_reportFieldActual = value; }
		}

		#endregion
	}

	#endregion

	#region TDesignControl

	public class TDesignControl : UserControl
	{
		#region Fields

		private ResourceManager m_rm;

		private Database			m_database;
		private VScrollBar			m_vscrollBar;
		private HScrollBar			m_hscrollBar;

		private int						m_iOffsetY;
		private int			m_iBorderLeft;
		private int			m_iBorderTop;
		private int						m_iOffsetX;

		private Rectangle               m_rectActualField;
		private bool                    m_bTracking			= false;
		private int						m_iResizePoint		= 0;
		private bool					m_bFieldMoved	= false;

		private TReportField m_reportFieldActual;

		private Color				    m_colorField;
		private Color				    m_colorActualField;
		private TReport        m_report;
		private bool                    m_bEditEnabled		= true;

		#endregion

		#region Events

		public delegate void TFieldAddedEventHandler(object sender, TFieldAddedEventArgs e);
		public event TFieldAddedEventHandler FieldAdded;

		public delegate void TFieldDeletedEventHandler(object sender, TFieldDeletedEventArgs e);
		public event TFieldDeletedEventHandler FieldDeleted;

		public delegate void TFieldMovedEventHandler(object sender, EventArgs e);
		public event EventHandler FieldMoved;

		public delegate void TActualFieldChangedEventHandler(object sender, TActualFieldChangedEventArgs e);
		public event TActualFieldChangedEventHandler ActualFieldChanged;

		#endregion

		#region Constructor

		public TDesignControl(Database database)
		{
			m_database = database;

			m_iOffsetX 				= 0;
			m_iOffsetY 				= 0;
			m_iBorderLeft			= 0;
			m_iBorderTop			= 0;

			m_report = null;
			m_reportFieldActual = null;

			m_rectActualField = Rectangle.Empty;
			m_rectActualField.X = -1;
			m_rectActualField.Y = -1;

			SetStyle(ControlStyles.ResizeRedraw, true);

			// disable background erasing and enable double bufferring
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			this.Font = UIDefaults.DialogFont;
			this.BackColor = UIDefaults.BackColor;

			m_colorField = Color.LightGoldenrodYellow;
			m_colorActualField = Color.LightSalmon;

			m_vscrollBar = new VScrollBar();

			m_vscrollBar.Scroll += new ScrollEventHandler(OnVScroll);
			this.Controls.Add(m_vscrollBar);

			m_hscrollBar = new HScrollBar();

			m_hscrollBar.Scroll += new ScrollEventHandler(OnHScroll);
			this.Controls.Add(m_hscrollBar);

			m_rm = new ResourceManager("BrateVan.BrateVan", GetType().Assembly);

			ResizeHandler();
		}

		#endregion

		#region Properties

		public TReport Report
		{
			get	{ return m_report; }

			set
			{
				m_report = value;
				Invalidate();
			}
		}

		public TReportField ActualField
		{
			get	{ return m_reportFieldActual; }

			set
			{
				m_reportFieldActual = value;
				Invalidate();
			}
		}

		public Color FieldColor
		{
			get	{ return m_colorField; }

			set
			{
				m_colorField = value;
				Invalidate();
			}
		}

		public Color ActualFieldColor
		{
			get	{ return m_colorActualField; }

			set
			{
				m_colorActualField = value;
				Invalidate();
			}
		}

		public bool EditEnabled
		{
			get	{ return m_bEditEnabled; }
			set	{ m_bEditEnabled = value; }
		}

		#endregion

		#region Control-Methods

		protected override void OnPaint(PaintEventArgs e)
		{
			//
			Graphics g = e.Graphics;

			base.OnPaint(e);

			using (SolidBrush brushGray = new SolidBrush(SystemColors.ControlDark))
			{
				g.FillRectangle(brushGray, 0, 0, this.Width, this.Height);
			}

			if (m_report == null)
			{
				return;
			}

			// Umrechnung 1. Meter Formular = 3 Pixel Report
			// Umrechnung 1. Meter Formular = 100 * 3 Pixel Report

			////
			int iReportWidthDesign = m_report.PageWidth * 3  * m_report.Zoom / 1000;
			int iHeightWidthDesign = m_report.PageHeight * 3 * m_report.Zoom / 1000;

			int iWidthVisible	= this.Width - m_vscrollBar.Width - 2;
			int iHeightVisible	= this.Height - m_hscrollBar.Height - 2;

			m_iBorderLeft = (iWidthVisible - iReportWidthDesign) / 2 + 1;
			if (m_iBorderLeft < 1)
			{
				m_iBorderLeft = 1;
			}

			m_iBorderTop = (iHeightVisible - iHeightWidthDesign) / 2 + 1;
			if (m_iBorderTop < 1)
			{
				m_iBorderTop = 1;
			}

			//// adjust VScrollBar
			m_vscrollBar.SmallChange = m_report.PageGrid;
			m_hscrollBar.SmallChange = m_report.PageGrid;

			if (iHeightVisible < iHeightWidthDesign)
			{
				m_vscrollBar.Enabled = true;
				m_vscrollBar.Minimum = 0;
				m_vscrollBar.Maximum = m_report.PageHeight;

				if (iHeightVisible > 0)
				{
					m_vscrollBar.LargeChange = iHeightVisible * 1000 / (3 * m_report.Zoom);
				}
				else
				{
					m_vscrollBar.LargeChange = 1;
				}

				//// limit offset
				if (m_iOffsetY > m_report.PageHeight - 1000 * iHeightVisible / (3 * m_report.Zoom))
				{
					m_iOffsetY = m_report.PageHeight - 1000 * iHeightVisible / (3 * m_report.Zoom);
				}
				m_vscrollBar.Value = m_iOffsetY;
			}
			else
			{
				m_vscrollBar.Enabled = false;
				m_iOffsetY = 0;
			}

			//// adjust HScrollBar

			if (iWidthVisible < iReportWidthDesign)
			{
				m_hscrollBar.Enabled = true;
				m_hscrollBar.Minimum = 0;
				m_hscrollBar.Maximum = m_report.PageWidth;
				
				if (iWidthVisible > 0)
				{
					m_hscrollBar.LargeChange = iWidthVisible * 1000 / (3 * m_report.Zoom);
				}
				else
				{
					m_hscrollBar.LargeChange = 1;
				}

				//// limit offset

				if (m_iOffsetX > m_report.PageWidth - 1000 * iWidthVisible / (3 * m_report.Zoom))
				{
					m_iOffsetX = m_report.PageWidth - 1000 * iWidthVisible / (3 * m_report.Zoom);
				}
				m_hscrollBar.Value = m_iOffsetX;
			}
			else
			{
				m_hscrollBar.Enabled = false;
				m_iOffsetX = 0;
			}

			//// draw background
			using (SolidBrush brushWhite = new SolidBrush(Color.White))
			{
				g.FillRectangle(brushWhite, m_iBorderLeft, m_iBorderTop, iReportWidthDesign, iHeightWidthDesign); 
			}

			using (Pen penGray = new Pen(Color.FromArgb(255, 232, 232, 232)))
			{
				//// horizontal grid
				for (int iLine = 0; iLine < m_report.PageHeight; iLine += m_report.PageGrid)
				{
					int iLineScreen;
					if (m_iBorderTop == 1)
					{
						iLineScreen = (iLine - m_iOffsetY) * 3 * m_report.Zoom / 1000 + 1;
					}
					else
					{
						iLineScreen = iLine * 3 * m_report.Zoom / 1000 + m_iBorderTop;
					}
					g.DrawLine(penGray, m_iBorderLeft, iLineScreen, m_iBorderLeft + iReportWidthDesign - 1, iLineScreen);
				}

				//// vertical grid
				for (int iCol = 0; iCol < m_report.PageWidth; iCol += m_report.PageGrid)
				{
					int iColScreen;
					if (m_iBorderLeft == 1)
					{
						iColScreen = (iCol - m_iOffsetX) * 3 * m_report.Zoom / 1000 + 1;
					}
					else
					{
						iColScreen = iCol * 3 * m_report.Zoom / 1000 + m_iBorderLeft;
					}
					g.DrawLine(penGray, iColScreen, m_iBorderTop, iColScreen, m_iBorderTop + iHeightWidthDesign - 1);
				}
			}

			//// paint all report fields
			using (SolidBrush brushField = new SolidBrush(m_colorField))
			{
				using(SolidBrush brushActualField = new SolidBrush(m_colorActualField))
				{
					using (SolidBrush brushBlack = new SolidBrush(Color.Black))
					{
						using (SolidBrush brushBlue = new SolidBrush(Color.Blue))
						{
							using (SolidBrush brushGreen = new SolidBrush(Color.Green))
							{
								Font fontReportField = new Font(m_report.FontName, (float)(3.5277 * m_report.FontSize * 3.0 * m_report.Zoom / 1000.0), TReport.GetFontStyle(m_report.Bold, m_report.Italics, m_report.Underline, m_report.Strikeout), GraphicsUnit.Pixel);
								using (Pen penDataField = new Pen(Color.FromArgb(255, 192, 192, 192)))
								{
									foreach (TReportField reportField in m_report.ReportFields)
									{
										if (reportField.Page == m_report.ActualPage)
										{
											Rectangle rectScreenRectangle = PageToScreenRect(reportField.Rectangle);
				
											if ((object)reportField == (object)m_reportFieldActual)
											{
												g.FillRectangle(brushActualField, rectScreenRectangle );
											}
											else
											{
												g.FillRectangle(brushField, rectScreenRectangle);
											}

											StringFormat format = new StringFormat();
											switch (reportField.Alignment)
											{
												case Obbera.UI.TextDrawAlign.Left:
													format.Alignment = StringAlignment.Near;
													break;

												case Obbera.UI.TextDrawAlign.Center:
													format.Alignment = StringAlignment.Center;
													break;

												case Obbera.UI.TextDrawAlign.Right:
													format.Alignment = StringAlignment.Far;
													break;

												case Obbera.UI.TextDrawAlign.VerticalCenter:
													format.Alignment = StringAlignment.Near;
													format.LineAlignment = StringAlignment.Center;
													break;
											}

											Font fontReport = fontReportField;
											if (reportField.FontType == TReportFieldFont.special)
											{
												//// 3.5277 = Faktor pt nach pixels
												fontReport = new Font(reportField.FontName, (float)(reportField.FontSize * 3.5277 * 3.0 * m_report.Zoom / 1000.0), TReport.GetFontStyle(reportField.Bold, reportField.Italics, reportField.Underline, reportField.Strikeout), GraphicsUnit.Pixel);
											}

											if (reportField.Type == TReportFieldType.staticField)
											{
												float fMeasuredSize = g.MeasureString(reportField.Text, fontReport).Width;
												if (fMeasuredSize > rectScreenRectangle.Width)
												{
													TextDrawing.Write(g, reportField.Text, Color.Green, fontReport, rectScreenRectangle, reportField.Alignment);
												}
												else
												{
													TextDrawing.Write(g, reportField.Text, reportField.Color, fontReport, rectScreenRectangle, reportField.Alignment);
												}
											}
											else
											{
												if (reportField.Type == TReportFieldType.dataField)
												{
													if (reportField.Text.StartsWith("Print."))
													{
														g.DrawString(reportField.LocalizedText, fontReport, brushGreen, rectScreenRectangle, format);
													}
													else
													{
														g.DrawString(reportField.LocalizedText, fontReport, brushBlue, rectScreenRectangle, format);
													}
												}
												else
												{
													if (reportField.Type == TReportFieldType.graphicsField)
													{
														Bitmap bitmap = reportField.Bitmap;
														if (bitmap != null)
														{
															double fx = (double)bitmap.Width / (double)rectScreenRectangle.Width;
															double fy = (double)bitmap.Height / (double)rectScreenRectangle.Height;
															if (fy > fx)
															{
																fx = fy;
															}
															Rectangle r = new Rectangle(rectScreenRectangle.X, rectScreenRectangle.Y, (int)(bitmap.Width / fx), (int)(bitmap.Height / fx));
															g.DrawImage(bitmap, r);
														}
													}
													else
													{
														if (reportField.Type == TReportFieldType.chartField)
														{
															if (reportField.Text.ToUpper() == "LOGO")
															{
																Logo logo = new Logo(m_database);
																Bitmap bitmap = logo.UserLogo;
																double fx = (double)bitmap.Width / (double)rectScreenRectangle.Width;
																double fy = (double)bitmap.Height / (double)rectScreenRectangle.Height;
																if (fy > fx)
																{
																	fx = fy;
																}
																Rectangle r = new Rectangle(rectScreenRectangle.X, rectScreenRectangle.Y, (int)(bitmap.Width / fx), (int)(bitmap.Height / fx));
																g.DrawImage(bitmap, r);
															}
															else
															{
																Bitmap bitmap = (Bitmap)m_rm.GetObject("ChartBitmap");
																bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
																g.DrawImageUnscaled(bitmap, rectScreenRectangle);
															}
														}
														else
														{
															if (reportField.Type == TReportFieldType.tableField)
															{
																Bitmap bitmap = (Bitmap)m_rm.GetObject("TableBitmap");
																bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
																g.DrawImageUnscaled(bitmap, rectScreenRectangle);
															}
															else
															{
																if (reportField.Type == TReportFieldType.entryField)
																{
																	g.DrawString(".......", fontReport, brushBlue, rectScreenRectangle, format);
																}
																else
																{
																	if (reportField.Type == TReportFieldType.checkBoxField)
																	{
																		g.DrawLine(penDataField, rectScreenRectangle.Left, rectScreenRectangle.Top, rectScreenRectangle.Left + rectScreenRectangle.Width, rectScreenRectangle.Top + rectScreenRectangle.Height);
																		g.DrawLine(penDataField, rectScreenRectangle.Left, rectScreenRectangle.Top + rectScreenRectangle.Height, rectScreenRectangle.Left + rectScreenRectangle.Width, rectScreenRectangle.Top);
																	}
																}
															}
														}
													}
												}
											}
											g.DrawRectangle(penDataField, rectScreenRectangle);

											PaintBorder(g, reportField.BorderLeft, rectScreenRectangle.X, rectScreenRectangle.Y, rectScreenRectangle.X, rectScreenRectangle.Y + rectScreenRectangle.Height);
											PaintBorder(g, reportField.BorderRight, rectScreenRectangle.X + rectScreenRectangle.Width, rectScreenRectangle.Y, rectScreenRectangle.X + rectScreenRectangle.Width, rectScreenRectangle.Y + rectScreenRectangle.Height);
											PaintBorder(g, reportField.BorderTop, rectScreenRectangle.X, rectScreenRectangle.Y, rectScreenRectangle.X + rectScreenRectangle.Width, rectScreenRectangle.Y);
											PaintBorder(g, reportField.BorderBottom, rectScreenRectangle.X, rectScreenRectangle.Y + rectScreenRectangle.Height, rectScreenRectangle.X + rectScreenRectangle.Width, rectScreenRectangle.Y + rectScreenRectangle.Height);
										}// bei Page
									} // foreach

									//// markiere aktuelles Feld
									if (m_reportFieldActual != null)
									{
										Rectangle rectScreenField = PageToScreenRect(m_reportFieldActual.Rectangle);

										g.FillRectangle(brushBlack, rectScreenField.X - 1, rectScreenField.Y - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X - 1, rectScreenField.Y + rectScreenField.Height / 2 - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X - 1, rectScreenField.Y + rectScreenField.Height - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X + rectScreenField.Width / 2 - 1, rectScreenField.Y - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X + rectScreenField.Width / 2 - 1, rectScreenField.Y + rectScreenField.Height - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X + rectScreenField.Width - 1, rectScreenField.Y - 1, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X + rectScreenField.Width - 1, rectScreenField.Y - 1 + rectScreenField.Height / 2, 3, 3);
										g.FillRectangle(brushBlack, rectScreenField.X + rectScreenField.Width - 1, rectScreenField.Y - 1 + rectScreenField.Height, 3, 3);
									}
									//// paint outline of new field, when currently drawn by mouse
									if ((m_rectActualField.X >= 0) && (m_iResizePoint == 0))
									{
										Pen penRed = new Pen(Color.Red);
										try
										{
											g.DrawRectangle(penRed, PageToScreenRect(m_rectActualField));
										}
										finally
										{
											if (penRed != null)
											{
												((IDisposable)penRed).Dispose();
											}
										}
									}
									using (SolidBrush brushControl = new SolidBrush(SystemColors.Control))
									{
										g.FillRectangle(brushControl, this.Width - m_vscrollBar.Width, this.Height - m_hscrollBar.Height, m_vscrollBar.Width, m_hscrollBar.Height);
									}

									using (Pen penDark = new Pen(ControlPaint.Dark(BackColor)))
									{
										g.DrawRectangle(penDark, 0, 0, this.Width - 1, this.Height - 1);
									}
								}
							}
						}
					}
				}
			}
		}

		private void PaintBorder(
			Graphics g,
			Int32 iType,
			Int32 iCol1, Int32 iLine1, Int32 iCol2, Int32 iLine2)
		{
			if (iType == 0)
			{
				return;
			}
			using(Pen p = new Pen(Color.Black))
			{
				switch(iType)
				{
					// Solid
					case 1:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
						break;
					// Dotted
					case 2:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						break;
					// Dashed
					case 3:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
						break;
				}
				g.DrawLine(p, iCol1, iLine1, iCol2, iLine2);
			}
		}
		/////////////////////////////////////////////////////////
		private Rectangle PageToScreenRect(Rectangle rectFormular)
		{
			Rectangle rectScreen = Rectangle.Empty;

			rectScreen.X = (rectFormular.X - m_iOffsetX) * 3 * m_report.Zoom / 1000 + m_iBorderLeft;
			rectScreen.Y = (rectFormular.Y - m_iOffsetY) * 3 * m_report.Zoom / 1000 + m_iBorderTop;
			rectScreen.Width = rectFormular.Width * 3 * m_report.Zoom / 1000;
			if (rectFormular.Width == 0)
			{
				rectScreen.Width = 1;
			}
			if (rectFormular.Width < 0)
			{
				rectScreen.X += rectScreen.Width;
				rectScreen.Width = -rectScreen.Width;
			}
			rectScreen.Height = rectFormular.Height * 3 * m_report.Zoom / 1000;

			if (rectFormular.Height == 0)
			{
				rectScreen.Height = 1;
			}

			if (rectFormular.Height < 0)
			{
				rectScreen.Y += rectScreen.Height;
				rectScreen.Height = -rectScreen.Height;
			}

			return rectScreen;
		}
		/////////////////////////////////////////////////////////
		private Point MouseToPageCoord(int iX, int iY, bool fRoundToRaster)
		{
			Point p = new Point(0, 0);

			iX = (iX - m_iBorderLeft) * 1000 / (3 * m_report.Zoom) + m_iOffsetX;
			iY = (iY - m_iBorderTop) * 1000 / (3 * m_report.Zoom) + m_iOffsetY;

			if (fRoundToRaster)
			{
				//// Koordinaten auf Raster runden
				iX = (iX + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;
				iY = (iY + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;
			}

			if (iX < 0 || iX > m_report.PageWidth || iY < 0 || iY > m_report.PageHeight)
			{
				throw new Exception("Mouse is outside formular");
			}

			p.X = iX;
			p.Y = iY;

			return p;
		}
		/////////////////////////////////////////////////////////
		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_bTracking 		= false;
			m_iResizePoint 		= 0;
			m_bFieldMoved	= false;

			//// left mouse key?
			if (e.Button == MouseButtons.Left && m_bEditEnabled)
			{
				try
				{
					Point pt = MouseToPageCoord(e.X, e.Y, false);

					//// resize field?

					if (m_reportFieldActual != null)
					{
						int iX = m_reportFieldActual.Rectangle.X;
						int iY = m_reportFieldActual.Rectangle.Y;
						int iWidth = m_reportFieldActual.Rectangle.Width;
						int iHeight = m_reportFieldActual.Rectangle.Height;
						int iArea = (5000 / (3 * m_report.Zoom));

						//// für Resize-Punkte: Bereich = 1/20 m
            
						//// Ecke oben links
						Rectangle rectPoint1 = new Rectangle(iX - iArea / 2, iY - iArea / 2, iArea, iArea);
						//// oben
						Rectangle rectPoint2 = new Rectangle(iX - iArea / 2 + iWidth / 2, iY - iArea / 2, iArea, iArea);
						//// oben rechts
						Rectangle rectPoint3 = new Rectangle(iX - iArea / 2 + iWidth, iY - iArea / 2, iArea, iArea);
						//// links
						Rectangle rectPoint4 = new Rectangle(iX - iArea / 2, iY - iArea / 2 + iHeight / 2, iArea, iArea);
						//// rechts
						Rectangle rectPoint5 = new Rectangle(iX - iArea / 2 + iWidth, iY - iArea / 2 + iHeight / 2, iArea, iArea);
						//// unten links
						Rectangle rectPoint6 = new Rectangle(iX - iArea / 2, iY - iArea / 2 + iHeight, iArea, iArea);
						//// unten
						Rectangle rectPoint7 = new Rectangle(iX - iArea / 2 + iWidth / 2, iY - iArea / 2 + iHeight, iArea, iArea);
						//// unten rechts
						Rectangle rectPoint8 = new Rectangle(iX - iArea / 2 + iWidth, iY - iArea / 2 + iHeight, iArea, iArea);

						if (rectPoint1.Contains(pt))
						{
							m_iResizePoint = 1;
							Cursor.Current = Cursors.SizeNWSE;
						}
						if (rectPoint2.Contains(pt))
						{
							m_iResizePoint = 2;
							Cursor.Current = Cursors.SizeNS;
						}
						if (rectPoint3.Contains(pt))
						{
							m_iResizePoint = 3;
							Cursor.Current = Cursors.SizeNESW;
						}
						if (rectPoint4.Contains(pt))
						{
							m_iResizePoint = 4;
							Cursor.Current = Cursors.SizeWE;
						}
						if (rectPoint5.Contains(pt))
						{
							m_iResizePoint = 5;
							Cursor.Current = Cursors.SizeWE;
						}
						if (rectPoint6.Contains(pt))
						{
							m_iResizePoint = 6;
							Cursor.Current = Cursors.SizeNESW;
						}
						if (rectPoint7.Contains(pt))
						{
							m_iResizePoint = 7;
							Cursor.Current = Cursors.SizeNS;
						}
						if (rectPoint8.Contains(pt))
						{
							m_iResizePoint = 8;
							Cursor.Current = Cursors.SizeNWSE;
						}

						if (m_iResizePoint > 0)
						{
							m_rectActualField.X = pt.X;
							m_rectActualField.Y = pt.Y;
							Invalidate();

							base.OnMouseDown(e);
							return;
						}
					}

					//// select other field?
					foreach (TReportField reportField in m_report.ReportFields)
					{
						if (reportField.Page == m_report.ActualPage)
						{
							Rectangle rectF = new Rectangle(
								reportField.Rectangle.X - m_report.PageGrid / 4, 
								reportField.Rectangle.Y - m_report.PageGrid / 4,
								reportField.Rectangle.Width + m_report.PageGrid / 2,
								reportField.Rectangle.Height + m_report.PageGrid / 2);

							if (rectF.Contains(pt))
							{
								m_iResizePoint = 9;
								m_rectActualField.X = pt.X;
								m_rectActualField.Y = pt.Y;

								Cursor.Current = Cursors.SizeAll;

								m_reportFieldActual = reportField;
								OnActualFieldChanged(reportField);

								Invalidate();

								base.OnMouseDown(e);
								return;
							}
						}
					}

					//// start draw new field
					{
						Point ptPage = MouseToPageCoord(e.X, e.Y, true);

						m_rectActualField.X = ptPage.X;
						m_rectActualField.Y = ptPage.Y;
						m_rectActualField.Width = 0;
						m_rectActualField.Height = 0;

						m_bTracking = true;

						Invalidate();
					}
				}
				catch
				{
					// nothing to do
				}
			}

			base.OnMouseDown(e);
		}
		/////////////////////////////////////////////////////////
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_bTracking)
			{
				try
				{
					Point pt = MouseToPageCoord(e.X, e.Y, true);
					m_rectActualField.Width = pt.X - m_rectActualField.X;
					m_rectActualField.Height = pt.Y - m_rectActualField.Y;

					Invalidate();
				}
				catch
				{
					// nothing to do
				}
			}

			if (m_iResizePoint > 0)
			{
				try
				{
					Point ptNew = MouseToPageCoord(e.X, e.Y, false);
					int dX = ptNew.X - m_rectActualField.X;
					int dY = ptNew.Y - m_rectActualField.Y;

					int dXGrid = dX / m_report.PageGrid * m_report.PageGrid;
					int dYGrid = dY / m_report.PageGrid * m_report.PageGrid;

					if (dXGrid != 0 || dYGrid != 0)
					{
						int iX = m_reportFieldActual.Rectangle.X;
						int iY = m_reportFieldActual.Rectangle.Y;
						int iWidth = m_reportFieldActual.Rectangle.Width;
						int iHeight = m_reportFieldActual.Rectangle.Height;

						switch (m_iResizePoint)
						{
							case 1:
							{
								iX += dXGrid;
								iY += dYGrid;
								iWidth -= dXGrid;
								iHeight -= dYGrid;
							}
							break;

							case 2:
							{
								iY += dYGrid;
								iHeight -= dYGrid;
							}
							break;

							case 3:
							{
								iY += dYGrid;
								iWidth += dXGrid;
								iHeight -= dYGrid;
							}
							break;

							case 4:
							{
								iX += dXGrid;
								iWidth -= dXGrid;
							}
							break;

							case 5:
							{
								iWidth += dXGrid;
							}
							break;

							case 6:
							{
								iX += dXGrid;
								iWidth -= dXGrid;
								iHeight += dYGrid;
							}
							break;

							case 7:
							{
								iHeight += dYGrid;
							}
							break;

							case 8:
							{
								iWidth += dXGrid;
								iHeight += dYGrid;
							}
							break;

							case 9:
							{
								iX += dXGrid;
								iY += dYGrid;
							}
							break;
						}

						//// Werte runden
						iX = (iX + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;
						iY = (iY + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;
						iHeight = (iHeight + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;
						iWidth = (iWidth + m_report.PageGrid / 2) / m_report.PageGrid * m_report.PageGrid;

						if ((iX >= 0) && (iY >= 0) && (iWidth >= 0) && (iHeight >= 0) && (iX + iWidth < m_report.PageWidth) && (iY + iHeight < m_report.PageHeight))
						{
							m_bFieldMoved = true;
							m_reportFieldActual.Rectangle = new Rectangle(iX, iY, iWidth, iHeight);

							m_rectActualField.X += dXGrid;
							m_rectActualField.Y += dYGrid;
						}

						Invalidate();
					}
				}
				catch
				{
					// nothing to do
				}
			}

			base.OnMouseMove(e);
		}
		/////////////////////////////////////////////////////////
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (m_bTracking)
			{
				if (m_rectActualField.Width != 0 || m_rectActualField.Height != 0)
				{
					if (m_rectActualField.Width < 0)
					{
						m_rectActualField.X += m_rectActualField.Width;
						m_rectActualField.Width = -m_rectActualField.Width;
					}

					if (m_rectActualField.Height < 0)
					{
						m_rectActualField.Y += m_rectActualField.Height;
						m_rectActualField.Height = -m_rectActualField.Height;
					}

					if (m_rectActualField.Width != 0 && m_rectActualField.Height != 0)
					{
						OnFieldAdded(m_rectActualField);
					}
				}

				m_rectActualField.X = -1;
				m_rectActualField.Y = -1;
				Invalidate();
			}

			if (m_iResizePoint > 0)
			{
				if (m_bFieldMoved)
				{
					if (FieldMoved != null)
					{
						FieldMoved(this, new EventArgs());
					}
				}

				m_rectActualField.X = -1;
				m_rectActualField.Y = -1;
				Invalidate();
			}
			m_bTracking = false;
			m_iResizePoint = 0;

			Cursor.Current = Cursors.Default;

			base.OnMouseUp(e);
		}
		/////////////////////////////////////////////////////////
		private void ResizeHandler()
		{
			//// adjust scroll bars
			m_vscrollBar.Location = new Point(this.Width - m_vscrollBar.Width - 1, 1);
			m_vscrollBar.Height = this.Height - m_hscrollBar.Height - 2;

			m_hscrollBar.Location = new Point(1, this.Height - m_hscrollBar.Height - 1);
			m_hscrollBar.Width = this.Width - m_vscrollBar.Width - 2;
		}
		/////////////////////////////////////////////////////////
		protected override void OnResize(EventArgs e)
		{
			//// reset Scrollbar position
			m_iOffsetX = m_hscrollBar.Value;
			m_iOffsetY = m_vscrollBar.Value;

			ResizeHandler();

			base.OnResize(e);
		}
		/////////////////////////////////////////////////////////
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && m_bEditEnabled && ActualField != null)
			{
				OnFieldDeleted(ActualField);
				e.Handled = true;
			}

			base.OnKeyDown(e);
		}
		#endregion

		#region Event-Handler Scrollbars

		private void OnHScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			m_iOffsetX = e.NewValue;
			Invalidate();
		}

		private void OnVScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			m_iOffsetY = e.NewValue;
			Invalidate();
		}

		#endregion

		#region Form Events

		protected void OnFieldAdded(Rectangle rectNewField)
		{
			if (FieldAdded != null)
			{
				FieldAdded(this, new TFieldAddedEventArgs(rectNewField));
			}
		}

		protected void OnFieldDeleted(TReportField reportFieldDeleted)
		{
			m_report.ReportFields.Remove(reportFieldDeleted);
			ActualField = null;

			if (FieldDeleted != null)
			{
				FieldDeleted(this, new TFieldDeletedEventArgs(reportFieldDeleted));
			}

			FindTopLeftField();

			Invalidate();
		}

		protected void OnActualFieldChanged(TReportField reportFieldActual)
		{
			if (ActualFieldChanged != null)
			{
				ActualFieldChanged(this, new TActualFieldChangedEventArgs(reportFieldActual));
			}

			Invalidate();
		}

		public void FindTopLeftField()
		{
			TReportField actualField = null;
			int iCenter = int.MaxValue;

			foreach (TReportField reportField in m_report.ReportFields)
			{
				if (reportField.Page == m_report.ActualPage)
				{
					int y = reportField.Rectangle.X + 2 * reportField.Rectangle.Y;

					if (y < iCenter)
					{
						actualField = reportField;
						iCenter = y;
					}
				}
			}

			if (actualField != null)
			{
				ActualField = actualField;
				OnActualFieldChanged(actualField);
			}
		}

		#endregion
	}
	#endregion
}
