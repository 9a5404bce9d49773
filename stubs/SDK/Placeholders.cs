// Stand-ins for SDK namespaces that the game only imports (Steamworks, GNET, CodeStage.AntiCheat.ObscuredTypes):
// one empty placeholder type each, so that their using directives compile. Nothing of them is called.
namespace Steamworks { public static class SteamPlaceholder { } }
namespace GNET { public static class GnetPlaceholder { } }
namespace CodeStage.AntiCheat.ObscuredTypes { public static class ObscuredPlaceholder { } }
