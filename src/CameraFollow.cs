using UnityEngine;

/// <summary>
/// 跟随摄像机: keeps the camera at a distance behind its target, turned by angle X (pitch) and Y
/// (yaw) and looking at a point height above it. FixedUIView turns it smoothly to a screen's view
/// of the player; once no screen is open, it turns back as smoothly to the view it had before.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    private Transform target;
    private float angleX = 30f;
    private float angleY;
    private float dist = 10f;
    private float height = 1f;

    private float fromAngleY, toAngleY, fromDist, toDist;
    private float fTurnTime, fTurnStart = -1f;

    /// <summary>
    /// Whether a screen's view is held, and the angle and distance to turn back to.
    /// </summary>
    private bool bUIView;
    private float fViewAngleY, fViewDist;

    public float AngleY
    {
        get { return angleY; }
    }

    public void SetTarget(Transform t)
    {
        target = t;
    }

    public void SetAngleX(float angle)
    {
        angleX = angle;
    }

    public void SetAngleY(float angle)
    {
        angleY = angle;
        fTurnStart = -1f;
    }

    public void SetDist(float d)
    {
        dist = d;
    }

    public void SetCameraHeight(float h)
    {
        height = h;
    }

    public void SetFieldView(float fieldView)
    {
        GetComponent<Camera>().fieldOfView = fieldView;
    }

    /// <summary>
    /// The camera's angles: x the pitch, y the yaw.
    /// </summary>
    public void SetDir(Vector3 dir)
    {
        angleX = dir.x;
        SetAngleY(dir.y);
    }

    /// <summary>
    /// Over resetTime seconds, turns targetRotation half turns around the target and moves to
    /// targetZ from it (a full half turn shows the player's front to a screen).
    /// </summary>
    public void FixedUIView(float targetRotation = 1f, float resetTime = 0.8f, float targetZ = 6f)
    {
        // A turn back under way is aiming at the view held before, which stays the one to return to.
        if (!bUIView && fTurnStart < 0f)
        {
            fViewAngleY = angleY;
            fViewDist = dist;
        }
        bUIView = true;
        TurnTo(fViewAngleY + 180f * targetRotation, targetZ, resetTime);
    }

    void TurnTo(float angle, float d, float time)
    {
        fromAngleY = angleY;
        toAngleY = angle;
        fromDist = dist;
        toDist = d;
        fTurnTime = time;
        fTurnStart = Time.time;
    }

    void LateUpdate()
    {
        if (bUIView && !Control.guiManager.IsHaveOpenGUI())
        {
            bUIView = false;
            TurnTo(fViewAngleY, fViewDist, fTurnTime);
        }
        if (fTurnStart >= 0f)
        {
            float t = fTurnTime <= 0f ? 1f : Mathf.Clamp01((Time.time - fTurnStart) / fTurnTime);
            angleY = Mathf.Lerp(fromAngleY, toAngleY, t);
            dist = Mathf.Lerp(fromDist, toDist, t);
            if (t >= 1f)
            {
                fTurnStart = -1f;
            }
        }
        if (target == null || CameraAnimationManager.IsPlaying)
        {
            return;
        }
        Quaternion rot = Quaternion.Euler(angleX, angleY, 0f);
        transform.rotation = rot;
        transform.position = target.position + Vector3.up * height - rot * Vector3.forward * dist;
    }
}
