using UnityEngine;

/// <summary>
/// A camera step that moves the camera along key positions while it looks along look points,
/// both spread evenly over the step's time.
/// </summary>
public class CameraMoveAnimation : CameraAnimationBase
{
    public Vector3[] keyPos;
    public Vector3[] lookPts;

    public override void DrawGizmo()
    {
        for (int i = 0; i + 1 < keyPos.Length; i++)
        {
            Debug.DrawLine(keyPos[i], keyPos[i + 1], Color.white);
        }
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        float percent = Percent;
        transform.position = PointOn(keyPos, percent);
        Vector3 look = PointOn(lookPts, percent) - transform.position;
        if (look != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(look);
        }
    }

    /// <summary>
    /// The point at percent along the polyline through points.
    /// </summary>
    static Vector3 PointOn(Vector3[] points, float percent)
    {
        if (points.Length == 1)
        {
            return points[0];
        }
        float f = percent * (points.Length - 1);
        int i = Mathf.Min((int)f, points.Length - 2);
        return points[i] + (points[i + 1] - points[i]) * (f - i);
    }
}
