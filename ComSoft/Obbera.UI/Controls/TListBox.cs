using System;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>List box in the dialog font.</summary>
    public class TListBox : ListBox
    {
        public TListBox()
        {
            Font = UIDefaults.DialogFont;
        }

        /// <summary>Inserts the text in alphabetical order.</summary>
        public void AddOrdered(string text)
        {
            int index = 0;
            // Using "<= 0" puts a new text after equal ones, so duplicates keep their insertion
            // order. The order holds only while every item is added here.
            while (index < Items.Count && string.Compare(Items[index].ToString(), text, StringComparison.CurrentCultureIgnoreCase) <= 0)
                index++;
            Items.Insert(index, text);
        }
    }
}
