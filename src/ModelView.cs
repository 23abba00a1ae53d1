using UnityEngine;

/// <summary>
/// Shows a model on a screen: a camera of its own, away from the scene, looks at a stage point
/// where the model is put; in RenderBufferMode it draws into RenderTarget, which a RawImage shows.
/// </summary>
public class ModelView
{
    /// <summary>
    /// Stage used when none is given, far below the scenes so nothing else is in view.
    /// </summary>
    static readonly Vector3 STAGE_POS = new Vector3(0, -1000, 0);

    private GameObject cameraObject;
    private RenderTexture renderTarget;
    private Vector3 stagePos;

    /// <summary>
    /// The camera stands cameraHeight above the stage and cameraZ along its z axis, turned angleY
    /// around it, and looks at lookHeight above the stage. viewRect is the part of the screen the
    /// texture fills.
    /// </summary>
    public ModelView(Rect viewRect, Transform stage, float cameraHeight, float cameraZ, ViewMode mode, float lookHeight, int width, int height, float angleY)
    {
        stagePos = stage != null ? stage.position : STAGE_POS;
        cameraObject = new GameObject("ModelView");
        Camera camera = cameraObject.AddComponent<Camera>();
        Vector3 offset = Quaternion.Euler(0, angleY, 0) * new Vector3(0, cameraHeight, cameraZ);
        camera.transform.position = stagePos + offset;
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, lookHeight, 0) - offset);
        if (mode == ViewMode.RenderBufferMode)
        {
            renderTarget = new RenderTexture(width, height, 24);
            camera.targetTexture = renderTarget;
        }
    }

    public Texture RenderTarget
    {
        get { return renderTarget; }
    }

    /// <summary>
    /// Puts the model on the stage, offset by (x, y, z); its owner puts it back when done.
    /// </summary>
    public void SetModel(GameObject model, float x, float y, float z)
    {
        model.transform.position = stagePos + new Vector3(x, y, z);
    }

    public void Free()
    {
        Object.Destroy(cameraObject);
        if (renderTarget != null)
        {
            Object.Destroy(renderTarget);
        }
    }
}
