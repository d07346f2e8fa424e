/*
 * Holds the placement, text, font, border, validation and table settings of one field laid out on
 * a report page. Most property setters store a value only when it differs from the current one and
 * then raise ValueChanged, so a listener such as the containing TReportFields hears only about
 * real edits. The constructor gives every setting a default, Clone rebuilds a copy through the
 * same setters, and Index packs page and position into one integer that orders fields by page,
 * then row, then column.
 */
namespace BrateVan
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Obbera.UI;

	public class TReportField : ICloneable
	{
		/// <summary>
		/// Position and size of the field on its page; X and Y also feed Index.
		/// </summary>
		private Rectangle m_rect;
		private string m_strText;
		private string m_strLocalizedText;
		private string m_strHint;
		private string m_strFieldID;
		private string m_strOtherCheckbox;
		private TReportFieldType m_type;
		private TReportEntryType m_entryType;
		/// <summary>
		/// Null until assigned; compared and copied by reference, not by pixels.
		/// </summary>
		private Bitmap m_bitmap;
		private string m_strCheckBoxGroup;

		// 1...n
		private int m_iPage;

		// border
		private bool m_bRoundedRectangle;
		/// <summary>
		/// Border widths start at zero.
		/// </summary>
		private int m_iBorderLeft;
		private int m_iBorderRight;
		private int m_iBorderBottom;
		private int m_iBorderTop;

		// value field properties
		private TReportFieldFont m_iFontType;
		private TextDrawAlign m_iAlignment;
		private string m_strFontName;
		private int m_iFontSize;
		private bool m_bItalics;
		private bool m_bBold;
		private bool m_bUnderline;
		private bool m_bStrikeout;
		/// <summary>
		/// Selection start and length both start at zero.
		/// </summary>
		private int m_iSelectionStart;
		private int m_iSelectionLength;
		private Color m_color;
		private Color m_colorBack;

		// validation
		private bool m_bRequired;
		private string m_strRequiredCondition;
		/// <summary>
		/// Both bounds start as NaN, and because NaN never equals itself, assigning NaN again still
		/// passes the inequality check in the setter and raises ValueChanged.
		/// </summary>
		private float m_fMinValue;
		private float m_fMaxValue;

		// value options
		private int m_iTableArea;
		private int m_iTableRange;
		private int m_iTableType;

		// copy
		private bool m_bCopy;

		/// <summary>
		/// Raised with this field as sender and empty arguments after a setter has changed a value.
		/// </summary>
		public event EventHandler ValueChanged;

		public TReportField(
			int iX, int iY,
			int iWidth, int iHeight)
		{
			// Rectangle is a struct, so setting its members in place on the field gives the same
			// result as new Rectangle(iX, iY, iWidth, iHeight).
			m_rect = Rectangle.Empty;
			m_rect.X = iX;
			m_rect.Y = iY;
			m_rect.Width = iWidth;
			m_rect.Height = iHeight;
			m_strText = string.Empty;
			m_strLocalizedText = string.Empty;
			m_strHint = string.Empty;
			m_strOtherCheckbox = string.Empty;
			m_strFieldID = string.Empty;
			// A new field starts as a static field with alphanumeric entry.
			m_type = TReportFieldType.staticField;
			m_entryType  = TReportEntryType.alphanumeric;
			m_bitmap = null;
			m_strCheckBoxGroup = string.Empty;

			// New fields land on the first page; TReportFields.Add then moves them to the
			// requested page.
			m_iPage = 1;

			m_bRoundedRectangle = false;
			m_iBorderLeft = 0;
			m_iBorderRight = 0;
			m_iBorderTop = 0;
			m_iBorderBottom = 0;

			m_iFontType = TReportFieldFont.standard;
			m_iAlignment = TextDrawAlign.left;
			// Default look is Arial 10, left-aligned, black on white.
			m_strFontName = "Arial";
			m_iFontSize = 10;
			m_bItalics = false;
			m_bBold = false;
			m_bUnderline = false;
			m_bStrikeout = false;
			m_iSelectionStart = 0;
			m_iSelectionLength = 0;
			m_color = Color.Black;
			m_colorBack = Color.White;

			m_bRequired = false;
			m_strRequiredCondition = string.Empty;
			m_fMinValue = float.NaN;
			m_fMaxValue = float.NaN;

			m_iTableArea = 0;
			m_iTableRange = 0;
			m_iTableType = 0;

			// Unlike the other flags, Copy starts out true.
			m_bCopy = true;
		}

		/// <summary>
		/// Returns an object, so callers must cast to TReportField.
		/// </summary>
		public object Clone()
		{
			// The clone is built from the same rectangle, then each property is assigned through
			// its public setter. The new instance has no ValueChanged subscribers yet, so none of
			// these assignments notify anyone.
			TReportField reportField = new TReportField(
				m_rect.X, m_rect.Y,
				m_rect.Width, m_rect.Height);

			reportField.Text = Text;
			reportField.LocalizedText = LocalizedText;
			reportField.Hint = Hint;
			reportField.SetOtherCheckbox = SetOtherCheckbox;
			reportField.Type = Type;
			reportField.EntryType = EntryType;
			reportField.FieldID = FieldID;
			reportField.Page = Page;
			// Only the reference is copied, so the clone and the original share one Bitmap
			// instance; the strings are shared too, which is harmless because strings are
			// immutable.
			reportField.Bitmap = Bitmap;
			reportField.CheckBoxGroup = CheckBoxGroup;
			reportField.BorderLeft = BorderLeft;
			reportField.BorderRight = BorderRight;
			reportField.BorderTop = BorderTop;
			reportField.BorderBottom = BorderBottom;
			reportField.RoundedRectangle = RoundedRectangle;
			reportField.Copy = Copy;

			reportField.FontType = FontType;
			reportField.Alignment = Alignment;
			reportField.FontName = FontName;
			reportField.FontSize = FontSize;
			reportField.Bold = Bold;
			reportField.Italics = Italics;
			reportField.Underline = Underline;
			reportField.Strikeout = Strikeout;
			reportField.SelectionStart = SelectionStart;
			reportField.SelectionLength = SelectionLength;
			reportField.Color = Color;
			reportField.BackColor = BackColor;

			reportField.Required = Required;
			reportField.ConditionRequired = ConditionRequired;
			reportField.MinValue = MinValue;
			reportField.MaxValue = MaxValue;

			reportField.TableArea = TableArea;
			reportField.TableRange = TableRange;
			reportField.TableType = TableType;

			return reportField;
		}

		private void OnValueChanged()
		{
			// With no subscribers the event field is null, and invoking it would throw a
			// NullReferenceException.
			if (null != ValueChanged)
			{
				ValueChanged(this, EventArgs.Empty);
			}
		}

		#region Properties

		/// <summary>
		/// Weighs page by 0x01000000 and Y by 0x1000 so that sorting by Index sorts by page, then
		/// row, then column. Example: page 2, Y 10, X 5 gives 33554432 + 40960 + 5 = 33595397. The
		/// ordering holds while X and Y stay below 4096 and the sum fits in an Int32.
		/// </summary>
		public int Index
		{
			get
			{
				int iIndex =
					0x01000000 * m_iPage +
					0x00001000 * m_rect.Y +
					m_rect.X;
				return iIndex;
			}
		}

		public Rectangle Rectangle
		{
			get
			{
				return m_rect;
			}
			set
			{
				// All four members are compared, so assigning a rectangle with the same X, Y,
				// Width and Height raises nothing.
				if (m_rect.X != value.X ||
					m_rect.Y != value.Y ||
					m_rect.Width != value.Width ||
					m_rect.Height != value.Height)
				{
					m_rect = value;
					OnValueChanged();
				}
			}
		}

		public string Text
		{
			get
			{
				return m_strText;
			}
			set
			{
				// String inequality compares contents, so assigning an equal string built
				// elsewhere does not raise ValueChanged.
				if (m_strText != value)
				{
					m_strText = value;
					OnValueChanged();
				}
			}
		}

		public string LocalizedText
		{
			get
			{
				return m_strLocalizedText;
			}
			set
			{
				if (m_strLocalizedText != value)
				{
					m_strLocalizedText = value;
					OnValueChanged();
				}
			}
		}

		public string Hint
		{
			get
			{
				return m_strHint;
			}
			set
			{
				if (m_strHint != value)
				{
					m_strHint = value;
					OnValueChanged();
				}
			}
		}

		public string SetOtherCheckbox
		{
			get
			{
				return m_strOtherCheckbox;
			}
			set
			{
				if (m_strOtherCheckbox != value)
				{
					m_strOtherCheckbox = value;
					OnValueChanged();
				}
			}
		}

		public TReportFieldType Type
		{
			get
			{
				return m_type;
			}
			set
			{
				if (m_type != value)
				{
					m_type = value;
					OnValueChanged();
				}
			}
		}

		public TReportEntryType EntryType
		{
			get
			{
				return m_entryType;
			}
			set
			{
				if (m_entryType != value)
				{
					m_entryType = value;
					OnValueChanged();
				}
			}
		}

		public string FieldID
		{
			get
			{
				return m_strFieldID;
			}
			set
			{
				if (m_strFieldID != value)
				{
					m_strFieldID = value;
					OnValueChanged();
				}
			}
		}

		public int Page
		{
			get
			{
				return m_iPage;
			}
			set
			{
				// No range check is made here, though Index relies on the page weight to order
				// fields.
				if (m_iPage != value)
				{
					m_iPage = value;
					OnValueChanged();
				}
			}
		}

		public Bitmap Bitmap
		{
			get
			{
				return m_bitmap;
			}
			set
			{
				// A reference comparison: a different Bitmap object with identical pixels still
				// counts as a change.
				if (m_bitmap != value)
				{
					m_bitmap = value;
					OnValueChanged();
				}
			}
		}

		public string CheckBoxGroup
		{
			get
			{
				return m_strCheckBoxGroup;
			}
			set
			{
				if (m_strCheckBoxGroup != value)
				{
					m_strCheckBoxGroup = value;
					OnValueChanged();
				}
			}
		}

		public int BorderLeft
		{
			get
			{
				return m_iBorderLeft;
			}
			set
			{
				if (m_iBorderLeft != value)
				{
					m_iBorderLeft = value;
					OnValueChanged();
				}
			}
		}

		public int BorderRight
		{
			get
			{
				return m_iBorderRight;
			}
			set
			{
				if (m_iBorderRight != value)
				{
					m_iBorderRight = value;
					OnValueChanged();
				}
			}
		}

		public int BorderTop
		{
			get
			{
				return m_iBorderTop;
			}
			set
			{
				if (m_iBorderTop != value)
				{
					m_iBorderTop = value;
					OnValueChanged();
				}
			}
		}

		public int BorderBottom
		{
			get
			{
				return m_iBorderBottom;
			}
			set
			{
				if (m_iBorderBottom != value)
				{
					m_iBorderBottom = value;
					OnValueChanged();
				}
			}
		}

		public bool RoundedRectangle
		{
			get
			{
				return m_bRoundedRectangle;
			}
			set
			{
				if (m_bRoundedRectangle != value)
				{
					m_bRoundedRectangle = value;
					OnValueChanged();
				}
			}
		}

		public bool Copy
		{
			get
			{
				return m_bCopy;
			}
			set
			{
				if (m_bCopy != value)
				{
					m_bCopy = value;
					OnValueChanged();
				}
			}
		}

		public TReportFieldFont FontType
		{
			get
			{
				return m_iFontType;
			}
			set
			{
				if (m_iFontType != value)
				{
					m_iFontType = value;
					OnValueChanged();
				}
			}
		}

		public TextDrawAlign Alignment
		{
			get
			{
				return m_iAlignment;
			}
			set
			{
				if (m_iAlignment != value)
				{
					m_iAlignment = value;
					OnValueChanged();
				}
			}
		}

		public string FontName
		{
			get
			{
				return m_strFontName;
			}
			set
			{
				if (m_strFontName != value)
				{
					m_strFontName = value;
					OnValueChanged();
				}
			}
		}

		public int FontSize
		{
			get
			{
				return m_iFontSize;
			}
			set
			{
				if (m_iFontSize != value)
				{
					m_iFontSize = value;
					OnValueChanged();
				}
			}
		}

		public bool Bold
		{
			get
			{
				return m_bBold;
			}
			set
			{
				if (m_bBold != value)
				{
					m_bBold = value;
					OnValueChanged();
				}
			}
		}

		public bool Italics
		{
			get
			{
				return m_bItalics;
			}
			set
			{
				if (m_bItalics != value)
				{
					m_bItalics = value;
					OnValueChanged();
				}
			}
		}

		public bool Underline
		{
			get
			{
				return m_bUnderline;
			}
			set
			{
				if (m_bUnderline != value)
				{
					m_bUnderline = value;
					OnValueChanged();
				}
			}
		}

		public bool Strikeout
		{
			get
			{
				return m_bStrikeout;
			}
			set
			{
				if (m_bStrikeout != value)
				{
					m_bStrikeout = value;
					OnValueChanged();
				}
			}
		}

		public int SelectionStart
		{
			get
			{
				return m_iSelectionStart;
			}
			set
			{
				if (m_iSelectionStart != value)
				{
					m_iSelectionStart = value;
					OnValueChanged();
				}
			}
		}

		public int SelectionLength
		{
			get
			{
				return m_iSelectionLength;
			}
			set
			{
				if (m_iSelectionLength != value)
				{
					m_iSelectionLength = value;
					OnValueChanged();
				}
			}
		}

		public Color Color
		{
			get
			{
				return m_color;
			}
			set
			{
				// Color equality also compares the name and kind of the color, so a named color
				// and an ARGB color with the same components count as different.
				if (m_color != value)
				{
					m_color = value;
					OnValueChanged();
				}
			}
		}

		public Color BackColor
		{
			get
			{
				return m_colorBack;
			}
			set
			{
				if (m_colorBack != value)
				{
					m_colorBack = value;
					OnValueChanged();
				}
			}
		}

		public bool Required
		{
			get
			{
				return m_bRequired;
			}
			set
			{
				if (m_bRequired != value)
				{
					m_bRequired = value;
					OnValueChanged();
				}
			}
		}

		public string ConditionRequired
		{
			get
			{
				return m_strRequiredCondition;
			}
			set
			{
				if (m_strRequiredCondition != value)
				{
					m_strRequiredCondition = value;
					OnValueChanged();
				}
			}
		}

		public float MinValue
		{
			get
			{
				return m_fMinValue;
			}
			set
			{
				// The float comparison treats NaN as unequal to everything, so setting NaN always
				// takes this branch.
				if (m_fMinValue != value)
				{
					m_fMinValue = value;
					OnValueChanged();
				}
			}
		}

		public float MaxValue
		{
			get
			{
				return m_fMaxValue;
			}
			set
			{
				if (m_fMaxValue != value)
				{
					m_fMaxValue = value;
					OnValueChanged();
				}
			}
		}

		public int TableArea
		{
			get
			{
				return m_iTableArea;
			}
			set
			{
				if (m_iTableArea != value)
				{
					m_iTableArea = value;
					OnValueChanged();
				}
			}
		}

		public int TableRange
		{
			get
			{
				return m_iTableRange;
			}
			set
			{
				if (m_iTableRange != value)
				{
					m_iTableRange = value;
					OnValueChanged();
				}
			}
		}

		public int TableType
		{
			get
			{
				return m_iTableType;
			}
			set
			{
				if (m_iTableType != value)
				{
					m_iTableType = value;
				}
			}
		}

		#endregion
	}
}
