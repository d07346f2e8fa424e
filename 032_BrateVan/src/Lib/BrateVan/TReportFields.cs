/*
 * Keeps the report's fields in a list and raises one collection-level ValueChanged whenever the
 * Add overload inserts a field or a subscribed field changes. GetNextReportField steps through
 * fields in page, row, column order.
 */
namespace BrateVan
{
	using System;
	using System.Collections.Generic;

	public class TReportFields : List<TReportField>
	{
		public event EventHandler ValueChanged;

		public TReportFields() : base()
		{
		}

		public TReportField Add(
			int iPage,
			int iX, int iY,
			int iWidth, int iHeight)
		{
			TReportField reportField = new TReportField(
				iX, iY, iWidth, iHeight);
			// The page is set before subscribing, so this change alone does not raise the
			// collection's event.
			reportField.Page = iPage;
			Add(reportField);
			reportField.ValueChanged += OnValueChanged;
			OnValueChanged(this, EventArgs.Empty);
			return reportField;
		}

		public new TReportField this[int iIndex]
		{
			get
			{
				return base[iIndex];
			}
		}

		/// <summary>
		/// Linear scan for the smallest Index above iIndex; returns null when none is greater, and
		/// on equal Index keeps the earlier field.
		/// </summary>
		public TReportField GetNextReportField(int iIndex)
		{
			TReportField reportField = null;

			int iNextIndex = Int32.MaxValue;
			for (int i = 0; i < Count; i++)
			{
				TReportField reportFieldCurrent = base[i];
				int iCurrentIndex = reportFieldCurrent.Index;
				if (iCurrentIndex > iIndex &&
					iCurrentIndex < iNextIndex)
				{
					iNextIndex = iCurrentIndex;
					reportField = reportFieldCurrent;
				}
			}

			return reportField;
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			if (null != ValueChanged)
			{
				// Passes the collection, not the changed field, as sender.
				ValueChanged(this, EventArgs.Empty);
			}
		}
	}
}
