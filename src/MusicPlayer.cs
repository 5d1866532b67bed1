/*
 * Toggles the attached AudioSource between paused and playing and records the state under a
 * PlayerPrefs key, 1 for playing and 0 for paused.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		if( audioSource == null )
		{
			Debug.LogWarning( "MusicPlayer: No attached AudioSource detected" );
		}
	}

	public void Toggle()
	{
		if( audioSource.isPlaying )
		{
			Pause();
		}
		else
		{
			Play();
		}
	}

	public void Play()
	{
		audioSource.UnPause();
		PlayerPrefs.SetInt( "Platform_Setting_MusicPlaying",1 );
	}

	public void Pause()
	{
		audioSource.Pause();
		PlayerPrefs.SetInt( "Platform_Setting_MusicPlaying",0 );
	}
}
