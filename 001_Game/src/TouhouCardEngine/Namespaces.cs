// Namespaces that files import but that declare nothing yet.
namespace TouhouCardEngine.Builders { }
namespace TouhouCardEngine.Attributes { }
namespace TouhouCardEngine.Utils { }
namespace TouhouCardEngine.UI { }
namespace TouhouCardEngine.EffectDescriptions { }
namespace TouhouCardEngine.Scripts { }
namespace TouhouCardEngine.Shared.Controls { }
namespace TouhouCardEngine.Shared.Enums { }
