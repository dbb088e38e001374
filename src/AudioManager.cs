/*
 * Plays pooled sound effects and one music track through static methods backed by the single
 * AudioManager held in _instance. PlaySound, PlayMusic and the music controls call Initialize when
 * no instance exists; the other static methods read _instance directly and expect it to be set.
 * One-shot sounds go into all_sounds, and Update moves finished ones back to free_sounds. Looped
 * sounds stay in looped_sounds until a Stop call returns them to the pool. Volumes come from named
 * categories that Awake copies from the inspector list into categories_dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AudioManager : MonoBehaviour {

	/// <summary>
	/// The one instance every static member uses. Awake sets it on the first AudioManager to wake,
	/// and Initialize sets it otherwise.
	/// </summary>
	static AudioManager _instance;
	
	[HideInInspector]
	[SerializeField]public Sounds gameSounds;

	/// <summary>
	/// Returns null until an instance exists.
	/// </summary>
	public static Sounds game_sounds
	{
		get
		{
			if (_instance)
			{
				return _instance.gameSounds;
			}
			else
			{
				return null;
			}
		}
	}

	bool mute_sounds = false;

	GameObject current_music = null;

	[Serializable]
	public class AudioCategory
	{
		public string category;
		public float volume = 1;
	}

	[Serializable]
	public class Sounds
	{
		 
		public AudioClip muerteJugador;
		public AudioClip nivelCompletado;

	}
	
	[SerializeField]public List<AudioCategory> AudioCategories = new List<AudioCategory>();

	/// <summary>
	/// Keyed by category name. It holds the same AudioCategory objects as AudioCategories, so
	/// volume changes made through it also show in the list entries.
	/// </summary>
	public Dictionary<string, AudioCategory> categories_dict = new Dictionary<string, AudioCategory>();

	/// <summary>
	/// Inactive sound objects parented under the manager, ready for PlaySound to reuse from index
	/// 0.
	/// </summary>
	List<GameObject> free_sounds = new List<GameObject>();

	List<GameObject> looped_sounds = new List<GameObject>();

	List<GameObject> all_sounds = new List<GameObject>();

	/// <summary>
	/// Reports 0 when there is no instance or the category is unknown, unlike CategoryVolume, which
	/// falls back to 1.
	/// </summary>
	public static float GetAudioCategoryValue(string _cat)
	{
		if (_instance && _instance.categories_dict.ContainsKey(_cat))
		{
			return _instance.categories_dict[_cat].volume;
		}
		
		return 0;
	}

	/// <summary>
	/// Needs _instance to be set. An unknown name gets the AudioCategory default of 1, so PlaySound
	/// with an unregistered category plays at full volume.
	/// </summary>
	static float CategoryVolume(string _cat)
	{
		AudioCategory cat;
		if (_instance.categories_dict.TryGetValue(_cat, out cat))
		{
			return cat.volume;
		}
		return new AudioCategory().volume;
	}

	public static void SetAudioCategoryValue(string _cat, float _val)
	{
		if (!_instance)
		{
			return;
		}

		if (_instance.categories_dict.ContainsKey (_cat))
		{
			_instance.categories_dict[_cat].volume = _val;

			// Only the Music category is pushed to a live source; effects already playing keep the
			// volume they started with.
			if ((_cat == "Music")&&(_instance.current_music != null))
			{
				(_instance.current_music).GetComponent<AudioSource> ().volume = 1 * _instance.categories_dict [_cat].volume;

			}			

		}
		else
		{
			// A new category is only stored; no playing source is updated.
			_instance.categories_dict[_cat] = new AudioCategory();
			_instance.categories_dict[_cat].category = _cat;
			_instance.categories_dict[_cat].volume = _val;
		}

	}	

	public static void Initialize()
	{
		// Prefers an AudioManager already in the scene. Only in play mode does it add one to the
		// GameManager object, whose Awake runs during AddComponent and sets _instance to that same
		// component.
		_instance = FindObjectOfType (typeof(AudioManager)) as AudioManager;
		
		if (!_instance && Application.isPlaying) {

			_instance = GameManager.GetManagerObject().AddComponent<AudioManager>();

		}


	}


	void Awake()
	{

		// A second AudioManager does not replace the first, but it still fills its own dictionary.
		if (!_instance)
		{
			_instance = this;
		}		


		categories_dict.Clear();
		// Entries with a null or empty name are skipped; with duplicate names the later entry
		// wins.
		foreach(AudioCategory category in AudioCategories)
		{
			if (!String.IsNullOrEmpty(category.category))
			{
				categories_dict[category.category] = category;
			}
		}		


	}
	
	// Update is called once per frame
	void Update ()
	{
		// Walks backwards so RemoveAt does not skip the next element. Objects destroyed elsewhere
		// test false and are dropped, while finished one-shots are hidden, moved under the manager
		// and pooled.
		for(int i=all_sounds.Count-1;i >= 0; --i)
		{
			if(!all_sounds[i])
			{
				all_sounds.RemoveAt(i);
				continue;
			}

			if(!all_sounds[i].GetComponent<AudioSource>().isPlaying)
			{
				all_sounds[i].SetActive(false);
				all_sounds[i].transform.parent = this.transform;
				free_sounds.Add(all_sounds[i]);
				all_sounds.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Returns null when the clip is null or sound is muted; otherwise it returns the started
	/// AudioSource, which callers may adjust.
	/// </summary>
	public static AudioSource PlaySound(AudioClip _clip, bool bLooped = false, string category = "SFX")
	{
		if (!_instance)
		{
			Initialize ();
		}

		if (_clip == null)
		{
			return null;
		}

		float vL = 1*CategoryVolume(category);
		
		GameObject sound = null;
		AudioSource source = null;

		if (!_instance.mute_sounds)
		{
			// Reuses the first pooled object before creating a new one tagged Sound.
			if(_instance.free_sounds.Count > 0)
			{
				sound = _instance.free_sounds[0];
				_instance.free_sounds.RemoveAt(0);
				sound.SetActive(true);
				sound.name = "sound_tmp_"+_clip.name;
				source = sound.GetComponent<AudioSource>();
			}
			else
			{
				sound = new GameObject ("sound_tmp_"+_clip.name);
				sound.tag = "Sound";
				source = sound.AddComponent<AudioSource>();
			}
			
			source.playOnAwake = false;
			source.clip = _clip;
			source.volume = vL;
			source.pitch = 1;
			// Parenting at local zero to CameraAdaptable.cam_t keeps the sound at the camera as it
			// moves.
			sound.transform.parent = CameraAdaptable.cam_t;
			
			sound.transform.localPosition = Vector3.zero;
			
			// Only one-shots go to all_sounds, where Update recycles them; looped ones wait in
			// looped_sounds for a Stop call.
			if (!bLooped)
			{
				source.loop = false;
				_instance.all_sounds.Add(sound);
			}
			else
			{
				source.loop = true;
				_instance.looped_sounds.Add (sound);
			}
			
			
			
			source.Play ();
			
			return source;
			
		}
		else
			return null;
	}
	
	/// <summary>
	/// Looks only at looped sounds and matches by clip, so a paused looped sound still counts as
	/// playing.
	/// </summary>
	public static bool IsSoundPlaying(AudioClip _sound)
	{
		for(int i=0;i<_instance.looped_sounds.Count;++i)
		{
			GameObject sound = _instance.looped_sounds[i];
			
			if (sound.GetComponent<AudioSource>().clip == _sound)
			{
				
				
				return true;
				
			}
		}
		
		return false;
		
	}
	

	/// <summary>
	/// Unmuting only lets later PlaySound calls through; nothing stopped here restarts.
	/// </summary>
	public static void Mute (bool _mute)
	{
		
		_instance.mute_sounds = _mute;
		
		if (_instance.mute_sounds)
		{
			StopAllSounds();
		}
	}

	/// <summary>
	/// Looped sounds are pooled at once. Stopped one-shots stay in all_sounds until the next Update
	/// sees them not playing and pools them. Returns true if any source was stopped.
	/// </summary>
	public static bool StopAllSounds()
	{
		bool bSound = StopAllLoopedSound();
		for(int i=0;i<_instance.all_sounds.Count;++i)
		{
			GameObject sound = _instance.all_sounds[i];
			
			if (sound != null)
			{
				if (sound.GetComponent<AudioSource>() != null)
				{
					
					sound.GetComponent<AudioSource>().Stop();
					bSound = true;
					
				}
			}
		}
		
		return bSound;
	}
	
	public static bool StopLoopedSound(AudioClip _sound)
	{
		bool bSound = false;
		for(int i=0;i<_instance.looped_sounds.Count;++i)
		{
			GameObject sound = _instance.looped_sounds[i];
			
			if (sound != null)
			{
				if (sound.GetComponent<AudioSource>() != null)
				{
					if (sound.GetComponent<AudioSource>().clip == _sound)
					{
						
						
						sound.GetComponent<AudioSource>().Stop();
						// Stepping i back after RemoveAt revisits the slot that now holds the next
						// element, so every looped instance of the clip is stopped.
						_instance.looped_sounds.RemoveAt(i);
						--i;
						
						sound.SetActive(false);
						sound.transform.parent = _instance.transform;
						_instance.free_sounds.Add(sound);
						bSound = true;
						
					}
				}
			}
		}
		return bSound;
		
	}
	
	
	public static bool StopAllLoopedSound()
	{
		bool bSound = false;
		for(int i=0;i<_instance.looped_sounds.Count;++i)
		{
			GameObject sound = _instance.looped_sounds[i];
			
			if (sound != null)
			{
				if (sound.GetComponent<AudioSource>() != null)
				{

					sound.GetComponent<AudioSource>().Stop();
					_instance.looped_sounds.RemoveAt(i);
					--i;
					
					sound.SetActive(false);
					sound.transform.parent = _instance.transform;
					_instance.free_sounds.Add(sound);
					bSound = true;
				}
			}
		}
		
		return bSound;
		
	}

	/// <summary>
	/// Paused sources stay in looped_sounds, and ResumeAllLoopedSound calls Play on every one of
	/// them.
	/// </summary>
	public static void PauseAllLoopedSound()
	{
		for(int i=0;i<_instance.looped_sounds.Count;++i)
		{
			GameObject sound = _instance.looped_sounds[i];
			
			if (sound != null)
			{
				if (sound.GetComponent<AudioSource>() != null)
				{
					
					sound.GetComponent<AudioSource>().Pause();

				}
			}
		}
	}

	public static void ResumeAllLoopedSound()
	{
		for(int i=0;i<_instance.looped_sounds.Count;++i)
		{
			GameObject sound = _instance.looped_sounds[i];
			
			if (sound != null)
			{
				if (sound.GetComponent<AudioSource>() != null)
				{
					
					sound.GetComponent<AudioSource>().Play();
					
				}
			}
		}
	}
	

	
	public static void PlayMusic(AudioClip _music, string _category = "Music", bool restart = false)
	{	
		if (!_instance)
		{
			Initialize ();
		}
		
		if (_music == null)
		{
			return;
		}	
		
		// The music object is made once and parented at the main camera; later calls reuse it.
		if (!_instance.current_music)
		{
			_instance.current_music = new GameObject("MusicAudio");
			_instance.current_music.tag = "Sound";
			AudioSource source = _instance.current_music.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = _music;
			source.loop = true;
			source.volume = 1*CategoryVolume(_category);
			source.pitch = 1;
			_instance.current_music.transform.parent = Camera.main.transform;
			_instance.current_music.transform.localPosition = Vector3.zero;
			source.Play ();
		}
		else if ((_instance.current_music.GetComponent<AudioSource>().clip != _music) || restart)
		{
			// Reached only for a different clip or a forced restart. The same clip without restart
			// leaves playback and volume alone. Otherwise the new clip starts from the beginning
			// with the category volume reapplied.
			_instance.current_music.GetComponent<AudioSource>().Stop ();
			_instance.current_music.GetComponent<AudioSource>().clip = _music;
			_instance.current_music.GetComponent<AudioSource>().volume = 1*CategoryVolume(_category);
			_instance.current_music.GetComponent<AudioSource>().Play ();
		}
	}
		
	
	/// <summary>
	/// Keeps the music object, so a later PlayMusic with the same clip and restart false leaves it
	/// stopped.
	/// </summary>
	public static void StopMusic()
	{
		
		if (!_instance)
		{
			Initialize ();
		}
		
		if (_instance.current_music)
		{
			_instance.current_music.GetComponent<AudioSource>().Stop ();
		}		
	}
	
	public static void PauseMusic()
	{
		
		if (!_instance)
		{
			Initialize ();
		}
		
		if (_instance.current_music)
		{
			_instance.current_music.GetComponent<AudioSource>().Pause ();
		}		
	}

	public static void ResumeMusic()
	{
		
		if (!_instance)
		{
			Initialize ();
		}
		
		if (_instance.current_music)
		{
			_instance.current_music.GetComponent<AudioSource>().Play ();
		}		
	}

}
