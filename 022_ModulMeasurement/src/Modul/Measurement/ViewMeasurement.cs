/*
 * Computes summary statistics for a measurement's data table and publishes them as named summary
 * fields. GetSummaryFields resets the per-column range accumulators and runs ComputeResults over
 * all rows. It then runs it over up to three ranges, appends overall rows built from the range
 * accumulators, and copies every cell into m_fieldsSummary. OnRangesChanged reads new ranges from
 * the data list, stores them through DalmeRex.Measurement and rebuilds the summary. Tab selection
 * sizes the list columns once, and a data entry change notifies every tab page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using DalmeRex;
using ElnoRex;
using BrateVan;
using Infragistics.Win.UltraWinTabControl;

using ICSharpCode.SharpZipLib.Zip;

namespace Obbera.Modul.Measurement
{
	//#############################################################################
	/// <summary>
	/// Beansprucht die rechte Seite wenn eine Messung angezeigt werden soll.
	/// </summary>
	public partial class ViewMeasurement : Interface
	{
		//------------------------------------------------------------------------------
		/// <summary>
		/// Computes min, max, mean and std dev values over datatable-rows.
		/// </summary>
		private void ComputeResults(DataTable dataTable, int iStart, int iRows, int iRange, bool bMin, bool bMax, bool bMean, bool bStdDev, bool bLocalNames)
		{
			// Source rows are read from m_dataTable starting at iStart, while result rows are
			// appended to dataTable, one per requested statistic; with no statistic requested
			// nothing is added.
			if(!bMin && !bMax && !bMean && !bStdDev)
				return;

			// Column 0 holds the row label, so every loop below starts at column 1.
			int iCol = m_dataTable.Columns.Count;
			float[] fMin = new float[iCol];
			float[] fMax = new float[iCol];
			float[] fMean = new float[iCol];
			double[] dStdDevSquared = new double[iCol];
			int[] iCount = new int[iCol];
			int[] iCountForStdDev = new int[iCol];
			int i;
			for(i=0; i<iCol; i++)
			{
				// Sentinels: a column whose min stays float.MaxValue, or whose max stays
				// float.MinValue, had no parsable value and prints "-".
				fMin[i] = float.MaxValue;
				fMax[i] = float.MinValue;
				fMean[i] = 0.0f;
				dStdDevSquared[i] = 0.0;
				iCount[i] = 0;
				iCountForStdDev[i] = 0;
			}

			// Compute min, max, mean.
			string strSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			int j;
			DataRow dataRow;
			int iC;
			string str;
			float fLoop;
			int iPos;
			for(j=0; j<iRows; j++)
			{
				dataRow = m_dataTable.Rows[iStart+j];
				for(iC=1; iC<iCol; iC++)
				{
					try
					{
						// A leading "*" marker is stripped and "-" means no value; a null or
						// unparsable cell throws and is skipped by the empty catch.
						str = dataRow[iC] as string;
						if( str.StartsWith("*") )
							str = str.Substring(1);
						if(str != "-")
						{
							fLoop = Convert.ToSingle(str);
							if(fLoop < fMin[iC])
								fMin[iC] = fLoop;
							if(fLoop > fMax[iC])
								fMax[iC] = fLoop;
							// fMean holds the running sum here and is divided by iCount only where
							// it is used.
							fMean[iC] += fLoop;
							iCount[iC]++;
							// Determine the precision.
							iPos = str.IndexOf(strSeparator);
							if(iPos >= 0)
								m_iPrecision[iC] = str.Length - iPos - 1;
						}
					}
					catch
					{
					}
				}
			}

			// Compute std dev
			if(bStdDev)
			{
				for(j=0; j<iRows; j++)
				{
					dataRow = m_dataTable.Rows[iStart+j];
					for(iC=1; iC<iCol; iC++)
					{
						// Columns with no parsed values are skipped, so the division by iCount
						// below never sees zero.
						if(iCount[iC] != 0)
						{
							try
							{
								str = dataRow[iC] as string;
								if( str.StartsWith("*") )
									str = str.Substring(1);
								if(str != "-")
								{
									fLoop = Convert.ToSingle(str);
									// Squared deviation from the mean (sum/count). Dividing the
									// total by iCountForStdDev gives the population standard
									// deviation: values 1 and 3 give mean 2 and sqrt((1+1)/2) = 1.
									dStdDevSquared[iC] += (float)Math.Pow(fLoop - fMean[iC]/iCount[iC], 2);
									iCountForStdDev[iC]++;
								}
							}
							catch
							{
							}
						}
					}
				}
			}

			// Min
			if(bMin)
			{
				DataRow dataMinRow;
				dataMinRow = dataTable.NewRow();

				// Range 0 means the whole table. Otherwise the label carries the range number,
				// either as "MinRange2" or in the localized text with "#" replaced.
				if(iRange == 0)
					dataMinRow[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MinTotal.Text") : "Min";
				else
					dataMinRow[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Min.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MinRange" + iRange.ToString();

				for(i=1; i<iCol; i++)
				{
					if(fMin[i] == float.MaxValue)
						dataMinRow[i] = "-";
					else
					{
						dataMinRow[i] = fMin[i].ToString("F" + m_iPrecision[i].ToString());
						// Only range passes (iRange > 0) feed m_fRangesMin and m_fRangesMax, so
						// the overall rows cover the ranges, not the whole-table pass.
						if(iRange > 0 && fMin[i] < m_fRangesMin[i])
							m_fRangesMin[i] = fMin[i];
					}
				}
				dataTable.Rows.Add(dataMinRow);
			}

			// Max
			if(bMax)
			{
				DataRow dataMaxRow;
				dataMaxRow = dataTable.NewRow();

				if(iRange == 0)
					dataMaxRow[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MaxTotal.Text") : "Max";
				else
					dataMaxRow[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Max.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MaxRange" + iRange.ToString();

				for(i=1; i<iCol; i++)
				{
					if(fMax[i] == float.MinValue)
						dataMaxRow[i] = "-";
					else
					{
						dataMaxRow[i] = fMax[i].ToString("F" + m_iPrecision[i].ToString());
						if(iRange > 0 && fMax[i] > m_fRangesMax[i])
							m_fRangesMax[i] = fMax[i];
					}
				}
				dataTable.Rows.Add(dataMaxRow);
			}

			// Mean
			if(bMean)
			{
				DataRow dataMeanRow;
				dataMeanRow = dataTable.NewRow();
				if(iRange == 0)
					dataMeanRow[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MeanTotal.Text") : "Mean";
				else
					dataMeanRow[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Mean.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MeanRange" + iRange.ToString();

				for(i=1; i<iCol; i++)
				{
					if(iCount[i] > 0)
					{
						dataMeanRow[i] = (fMean[i]/iCount[i]).ToString("F" + m_iPrecision[i].ToString());
						// Each range adds its mean once, so the overall mean is an unweighted
						// average of range means: means 2 (10 rows) and 4 (2 rows) give 3.
						if(iRange > 0)
						{
							m_fRangesMean[i] += (fMean[i]/iCount[i]);
							m_iRangesCount[i]++;
						}
					}
					else
						dataMeanRow[i] = "-";
				}
				dataTable.Rows.Add(dataMeanRow);
			}

			// Std dev
			if(bStdDev)
			{
				DataRow dataStdDevRow;
				dataStdDevRow = dataTable.NewRow();
				if(iRange == 0)
					dataStdDevRow[0] = bLocalNames ? Localize.GetText(m_rm, "Label.StdDevTotal.Text") : "StdDev";
				else
					dataStdDevRow[0] = bLocalNames ? Localize.GetText(m_rm, "Check.StdDev.Text") + " " + Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "StdDevRange" + iRange.ToString();

				for(i=1; i<iCol; i++)
				{
					if(iCount[i] >  0)
					{
						dataStdDevRow[i] = Math.Sqrt(dStdDevSquared[i]/iCountForStdDev[i]).ToString("F" + m_iPrecision[i].ToString());
						if(iRange > 0)
						{
							m_fRangesStdDev[i] += (float)((Math.Sqrt(dStdDevSquared[i]))/iCountForStdDev[i]);
						}
					}
					else
						dataStdDevRow[i] = "-";
				}
				dataTable.Rows.Add(dataStdDevRow);
			}
		}
		//------------------------------------------------------------------------------
		private void OnRangesChanged(object sender, EventArgs e)
		{
			// GetSummaryFields reads m_iRanges, so it is refreshed first.
			m_iRanges = m_listData.GetRanges();

			FillResults();
			
			DalmeRex.Measurement message = new DalmeRex.Measurement(m_database);
			string strRanges = string.Empty;
			// Ranges are stored as one "$"-joined string, e.g. {0,10,20,5,0,0} becomes
			// "0$10$20$5$0$0".
			for(int i=0; i<m_iRanges.Length; i++)
			{
				if (i>0) 
					strRanges += "$";
				strRanges += m_iRanges[i].ToString();
			}
			message.UpdateRanges(m_strActualMeasurementID, strRanges);

			// The summary is rebuilt after the ranges are stored, then fields are actualized and
			// the layout recomputed.
			GetSummaryFields();

			ActualizeFields(this, EventArgs.Empty);
			OnResize(this, EventArgs.Empty);
		}
		//------------------------------------------------------------------------------
		private void GetSummaryFields()
		{
			// Rebuilds m_fieldsSummary from scratch; the accumulators and precisions are reset on
			// every call because ComputeResults only adds to them.
			m_fieldsSummary.Clear();

			// Clone copies only the column schema, so result rows go into an empty table with the
			// same columns.
			DataTable dataTable = m_dataTable.Clone();
			dataTable.Rows.Clear();

			int iCol = m_dataTable.Columns.Count;
			m_fRangesMin = new float[iCol];
			m_fRangesMax = new float[iCol];
			m_fRangesMean = new float[iCol];
			m_fRangesStdDev = new float[iCol];
			m_iRangesCount = new int[iCol];
			m_iPrecision = new int[iCol];
			int i;
			for(i=0; i<iCol; i++)
			{
				m_fRangesMin[i] = float.MaxValue;
				m_fRangesMax[i] = float.MinValue;
				m_fRangesMean[i] = 0.0f;
				m_iRangesCount[i] = 0;
				m_iPrecision[i] = 0;
			}

			// The whole-table pass runs first as range 0, which also sets m_iPrecision from all
			// rows.
			ComputeResults(dataTable, 0, m_dataTable.Rows.Count, 0, true, true, true, true, false);

			int j;
			if(m_iRanges != null)
			{
				// m_iRanges holds three (start, count) pairs at indices 2j and 2j+1, so it needs
				// at least six entries; a count of 0 skips that range. {0,10,20,5,0,0} computes
				// ranges 1 and 2 over rows 0–9 and 20–24.
				for(j=0; j<3; j++)
				{
					if(m_iRanges[2*j+1] > 0)
						ComputeResults(dataTable, m_iRanges[2*j], m_iRanges[2*j+1], j+1, true, true, true, true, false);
				}

				// Compute overall values
				DataRow dataOverallRow;
				// Overall rows come from the range accumulators; no overall standard deviation row
				// is produced.
				dataOverallRow = dataTable.NewRow();
				dataOverallRow[0] = "MinOverall";
				for(i=1; i<iCol; i++)
				{
					if(m_fRangesMin[i] == float.MaxValue)
						dataOverallRow[i] = "-";
					else
						dataOverallRow[i] = m_fRangesMin[i].ToString("F" + m_iPrecision[i].ToString());
				}
				dataTable.Rows.Add(dataOverallRow);
				dataOverallRow = dataTable.NewRow();
				dataOverallRow[0] = "MaxOverall";
				for(i=1; i<iCol; i++)
				{
					if(m_fRangesMax[i] == float.MinValue)
						dataOverallRow[i] = "-";
					else
						dataOverallRow[i] = m_fRangesMax[i].ToString("F" + m_iPrecision[i].ToString());
				}
				dataTable.Rows.Add(dataOverallRow);
				dataOverallRow = dataTable.NewRow();
				dataOverallRow[0] = "MeanOverall";
				for(i=1; i<iCol; i++)
				{
					if(m_iRangesCount[i] > 0)
						dataOverallRow[i] = (m_fRangesMean[i]/m_iRangesCount[i]).ToString("F" + m_iPrecision[i].ToString());
					else
						dataOverallRow[i] = "-";
				}
				dataTable.Rows.Add(dataOverallRow);
			}

			// Transfer values to FieldList
			int iRow;
			DataRow dataRow;
			int iColumn;
			string strKey;
			string strValue;

			// Each cell becomes a field keyed by row label and column caption, e.g. "MeanRange1["
			// + caption + "]".
			for(iRow=0; iRow<dataTable.Rows.Count; iRow++)
			{
				dataRow = dataTable.Rows[iRow];
				for(iColumn=1; iColumn<dataTable.Columns.Count; iColumn++)
				{
					strKey = (dataRow[0] as string) + "[" + dataTable.Columns[iColumn].Caption + "]";
					strValue = dataRow[iColumn] as string;
					m_fieldsSummary.AddField(strKey, strValue);
				}
			}
		}
		//------------------------------------------------------------------------------
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// Only the "Table" tab triggers selection and column sizing.
			if(e.Tab == m_tabControlData.Tabs["Table"])
			{
				// BeginUpdate suspends redrawing of both lists while they are changed.
				m_listData.BeginUpdate();
				m_listResults.BeginUpdate();
				// Ensure that something is selected
				if(m_listData.SelectedItems.Count == 0 && m_listData.Items.Count > 0)
					m_listData.Items[0].Selected = true;
				m_listData.Select();

				if(m_bSetWidth)
				{
					// A ListView column width of -2 autosizes the column to its header.
					for(int i=0; i<m_listData.Columns.Count; i++)
						m_listData.Columns[i].Width = -2;
					for(int i2=0; i2<m_listData.Columns.Count; i2++)
					{
						// Copying the widths aligns the results list with the data list; the catch
						// absorbs a results list with fewer columns.
						try
						{
							m_listResults.Columns[i2].Width = m_listData.Columns[i2].Width;
						}
						catch
						{
						}
					}
				}

				// Column sizing happens only once, until m_bSetWidth is set again.
				m_bSetWidth = false;
				m_listResults.EndUpdate();
				m_listData.EndUpdate();
			}
		}
		//------------------------------------------------------------------------------
		private void OnDataEntryChanged(object sender, EventArgs e)
		{
			// Every entry in m_arrayTabPages must be a TabPageView, or the cast throws.
			for(int i=0; i<m_arrayTabPages.Count; i++)
			{
				TabPageView viewTab = (TabPageView)m_arrayTabPages[i];
				viewTab.DataChanged();
			}
		}
	}
}
