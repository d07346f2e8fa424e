/*
 * Sorts UltraGrid cells: both cell values are read as text and compared as integers when both
 * parse, otherwise as case-insensitive strings.
 */
using Infragistics.Win.UltraWinGrid;
using System;
using System.Collections;

namespace Obbera.Modul.Compliance
{
    internal class SortComparerInteger : IComparer
    {
        #region constructor
        // default constructor
        internal SortComparerInteger() { }
        #endregion

        #region IComparer Members

        int IComparer.Compare(Object x, Object y)
        {
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            string textX, textY;
            textX = cellX.Value.ToString();
            textY = cellY.Value.ToString();

            // Zahlen sortieren
            try
            {
                // If either text is not a valid Int32, such as "12a" or a number beyond Int32
                // range, Convert throws and the empty catch falls through to the text comparison.
                int intX = Convert.ToInt32(textX);
                int intY = Convert.ToInt32(textY);
                if (intX == intY)
                    return 0;
                else if (intX < intY)
                    return -1;
                else
                    return 1;
            }
            catch { }


            return string.Compare(textX, textY, true);
        }

        #endregion
    }
}
