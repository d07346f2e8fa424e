/*
 * Event data carrying a button's ID string, which is empty when the parameterless constructor is
 * used.
 */
using System;


namespace BrateVan
{
    public class FormButtonEventArgs : EventArgs
    {
        public String ButtonID;

        public FormButtonEventArgs()
        {
            ButtonID = String.Empty;
            return;
        }

        public FormButtonEventArgs(String strButtonID)
        {
            ButtonID = strButtonID;
            return;
        }
    }
}
