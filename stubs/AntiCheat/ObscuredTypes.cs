// Stand-in for the anti-cheat library's namespace (CodeStage.AntiCheat.ObscuredTypes): the cloud
// save imports it and uses none of its types.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	internal static class Namespace { }
}
