/*
 * Keeps a play flag for a video control: Play sets it and Stop clears it, each only when
 * Main.isMobile is true. IsPlay reports the flag, and getDuration returns 0.
 */
using UnityEngine;

public class UIVideo : UIControl {
	public bool dinamicVideo = false;
	public UIVideo() {

	}
	private AudioSource audioSource;
	public AudioClip audioClipRU;
	public AudioClip audioClipEN;
	private bool isPlay;

	public override void Show(bool show, bool attenuate = true)
	{
        base.Show(show, attenuate);
	}

	//播放
	public void Play()
	{
		if (Main.isMobile)
		{
			this.isPlay = true;
			this.PlayMobile();
		}
	}
	
    public float getDuration()
    {
	    return 0;
    }


    //手机播放
	private void PlayMobile()
	{
	}

	public bool IsPlay()
	{
		return isPlay;
	}

	public void Stop()
	{
		if (Main.isMobile)
		{
			this.isPlay = false;
		}
	}
}
