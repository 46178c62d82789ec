/*
 * Plays the game's music and pooled sound effects, and keeps a single AudioManager alive across
 * scenes. Each AudioCollection groups the clips for one audioTypes value. A static table indexed
 * by that value is filled on Awake, and every later duplicate overwrites it with its own
 * collections. PlayCollection overloads may first check that the sound is within 30 units of the
 * camera horizontally, then PlayFromCollection picks a clip while avoiding recent repeats and
 * starts it on a free AudioSource from the pool. The DataManager "music" and "sfx" settings gate
 * playback and are flipped by the toggle methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class AudioCollection
{
	public audioTypes audioType;
	public AudioClip[] audioClips;
	
	/// <summary>
	/// Indices of clips played recently for this type, oldest first, used to avoid repeats.
	/// </summary>
	internal List<int> recentlyPlayed = new List<int>();
}


public class AudioManager : MonoBehaviour
{
	internal static AudioManager instance;

	public AudioSource[] thisAudioSources;
	public AudioSource thisMusic;

    public AudioClip music1;
    public AudioClip music2;

	public AudioCollection[] audioCollections;
	/// <summary>
	/// Indexed by the audioTypes value, so every value used must be below 86.
	/// </summary>
	private static AudioCollection[] audioCollectionList = new AudioCollection[86];
	private AudioCollection collectionToPlay;
	private int clip;
	
	public List<AudioSource> loopingAudioSources = new List<AudioSource>();
	
	void Awake () {
		OwnAwake();
	}
	
	void OwnAwake () {
		// The first manager persists across scene loads. A later one passes its music2 clip and
		// collections to the survivor, refreshes the static table, then destroys itself.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(transform.gameObject);
			
			for (int i = 0; i < audioCollections.Length; i++) {
				audioCollectionList[(int)audioCollections[i].audioType] = audioCollections[i];
			}
		} else {
			instance.music2 = music2;
			instance.audioCollections = audioCollections;
			for (int i = 0; i < audioCollections.Length; i++) {
				audioCollectionList[(int)audioCollections[i].audioType] = audioCollections[i];
			}
			Destroy(gameObject);
		}
	}
	
	void Start () {
		OwnStart();
	}
	
	void OwnStart () {
		if (DataManager.settings["music"] == 1 
            && GameManager.instance.gameScene == gameScenes.mainMenu) {
			// Music starts automatically only on the main menu, and only when the music setting is
			// on; it fades in from silence.
			thisMusic.volume = 0f;
			StartMusic();
			StartCoroutine(MusicFadeIn());
		}
	}
	
	internal void MuteMusic(bool state) {
		thisMusic.mute = state;
	}
	
	internal void MuteSfx(bool state) {
		for (int i = 0; i < thisAudioSources.Length; i++) {
			thisAudioSources[i].mute = state;
		}
	}
	
	
	internal void MuteLoopingSound(bool state) {
		for (int i = 0; i < loopingAudioSources.Count; i++) {
			if (loopingAudioSources[i] != null) {
				loopingAudioSources[i].mute = state;
			}
		}
	}

	internal void StartMusic()
	{
		thisMusic.mute = true;
        thisMusic.volume = 1f;
        thisMusic.clip = music1;
		// Setting clip and volume happens regardless, but playback starts only when the source is
		// idle and the setting is on.
		if (!thisMusic.isPlaying && DataManager.settings["music"] == 1) {
			thisMusic.Play();
		}
		thisMusic.mute = false;
	}
	
	internal void LevelMusic()
	{
		thisMusic.mute = true;
        thisMusic.volume = 0.9f;
        thisMusic.clip = music2;
        thisMusic.mute = false;
		if (!thisMusic.isPlaying) {
			thisMusic.Play();
		}
	}
	
	internal void MusicPitch(float pitch)
	{
		if (DataManager.settings["music"] == 1 && thisMusic.pitch != pitch) {
			thisMusic.pitch = pitch;
		}
	}

	internal IEnumerator MusicFadeOut()
	{
		// Steps of 0.1 every 0.3 s, so a fade from full volume takes about ten steps or three
		// seconds.
		while (thisMusic.volume > 0f) {
			thisMusic.volume -= 0.1f;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	internal IEnumerator MusicFadeIn()
	{
		thisMusic.volume = 0f;

        float targetVolume = 1f;
        // The level track is faded to 0.9, the same volume LevelMusic uses.
        if (thisMusic.clip == music2) {
            targetVolume = 0.9f;
        }

        while (thisMusic.volume < targetVolume) {
			thisMusic.volume += 0.1f;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	
	
	internal void MusicToggle()
	{
		if (DataManager.settings["music"] == 1) {
			thisMusic.mute = true;
			thisMusic.Stop();
			DataManager.settings["music"] = 0;
		} else {
			DataManager.settings["music"] = 1;
			if (GameManager.instance.gameScene == gameScenes.level) {
				LevelMusic();
			} else {
				StartMusic();
			}
		}
	}

	internal void SfxToggle()
	{
		if (DataManager.settings["sfx"] == 1) {
			// The click is played before the setting turns off so it can still be heard. Only
			// looping sources are muted; one-shot effects are blocked by the setting check in
			// PlayFromCollection.
			PlayCollection(audioTypes.click);
			DataManager.settings["sfx"] = 0;
			instance.MuteLoopingSound(true);
		} else {
			DataManager.settings["sfx"] = 1;
			instance.MuteLoopingSound(false);
		}
	}
	
	private bool AudioInRange(ref float xPos) {
        // Positions count as in range when strictly within 30 units of the camera's x. During the
        // intro movie, or with no camera, every sound counts as in range.
        if (GameManager.instance.gameScene != gameScenes.movieIntro) {
            if (CameraController.instance != null) {
                if (xPos > CameraController.instance.thisTransform.position.x-30f) {
                    if (xPos < CameraController.instance.thisTransform.position.x+30f) {
                        return true;
                    }
                }
                return false;
            } else {
                return true;
            }
        } else {
            return true;
        }
	}
	
	internal void PlayfromString(string audioName, Vector3 pos) {
		int audioType;
		try {
			audioType = (int)System.Enum.Parse(typeof(audioTypes), audioName);
		} catch (System.Exception) {
			// A name that does not parse is treated as value 0, which plays nothing here. On the
			// map menu a click plays instead.
			audioType = 0;
		}
		if (audioType != 0) {
			PlayCollection((audioTypes)audioType, pos);
		} else if (GameManager.instance.gameScene == gameScenes.mapMenu) {
			PlayCollection(audioTypes.click);
		}
	}
	
	internal AudioClip GetClip(ref audioTypes audioType) {
		return audioCollectionList[(int)audioType].audioClips[0];
	}
	
	internal void PlayCollection(audioTypes audioType)
	{
		// This overload skips the range check and plays at the origin.
		Vector3 pos = new Vector3();
		PlayFromCollection(ref audioType, ref pos);
	}

	internal void PlayCollection(audioTypes audioType, Vector3 pos)
	{
		if (AudioInRange(ref pos.x)) {
			PlayFromCollection(ref audioType, ref pos);
		}
	}
	
	internal void PlayCollection(audioTypes audioType, Vector3 pos, bool checkRange)
	{
        // With checkRange true the sound plays only within range; false skips the range test.
        if (!checkRange || AudioInRange(ref pos.x)) {
			PlayFromCollection(ref audioType, ref pos);
		}
	}
	
	internal void PlayCollectionDelayed(audioTypes audioType, Vector3 pos, float delay)
	{
		StartCoroutine(PlayCollectionRoutine(audioType, pos, delay));
	}

	IEnumerator PlayCollectionRoutine(audioTypes audioType, Vector3 pos, float delay)
	{
		yield return new WaitForSeconds(delay);
        PlayFromCollection(ref audioType, ref pos);
    }
	
	
	private void PlayFromCollection(ref audioTypes audioType, ref Vector3 position)
	{
		if (DataManager.settings["sfx"] == 1 && audioType != audioTypes.none && audioCollectionList[(int)audioType] != null) {
			clip = 0;
			// The search takes the lowest index not in recentlyPlayed, or the last index if all
			// earlier ones are listed. The list keeps at most the clip count minus 1, capped at
			// 10. With 3 clips and a history of [0,1], clip 2 plays and the history becomes [1,2];
			// the next call picks 0.
			if (audioCollectionList[(int)audioType].audioClips.Length > 1) {
				for (int i = 1; i < audioCollectionList[(int)audioType].audioClips.Length; i++) {
					if (!audioCollectionList[(int)audioType].recentlyPlayed.Contains(clip)) {
						break;
					}
					clip = i;
				}
				audioCollectionList[(int)audioType].recentlyPlayed.Add(clip);
					if (audioCollectionList[(int)audioType].recentlyPlayed.Count > Mathf.Clamp(audioCollectionList[(int)audioType].audioClips.Length-1,0,10)) {
					audioCollectionList[(int)audioType].recentlyPlayed.RemoveAt(0);
				}
			}
			
			// The first idle source in the pool is moved to the sound's position and plays it.
			for (int i = 0; i < thisAudioSources.Length; i++) {
				if (!thisAudioSources[i].isPlaying) {
					if (thisAudioSources[i].transform.position != position) {
						thisAudioSources[i].transform.position = position;
					}
					thisAudioSources[i].clip = audioCollectionList[(int)audioType].audioClips[clip];
					thisAudioSources[i].Play();
					break;
				} else if (i == thisAudioSources.Length-1) {
                    if (audioType == audioTypes.truckHit
                        || audioType == audioTypes.truckGrunt
                        || audioType == audioTypes.truckDead
                        || audioType == audioTypes.jackCheer
                        || audioType == audioTypes.animalCheer
                        || audioType == audioTypes.defeat
                        || audioType == audioTypes.fanfare
                        ) {
						thisAudioSources[0].clip = audioCollectionList[(int)audioType].audioClips[clip];
							thisAudioSources[0].Play();
					}
				}
			}
		} else if (audioType != audioTypes.none && audioCollectionList[(int)audioType] == null) {
			Loader.DebugLog("Can not find AudioClip: "+audioType);
        }
	}
}
