/*
 * Plays sound effects and music described by SoundAssetSo assets. GetSound picks one weighted
 * Sound variant from an asset. PlaySound puts it on an idle effect AudioSource, or on the first
 * one if all are busy. PlayMusic uses the single music source with a one-second fade-in, and can
 * first fade the current track out. Awake finds the "MusicSource" and "SfxSources" children. Start
 * restores the mute flags stored as 1/0 under the PlayerPrefs keys "Sound" and "Music", and
 * RefreshAudioSourceConfig applies them to every source.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class SoundManager : MonoBehaviour {
	[System.Serializable]
	public class Sound {
		public AudioClip aClip;
		public float basePitch = 1f;
		public bool isPitchRandom;
		public Vector2 pitchVariation = Vector2.zero;
		public float baseVolume = 1f;
		public bool isVolumeRandom;
		public Vector2 volumeVariation = Vector2.zero;

		public float playTiming;

		public float weight;
	}
	AudioSource musicSource;
	/// <summary>
	/// Pending music fade-out. Kill(true) completes a running fade before a new music action
	/// starts.
	/// </summary>
	Tweener musicFadeOut;
	List<AudioSource> sfxSources = new List<AudioSource>();
	public bool isMusic = true;
	public bool isSound = true;

	void Awake () {
		Transform th = transform;
		
		musicSource = th.FindChild("MusicSource").GetComponent<AudioSource>();
		sfxSources.AddRange(th.FindChild("SfxSources").GetComponentsInChildren<AudioSource>());
	}

	void Start () {
		RestoreSoundPlayerPref();
	}

	void RestoreSoundPlayerPref() {
		//Sound Config
		int tmpIsSound = PlayerPrefs.GetInt("Sound", 1);
		if (tmpIsSound == 1) {
			isSound = true;
		} else {
			isSound = false;
		}

		//Music Config
		int tmpIsMusic = PlayerPrefs.GetInt("Music", 1);
		if (tmpIsMusic == 1) {
			isMusic = true;
		} else {
			isMusic = false;
		}

		RefreshAudioSourceConfig();
	}

	public void SetAudioConfig(bool nIsAudio) {
		SetSoundConfig(nIsAudio);
		SetMusicConfig(nIsAudio);
	}

	public void SetSoundConfig(bool nIsSound) {
		isSound = nIsSound;

		int tmpPref;
		if (isSound) {
			tmpPref = 1;
		} else {
			tmpPref = 0;
		}
		PlayerPrefs.SetInt("Sound", tmpPref);

		RefreshAudioSourceConfig();
	}

	public void SetMusicConfig(bool nIsMusic) {
		isMusic = nIsMusic;
		
		int tmpPref;
		if (isMusic) {
			tmpPref = 1;
		} else {
			tmpPref = 0;
		}
		PlayerPrefs.SetInt("Music", tmpPref);

		RefreshAudioSourceConfig();
	}
	
	void RefreshAudioSourceConfig() {
		musicSource.mute = !isMusic;
		for (int aSfxs = 0; aSfxs < sfxSources.Count; aSfxs++) sfxSources[aSfxs].mute = !isSound;
	}
	
	public AudioSource PlaySound(SoundAssetSo soundAsset) {
		Sound tmpSound = GetSound(soundAsset);

		return PlaySound(tmpSound);
	}

	public AudioSource PlaySound(Sound sfx) {
		if (sfx == null) return null;

		AudioClip clip = null;
		float timing = 0f;

		clip = sfx.aClip;
		
		// When every source is playing, the first one is reused and whatever it was playing is cut
		// off. This needs at least one effect source under SfxSources.
		AudioSource chosenAs = sfxSources[0];
		for (int aSfx = 0; aSfx < sfxSources.Count; aSfx++) {
			if (!sfxSources[aSfx].isPlaying) {
				chosenAs = sfxSources[aSfx];
				break;
			}
		}

		// For example, basePitch 1 with variation (-0.1, 0.1) gives a pitch between 0.9 and 1.1.
		if (sfx.isPitchRandom) chosenAs.pitch = sfx.basePitch + Random.Range(sfx.pitchVariation.x, sfx.pitchVariation.y);
		else chosenAs.pitch = sfx.basePitch;

		if (sfx.isVolumeRandom) chosenAs.volume = sfx.baseVolume + Random.Range(sfx.volumeVariation.x, sfx.volumeVariation.y);
		else chosenAs.volume = sfx.baseVolume;
		
		timing = sfx.playTiming;

		//Play Sound
		chosenAs.Stop();
		chosenAs.clip = clip;
		chosenAs.time = timing;
		chosenAs.Play();

		return chosenAs;
	}

	public void PlayMusic(SoundAssetSo soundAsset, bool isFadeOut = false) {
		Sound tmpSound = GetSound(soundAsset);

		PlayMusic(tmpSound, isFadeOut);
	}

	public void PlayMusic(Sound music, bool isFadeOut = false) {
		if (music == null) return;

		musicFadeOut.Kill(true);
		// Starts the track directly when no fade is asked for or nothing is playing. Otherwise it
		// fades the current track to zero over one second, then calls itself with isFadeOut false
		// to start the new one.
		if (!isFadeOut || !musicSource.isPlaying) {
			AudioClip clip = null;
			float timing = 0f;
			
			clip = music.aClip;

			if (music.isPitchRandom) musicSource.pitch = music.basePitch + Random.Range(music.pitchVariation.x, music.pitchVariation.y);
			else musicSource.pitch = music.basePitch;

			if (music.isVolumeRandom) musicSource.volume = music.baseVolume + Random.Range(music.volumeVariation.x, music.volumeVariation.y);
			else musicSource.volume = music.baseVolume;
			
			timing = music.playTiming;
			
			musicSource.Stop();
			musicSource.clip = clip;
			musicSource.time = timing;

			// Fade-in: keeps the chosen volume as the target, drops to zero, and tweens back up
			// over one second.
			float volumeTo = musicSource.volume;
			musicSource.volume = 0f;
			DOTween.To(()=> musicSource.volume, x=> musicSource.volume = x, volumeTo, 1f);

			musicSource.Play();
		} else {
			musicFadeOut = DOTween.To(()=> musicSource.volume, x=> musicSource.volume = x, 0f, 1f).OnComplete(delegate(){
				PlayMusic(music, false);
			});
		}
	}

	public void StopMusic(bool isFadeOut = false) {
		if (!isFadeOut) {
			musicSource.Stop();
		} else {
			musicFadeOut.Kill(true);
			musicFadeOut = DOTween.To(()=> musicSource.volume, x=> musicSource.volume = x, 0f, 1f).OnComplete(delegate(){
				musicSource.Stop();
			});
		}
	}

	public void StopSound() {
		for (int aSfx = 0; aSfx < sfxSources.Count; aSfx++) sfxSources[aSfx].Stop();
	}

	public void StopSound(AudioSource sfxSource) {
		sfxSource.Stop();
	}

	/// <summary>
	/// Weighted pick. With weights 1 and 3 the total is 4, giving relative weights 0.25 and 0.75
	/// and a lowBound starting at 1. The first entry wins when chance &gt; 0.75; otherwise lowBound
	/// becomes 0.75 and the second wins when chance &gt; 0. A chance of exactly 0 matches no entry
	/// and ends in the null return below.
	/// </summary>
	public Sound GetSound(SoundAssetSo soundAsset) {
		Sound tmpSound = null;
		//Fetch tmpList
		List<Sound> tmpList = soundAsset.sounds;

		//Check
		if (tmpList.Count == 0) {
			Debug.LogWarning("SoundManager - There is no Sound data in this SoundAsset! - "+soundAsset.name);
			return null;
		}
		//Optimization
		if (tmpList.Count == 1) return tmpList[0];

		//Config
		float totalWeight = 0f;
		for (int i = 0; i < tmpList.Count; i++) totalWeight += tmpList[i].weight;
		if (totalWeight == 0f) {
			Debug.LogWarning("SoundManager - There is no weight on this SoundAsset! - "+soundAsset.name);
			return null;
		}

		//Play Random based on weight
		float chance = Random.value;
		float lowBound = 1;
		for (int i = 0; i < tmpList.Count; i++) {
			float relativeWeight = tmpList[i].weight/totalWeight;
			if (chance > lowBound - relativeWeight) {
				tmpSound = tmpList[i];
				break;
			}
			lowBound -= relativeWeight;
		}
		if (tmpSound == null) {
			Debug.LogWarning("SoundManager - This sound has no clip! - "+soundAsset.name);
			return null;
		}

		//Return
		return tmpSound;
	}
}
