using UnityEngine;

/// <summary>
/// The game's drawing helpers (ComponentEngine draws through ComponentGraphics.DrawScaleTexture).
/// </summary>
public class Graphics
{
    /// <summary>
    /// Draws a texture in a rect given in the 720 x 1280 design space, scaled to the screen.
    /// </summary>
    public static void DrawScaleTexture(Rect rect, Texture tex)
    {
        GUI.DrawTexture(new Rect(rect.x * Utils.scaleX, rect.y * Utils.scaleY, rect.width * Utils.scaleX, rect.height * Utils.scaleY), tex);
    }
}
