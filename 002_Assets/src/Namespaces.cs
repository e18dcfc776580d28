// Namespaces the scripts import that hold none of the types they use; declared so the usings resolve.
namespace Assets.Code.CanStoreToken { }
namespace Assets.Code.Data { }
namespace Assets.Code.Generics { }
namespace Assets.Code.MetricToken { }
namespace Assets.Code.OnStart { }
namespace Assets.Code.Trapdoor.Paintable { }
namespace Radiant.Boxes.Game { }
