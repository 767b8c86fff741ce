// Stand-in for the DOTween (DG.Tweening) library: the game imports its namespace (GodBoxElement, NarrativeUiLogic) but calls none of its members.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
