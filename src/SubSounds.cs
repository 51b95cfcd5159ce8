/*
 * Plays one-shot clips at a chosen volume, default 1, through the AudioSource on the object named
 * "Sub", looked up on every call.
 */
using UnityEngine;

public class SubSounds : MonoBehaviour
{
	public AudioClip m_DieselEngine;
	public AudioClip m_ElectricEngine;
	public AudioClip m_DiveKlaxon;
	public AudioClip m_LoadTorpedo;
	
	public void PlaySound( AudioClip clip)
	{	
		PlaySound( clip, 1f);
	}
	
	public void PlaySound( AudioClip clip, float volume)
	{
		GameObject subGO = GameObject.Find( "Sub");
		subGO.GetComponent<AudioSource>().PlayOneShot( clip, volume);
	}
}
