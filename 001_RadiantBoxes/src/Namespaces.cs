// Namespaces the game scripts import that hold no type.
namespace Radiant.Core.Parser
{
}

namespace Radiant.Commands
{
}

namespace Radiant.Boxes.Ingame
{
}

namespace Radiant.Boxes.Blockly
{
}
