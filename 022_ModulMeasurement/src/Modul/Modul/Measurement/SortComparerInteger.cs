/*
 * Orders grid cells numerically when both values convert to Int32, and otherwise by
 * case-insensitive text.
 */
using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinGrid;
using System.Collections;

namespace Obbera.Modul.Measurement
{
    internal class SortComparerInteger : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            // If either argument is not an UltraGridCell, the cast throws here, outside the try.
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            string strX = cellX.Value.ToString();
            string strY = cellY.Value.ToString();
            
            int intX = 0;
            int intY = 0;

            try
            {
                // If either conversion fails, such as "7" against "abc", the empty catch falls
                // through to the text comparison.
                intX = Convert.ToInt32(strX);
                intY = Convert.ToInt32(strY);

                if (intX == intY)
                {
                    return 0;
                }
                else if (intX < intY)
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

            // Here "7" against "abc" gives a negative result, since digits sort before letters.
            return string.Compare(strX, strY, true);            
        }
    }
}
