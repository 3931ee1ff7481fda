// Stand-in for the Anti-Cheat Toolkit namespace CodeStage.AntiCheat.ObscuredTypes: src only
// imports it (SubscriptionDetailsMenuManager.cs), so it holds no public type.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class NamespaceMarker { }
}
