using UnityEngine;

/// <summary>
/// 慢动作: the game runs slowly for a while; when it ends a finished dungeon is completed
/// (ChapterManager.FinishChapter).
/// </summary>
public class FubenSlowMotionTimer : EventTimer
{
    public const float SLOW_TIME_SCALE = 0.3f;
    private bool isFinish;

    public FubenSlowMotionTimer(bool finish, float time, bool realTime) : base(time, realTime)
    {
        isFinish = finish;
    }

    protected override void OnStart()
    {
        MySceneManager.isSlowMotion = true;
        Time.timeScale = SLOW_TIME_SCALE;
    }

    public override void OnEnd(bool cancel)
    {
        MySceneManager.isSlowMotion = false;
        Time.timeScale = 1f;
        if (isFinish && !cancel)
        {
            Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_FINISH);
            Control.chapterManager.FinishChapter();
        }
    }
}
