/*
 * Plays named sound clips and controls global audio. Each play configures the prepared
 * "SoundObject" and its AudioSource, starts it, then makes a fresh one with PrepSoundObject, so
 * every sound keeps its own GameObject. Update destroys those managed objects once they stop,
 * unless PauseAllSounds paused them. The class can also pause and resume every playing AudioSource
 * in the scene, and fade AudioListener.volume over a set duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {

	[System.Serializable]
	public class AudioGroup
	{
		public string name;
		public AudioClip[] audioClips;
	}
	
	public AudioClip[] audioClips;
	public AudioGroup[] audioGroups;
	
	//SoundObject setup
	private static SoundManager instance;
	private List<AudioSource> m_managedSources;
	private List<AudioSource> m_pausedSources;
	private AudioSource[] m_allSources;

	public GameObject m_soundObject;
	private AudioSource m_audioSource;
	private float m_currentVolume = 1f;
	
	//Fades
	private float m_targetVolume;
	private float m_fadeDuration;
	private float m_fadeTime;
	
	//Property to access sound manager
	public static SoundManager Instance
	{
		// Reuses a scene object named "SoundManager" when present and creates a new one otherwise.
		get
		{
			if (instance == null)
			{
				GameObject go = GameObject.Find("SoundManager");
				if (go)
					instance = go.GetComponent<SoundManager>();
				if (instance == null)
					instance = new GameObject("SoundManager").AddComponent<SoundManager>();
			}
			return instance;
		}
	}
	
	public void OnApplicationQuit()
	{
		instance = null;
	}
	
	void Awake()
	{
		m_managedSources = new List<AudioSource>();
		m_pausedSources = new List<AudioSource>();
	}
	
	void Start()
	{
		PrepSoundObject();
	}
	
	public void FadeAllSounds(float duration)
	{
		FadeAllSounds(duration, 0f);
	}
	
	/// <summary>
	/// Fades start from the listener's present volume, and Update lerps toward targetVolume: 1 to 0
	/// over 2 s gives 0.75 after 0.5 s. A duration of 0 skips the fade and leaves the volume
	/// unchanged.
	/// </summary>
	public void FadeAllSounds(float duration, float targetVolume)
	{
		m_currentVolume = AudioListener.volume;
		m_targetVolume = targetVolume;
		m_fadeDuration = duration;
		m_fadeTime = 0f;
	}
	
	public void FadeInSounds(float duration)
	{
		// Forces silence first so the fade rises from 0 to the volume in GameSettings.
		AudioListener.volume = 0f;
		FadeAllSounds(duration, GameSettings.Instance.m_volume);
	}
	
	public void PauseAllSounds()
	{
		// Only sources playing at this moment are recorded, so sources already stopped stay
		// stopped on unpause.
		m_allSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		m_pausedSources = new List<AudioSource>();
		
		foreach(AudioSource source in m_allSources) {	
			if(source.isPlaying) {
				source.Pause();
				m_pausedSources.Add(source);
			}
		}
	}
	
	public void UnpauseAllSounds()
	{
		foreach(AudioSource source in m_pausedSources) {
			if(source)
				source.Play();
		}
		
		m_pausedSources.Clear();
	}

	void PrepSoundObject()
	{
		m_soundObject = new GameObject( "SoundObject" );
		m_audioSource = m_soundObject.AddComponent("AudioSource") as AudioSource;
	}

	/// <summary>
	/// Individual clips are matched first; a group name then yields a random member. If that member
	/// is null, the search moves on and returns null when nothing else matches.
	/// </summary>
	public AudioClip GetAudioClipByName(string name)
	{
		//Individual
		foreach(AudioClip clip in audioClips)
		{
			if(clip && clip.name == name)
			{
				return clip;
			}
		}
		
		//Group
		foreach(AudioGroup group in audioGroups)
		{
			if(group == null)
			{
				continue;
			}
			if(group.name == name)
			{
				int selector = UnityEngine.Random.Range(0, group.audioClips.Length);
				if(group.audioClips[selector])
				{
					return group.audioClips[selector];
				}
			}
		}
		
		return null;
	}
	
	// .. we have to do this declaratively. And it sucks.
	private GameObject MakeAudioGameObject(string clipName, int range, bool looping)
	{
		// ..This method needs to do EVERYTHING for you, so you can just look up, PlayClipAtPosition( position, "NameOfClip", 3000 )
		AudioClip audioClip = GetAudioClipByName(clipName);
		
		// A missing clip is only logged; the source is still set up with a null clip.
		if( audioClip == null )
		{
			Debug.Log ( "Error: No audio clip named " + clipName + " found.\n" );
		}
		
		//Force gameobject to be created - as things are destroyed, they may become null-like
		//without being null
		if(!m_soundObject)
			PrepSoundObject();
		
		m_soundObject.name = "Sound: " + clipName;
		m_audioSource.clip = audioClip;
		m_audioSource.maxDistance = range;
		m_audioSource.rolloffMode = AudioRolloffMode.Linear;
		m_audioSource.dopplerLevel = 0;
		m_audioSource.loop = looping;
		m_audioSource.spread = 180f;
		
		// This is the same source the caller plays, so it is what Update later culls.
		m_managedSources.Add(m_audioSource);
		
		return m_soundObject;
	}
	
	public void PlayClipAtPosition( Vector3 position, string clipName, int range = 1000 )
	{
		GameObject audioObject = MakeAudioGameObject(clipName, range, false);
		audioObject.transform.position = position;
		audioObject.GetComponent<AudioSource>().Play();
		
		// Replaces the object just used so the next call does not reconfigure the sound that is
		// playing.
		PrepSoundObject();
	}
	
	public void PlayClipOnGameObject( GameObject obj, string clipName, int range = 1000, bool allowDuplicates = false )
	{
		// Duplicates are detected by a child named "Sound: " plus the clip name, the name
		// MakeAudioGameObject assigns.
		if(!allowDuplicates && obj.transform.FindChild("Sound: " + clipName))
			return;
		
		GameObject audioObject = MakeAudioGameObject(clipName, range, false);
		audioObject.transform.position = obj.transform.position;
		
		//don't parent to objects that won't be able to unparent themselves when killed (destroyed Interface elements)
		if(obj.activeInHierarchy)
			audioObject.transform.parent = obj.transform;

		audioObject.GetComponent<AudioSource>().Play();
		
		PrepSoundObject();
	}
	
	public GameObject PlayClip( string clipName )
	{
		return PlayClip(clipName, false, 1f);
	}
	
	public GameObject PlayClip( string clipName, bool looping )
	{
		return PlayClip(clipName, looping, 1f);
	}
	
	public GameObject PlayClip( string clipName, float volume )
	{
		return PlayClip(clipName, false, volume);
	}
	
	public GameObject PlayClip( string clipName, bool looping, float volume )
	{
		GameObject audioObject = MakeAudioGameObject(clipName, 1000, looping);
		// m_audioSource is the source on audioObject, so this sets the returned sound's volume.
		m_audioSource.volume = volume;
		audioObject.GetComponent<AudioSource>().Play();
		PrepSoundObject();
		
		return audioObject;
	}

	/// <summary>
	/// Destroys the first managed source on clipObj; objects not in the managed list are left
	/// alone.
	/// </summary>
	public void StopClip(GameObject clipObj)
	{
		AudioSource deadSource = null;
		if(m_managedSources == null)
			return;
		
		foreach(AudioSource source in m_managedSources)
		{
			if(source.gameObject == clipObj)
			{
				deadSource = source;
				Destroy(source.gameObject);
				break;
			}
		}
		
		if(deadSource != null)
			m_managedSources.Remove(deadSource);
	}
	
	void Update()
	{
		//Check managedSources for stopped clips and cull
		ArrayList toRemove = new ArrayList();
		
		// Destroyed sources are just dropped from the list. Stopped ones are destroyed too, except
		// paused ones, which report not playing but must survive until unpaused.
		foreach(AudioSource source in m_managedSources)
		{
			if(!source) 
			{
				toRemove.Add(source);
			}
			else if (!source.isPlaying && !m_pausedSources.Contains(source))
			{
				toRemove.Add(source);
				Destroy(source.gameObject);
			}
		}
		
		foreach(AudioSource rem in toRemove)
		{
			m_managedSources.Remove(rem);
		}
		
		if(m_fadeTime < m_fadeDuration)
		{
			m_fadeTime += Time.deltaTime;
			float percentTime = m_fadeTime/m_fadeDuration;
			// Mathf.Lerp clamps its factor, so an overshoot on the last frame still ends exactly
			// at the target.
			AudioListener.volume = Mathf.Lerp(m_currentVolume, m_targetVolume, percentTime);
		}
	}
	
}
