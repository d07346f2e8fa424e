// Namespaces that files of this part name in `using` lines (another version's layout); their types live in the module's namespace.
namespace Obbera.Const { }
namespace Modultypes.HeatingSystem { }
