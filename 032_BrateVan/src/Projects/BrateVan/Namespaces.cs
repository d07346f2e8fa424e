// Namespace that DataTablePrinter.cs names in a `using` line (another version's layout); nothing of it is used.
namespace Obbera.Data { }
