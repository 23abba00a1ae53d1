// Stands in for DOTween (DG.Tweening): the game imports the namespace but uses none of its types.
namespace DG.Tweening
{
    // Keeps the namespace present in the built assembly, so the game's `using DG.Tweening;` resolves.
    internal static class DOTween { }
}
