// Namespace that DataTablePrinter.cs imports; no type of it is used.
namespace Obbera.Data { }
