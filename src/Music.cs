/*
 * Sets the attached AudioSource to loop and exposes it through a public field.
 */
using UnityEngine;

public class Music : MonoBehaviour 
{
	public AudioSource musicAudioSource;

	// Use this for initialization
	void Start () 
	{
		musicAudioSource = gameObject.GetComponent<AudioSource>();
		musicAudioSource.loop = true;
	}
}
