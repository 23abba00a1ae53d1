using UnityEngine;
using ComponentEngine;

/// <summary>
/// 脚步声: plays a unit's step sound through AudioManager while it walks, one step every
/// STEP_TIME seconds for a unit of body scale 1 (a bigger body takes longer steps).
/// </summary>
public class StepAudio : MonoBehaviour
{
    private const float STEP_TIME = 0.4f;

    private string strClip;
    private DomeUnitCore unit;
    private float fStepTime;
    private float fNextStep;
    private Vector3 lastPos;

    /// <summary>
    /// The unit's body scale must be set before this, as it sets the step time.
    /// </summary>
    public void SetClipAsset(string clip, DomeUnitCore unit)
    {
        strClip = clip;
        this.unit = unit;
        fStepTime = STEP_TIME * unit.fBodyScale;
        lastPos = transform.position;
    }

    void Update()
    {
        if (unit == null || string.IsNullOrEmpty(strClip))
        {
            return;
        }
        Vector3 moved = transform.position - lastPos;
        moved.y = 0;
        lastPos = transform.position;
        if (unit.IsDead || moved.sqrMagnitude < 0.0001f)
        {
            return;
        }
        if (Time.time < fNextStep)
        {
            return;
        }
        fNextStep = Time.time + fStepTime;
        Control.audioManager.PlaySound(strClip);
    }
}
