// Namespace that files of this folder import; it holds no types.
namespace Obbera.Objects { }
