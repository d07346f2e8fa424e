/*
 * Orders grid cells numerically when both values convert to Int32, and otherwise falls back to a
 * case-insensitive string comparison. Both arguments are cast to UltraGridCell.
 */
using System;
using Infragistics.Win.UltraWinGrid;

namespace Obbera.Modul.Customer
{
    class SortComparerInteger : System.Collections.IComparer
    {
        internal SortComparerInteger()
        {
        }

        int System.Collections.IComparer.Compare(Object x, Object y)
        {
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            String strX = cellX.Value.ToString();
            String strY = cellY.Value.ToString();
            // Any conversion failure lands in the empty catch. For example, "10" and "9" compare
            // as 10 > 9, but "10" and "a" compare as strings.
            try
            {
                int iX = Convert.ToInt32(strX);
                int iY = Convert.ToInt32(strY);
                if (iX == iY)
                {
                    return 0;
                }
                else if (iX < iY)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            catch
            {
            }
            return String.Compare(strX, strY, true);
        }
    }
}
