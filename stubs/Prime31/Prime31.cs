// Stand-in for the Prime31 plug-in namespace: src only imports it (QuestCell.cs), so it holds no
// public type.
namespace Prime31
{
    static class NamespaceMarker { }
}
