// Stand-in for Easy Movie Texture's hardware player (mobile only): it plays nothing and reports END at once.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour, IMediaPlayerCtrlBase
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    private MEDIAPLAYER_STATE mState = MEDIAPLAYER_STATE.NOT_READY;

    public MEDIAPLAYER_STATE GetCurrentState() { return mState; }
    public void Init() { mState = MEDIAPLAYER_STATE.NOT_READY; }
    /// <summary>
    /// Load ignores the URL here; the real player opens that video and reports READY once it is
    /// prepared.
    /// </summary>
    public void Load(string url) { mState = MEDIAPLAYER_STATE.END; }
    public void Play() { }
    public void Pause() { }
    public void Stop() { mState = MEDIAPLAYER_STATE.STOPPED; }
    public void UnLoad() { mState = MEDIAPLAYER_STATE.NOT_READY; }
    public bool IsPlaying() { return false; }
    public int GetSeekPosition() { return 0; }
    public int GetDuration() { return 0; }
    public float GetSeekBarValue() { return 0f; }
    public int GetCurrentSeekPercent() { return 0; }
    public void SetSeekBarValue(float seekTo) { }
}
