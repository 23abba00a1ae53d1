using UnityEngine;

/// <summary>
/// 摄像机动画: plays one camera step at a time on the scene's main camera; the follow camera
/// waits while it plays.
/// </summary>
public class CameraAnimationManager : MonoBehaviour
{
    public static bool IsPauseAnimation = false;

    private static CameraAnimationBase current;

    public static bool IsPlaying
    {
        get { return current != null; }
    }

    /// <summary>
    /// Moves the camera along keyPos looking along lookPts (a CameraAnimationType step), fading
    /// the screen in at its start and out at its end when asked.
    /// </summary>
    public void MoveCamera(int type, Vector3[] keyPos, Vector3[] lookPts, bool startFade, bool endFade)
    {
        GameObject cam = Control.mySceneManager.cameraGameObject;
        if (cam == null || keyPos == null || keyPos.Length == 0 || lookPts == null || lookPts.Length == 0)
        {
            return;
        }
        if (current != null)
        {
            current.Stop();
            Destroy(current);
        }
        CameraMoveAnimation step = cam.AddComponent<CameraMoveAnimation>();
        step.TYPE = (CameraAnimationType)type;
        step.keyPos = keyPos;
        step.lookPts = lookPts;
        step.bIsStartFade = startFade;
        step.bIsEndFade = endFade;
        step.cameraStepStart = OnStepStart;
        step.cameraStepEnd = OnStepEnd;
        current = step;
        step.Play();
    }

    void OnStepStart()
    {
        if (current.bIsStartFade)
        {
            Control.mySceneManager.FadeInOut(true);
        }
    }

    void OnStepEnd()
    {
        if (current.bIsEndFade)
        {
            Control.mySceneManager.FadeInOut(false);
        }
        Destroy(current);
        current = null;
    }
}
