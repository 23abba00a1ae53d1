// Stands in for Unity's LayerMask: the layer names of a Unity project, the built-in ones and the project's own
// (its TagManager settings).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            // The project's layers: the player 8, monsters 14 (the game's RayLayer.Monster).
            "Player", null, null, null, null, null, "Monster"
        };

        // The layer number of a layer name, or -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(names, layerName);
        }
    }
}
