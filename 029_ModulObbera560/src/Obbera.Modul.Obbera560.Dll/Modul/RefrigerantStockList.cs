/*
 * Orders list view items by their text. Names made of R followed by digits compare by that number,
 * so R22 sorts before R134, and String.Compare is used when either name is not of that form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Forms;
using Obbera.UI.Controls;
using Obbera.UI.Vista;
using System.Collections;
using Obbera.UI.Thermosmart; 
using Obbera.UI.Loggersoftware;
using Obbera.UI;
using System.Data.Common;
using BrateVan;

namespace Obbera.Modul.Obbera560
{
    class RefrigerantsComparer : IComparer
    {

        public int Compare(Object x, Object y)
        {
            ListViewItem item1 = (ListViewItem)x;
            ListViewItem item2 = (ListViewItem)y;
            String strText1 = item1.Text;
            String strText2 = item2.Text;

            int r1 = GetR(strText1);
            int r2 = GetR(strText2);

            // Equal numbers give 0 even when the suffixes differ, e.g. R404A and R404B.
            if (r1 > 0 && r2 > 0) // Beide sind R-xyz
            {
                if (r1 == r2)
                    return 0;
                if (r1 < r2)
                    return -1;
                else
                    return 1;
            }

            //Defaultverhalten
            return String.Compare(strText1, strText2);
        }

        /// <summary>
        /// Returns the digits after a leading R, e.g. R404A gives 404, or 0 when there is no
        /// leading R or no digit right after it; a lone R fails conversion and also gives 0.
        /// </summary>
        private int GetR(string strText)
        {
            if (strText.Substring(0, 1) != "R")
                return 0;

            String strR = strText.Substring(1);
            for (int n = 1; n < strText.Length; n++)
            {
                if (!Char.IsDigit(strText, n))
                {
                    if (n == 1) // Also erste Ziffer nach dem R ist nicht digit
                        return 0;
                    else
                    {
                        strR = strText.Substring(1, n - 1); // String extrahieren
                        break;
                    }
                }
            }

            try
            {
                return Convert.ToInt32(strR);
            }
            catch { }
            return 0;
        }
    }
}
