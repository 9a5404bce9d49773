// GloFu.cs and CS/Boss/Lumberjack.cs import these namespaces; none of the classes that the files use
// belongs in them (the callers of each use them without these imports), so they are declared empty.
namespace CS.Character { }
namespace CS.Menu.UI { }
namespace CS.Menu.Panels { }
