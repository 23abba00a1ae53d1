/*
 * Base for camera animation steps: Play marks a step active, and a subclass reads Percent each
 * frame to get its progress from 0 to 1. Reading Percent also advances the step's clock and fires
 * its start and end callbacks. In the editor, selected steps draw themselves through DrawGizmo.
 */
using UnityEngine;

public abstract class CameraAnimationBase : MonoBehaviour {
    public CameraAnimationType TYPE = CameraAnimationType.CAT_BASE;
    public float duration = 1.0f;
    public float startTime = 0.0f;
    public float currEditTime;
    public float fStartDelay = 0;       // 额外的开始等待时间
    public float fEndDelay = 0;         // 额外的结束等待时间
    protected float playTime = 0.0f;
    protected bool isPlaying = false;
    protected bool isEnded = false;
    protected Camera mainCamera;
    
    //fade
    public Color clrStart = Color.black;
    public Color clrEnd = Color.black;
    public bool bIsStartFade = false;
    public bool bIsEndFade = false;
    protected Texture2D stColor;
    protected Texture2D etColor;

    public OnCameraStepEnd cameraStepEnd = null;        /* 摄像机的动画结束响应事件 */
    public OnCameraStepStart cameraStepStart = null;    /* 摄像机的动画开始响应事件 */

    private bool isStart = false;

    public abstract void DrawGizmo();

    public CameraAnimationBase()   
    {
        duration = 1.0f;
        startTime = 0.0f;
        playTime = 0.0f;
        isPlaying = false;
    }

    public CameraAnimationBase(CameraAnimationBase ca)
    {
        if (ca != null)
        {
            this.duration = ca.duration;
            this.startTime = ca.startTime;
            playTime = 0.0f;
            isPlaying = false;
        }
        else
        {
            duration = 1.0f;
            startTime = 0.0f;
            playTime = 0.0f;
            isPlaying = false;
        }
    }

    void Start()
    {
        mainCamera = Camera.main;
    }

    public virtual void Play()
    {
        isPlaying = true;
    }

    public virtual void Stop()
    {
        isPlaying = false;
        isEnded = true;
    }

    /// <summary>
    /// IsDone is also true before Play is first called.
    /// </summary>
    public bool IsDone
    {
        get
        {
            return !isPlaying;
        }
    }

    public float Percent
    {
        // Each read advances playTime by one frame's deltaTime unless animations are paused, so
        // Percent should be read once per frame.
        get
        {
            if (!CameraAnimationManager.IsPauseAnimation) {
                playTime += Time.deltaTime;
            }
            // Example: with duration 2, fStartDelay 0.5 and fEndDelay 1, playTime 1.5 gives 0.5,
            // and playTime 2.5 gives 1, but the end callback waits until playTime reaches 3.5.
            float res = (playTime - fStartDelay) / duration;

            if (res < 0f) {
                return 0f;
            } else {
                // The start callback fires on the first read at or past the start delay.
                if (!isStart) {
                    DoStepStartDelegate();
                    isStart = true;
                }
            }

            if (res > 1f) {
                res = 1f;
                float fRemain = playTime - fStartDelay - fEndDelay - duration;
                if (fRemain >= 0) {
                    DoStepEndDelegate();
                    isPlaying = false;
                    isEnded = true;
                }
            }
            return res;
        }
    }

    private void DoStepEndDelegate() {
        // The callback is cleared after it runs, so each assigned callback fires only once.
        if (cameraStepEnd != null) {
            cameraStepEnd();            // 可能触发动画起播下一个动画，需要放到脚本最后执行
            cameraStepEnd = null;
        }
    }

    private void DoStepStartDelegate() {
        if (cameraStepStart != null) {
            cameraStepStart();          // 可能触发动画起播下一个动画，需要放到脚本最后执行
            cameraStepStart = null;
        }
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmo();
    }
}
