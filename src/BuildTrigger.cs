using UnityEngine;

/// <summary>
/// Town building trigger, made by the town load: each time the town camera comes to rest on a
/// facing (a multiple of 180 degrees), it shows the entry of the building faced on the main screen
/// and hides the other's, through the hook buildTrigger { (int)EUIEventID, bool show }: the
/// chapter entry at MainGUI.ARCHIVE_ANGLE_Y, the smithy at 0.
/// </summary>
public class BuildTrigger : MonoBehaviour
{
    public delegate void OnBuildTrigger(object[] parms);

    public static OnBuildTrigger buildTrigger;

    private float facing = -1f;

    void Update()
    {
        float angle = Mathf.Abs(Control.mySceneManager.mainCameraScript.AngleY % 360f);
        if (angle % 180f != 0f || angle == facing)
            return;
        facing = angle;
        bool archive = angle == MainGUI.ARCHIVE_ANGLE_Y;
        buildTrigger(new object[] { (int)EUIEventID.ShowChapterChoose, archive });
        buildTrigger(new object[] { (int)EUIEventID.Strengthen, !archive });
    }
}
