using System;
using Obbera.Modul.Customer.Entity;

namespace Obbera.Modul.Customer
{
	/// Delegate for the form Finished event.
	delegate void Finished( object sender, FinishedEventArgs finishEvent );
}
