// Namespace that Finished.cs names in a `using` line (another version's layout); its types live in Obbera.Modul.Customer.
namespace Obbera.Modul.Customer.Entity { }
