/// <summary>
/// How a ModelView shows its model: RenderBufferMode draws it into a texture for a RawImage.
/// </summary>
public enum ViewMode
{
    RenderBufferMode,
}
