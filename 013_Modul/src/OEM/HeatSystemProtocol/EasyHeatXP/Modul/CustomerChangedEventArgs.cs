using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Changed Event Args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class CustomerChangedEventArgs : EventArgs
    {
        private string customerID;
        private string customerName;

        /// <summary>
        /// Empty args hold String.Empty for both ID and Name, so they are never null here. The
        /// two-argument constructor stores its values unchecked, null included.
        /// </summary>
        public CustomerChangedEventArgs()
        {
            // define the empty eventargs
            customerID = String.Empty;
            customerName = String.Empty;
        }

        public CustomerChangedEventArgs(string CustomerID, string CustomerName)
        {
            // define the event argument
            customerID   = CustomerID;
            customerName = CustomerName;
        }

        /// <summary>
        /// The setters let a handler change the args. Relayed events pass the same instance on, so
        /// later handlers see the change.
        /// </summary>
        public string ID
        {
            get
            {
                return customerID;
            }
            set
            {
                customerID = value;
            }
        }
        public string Name
        {
            get
            {
                return customerName;
            }
            set
            {
                customerName = value;
            }
        }
    }
}
