// Namespaces the game scripts import that hold no type. A namespace reaches another assembly only
// through a type in it, so each holds one empty internal class.
namespace Radiant.Core.Parser
{
    internal static class NamespaceMarker
    {
    }
}

namespace Radiant.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Radiant.Boxes.Ingame
{
    internal static class NamespaceMarker
    {
    }
}

namespace Radiant.Boxes.Blockly
{
    internal static class NamespaceMarker
    {
    }
}
