using System;
using SydaTia;

namespace Obbera.UI.Controls
{
    public delegate void TDataListSelectionEventHandler(object sender, TDataListSelectionEventArgs e);

    /// <summary>The row selected in a TDataList: its index (-1 for none) and its fields by column field name.</summary>
    public class TDataListSelectionEventArgs : EventArgs
    {
        /// <summary>
        /// Stores both as given; nothing checks that index and fieldList describe the same row.
        /// </summary>
        public TDataListSelectionEventArgs(int index, FieldList fieldList)
        {
            Index = index;
            FieldList = fieldList;
        }

        public int Index { get; private set; }
        public FieldList FieldList { get; private set; }
    }
}
