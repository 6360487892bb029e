using UnityEngine;

/* Media Player Control Interface*/
public interface IMediaPlayerCtrlBase
{
	void Init();
	void Load(string url);
	void Play();
	void Pause();
	void Stop();
	void UnLoad();
	bool IsPlaying();
	int GetSeekPosition();  /* msec */
	int GetDuration();  /* msec */
	float GetSeekBarValue();  /* 0.0f ~ 1.0f */
	int GetCurrentSeekPercent();  /* 0 ~ 100 */
	/// <summary>
	/// Takes a fraction on the same 0.0f ~ 1.0f scale that GetSeekBarValue returns.
	/// </summary>
	void SetSeekBarValue(float seekTo);
}
