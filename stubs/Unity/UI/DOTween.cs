// Stands in for DOTween (DG.Tweening): the game imports the namespace but uses none of its types.
namespace DG.Tweening { }
