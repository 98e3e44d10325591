// Namespaces that first-commit files name in a using directive but from which nothing is used.
// They only have to exist. (UI.Animation is not here: a namespace UI.Animation would hide Unity's
// Animation type from the files of namespace UI.)

namespace EditorEvents { }

namespace GameCore { }

namespace GameCore.UI { }

namespace GameCore.ActionNodeGraph { }

namespace ValueTypeLibrary { }

namespace Network { }

namespace UI.Utils { }

namespace UI.CardSelect { }

namespace UI.CMask { }

namespace UI.Editor { }

namespace UI.MessageBoxPage { }

namespace UI.PageControllers { }

namespace UI.StateListener { }

namespace UI.WorkshopPage { }
