/*
 * Plays music, sound effects, UI sounds and voice lines through one scene-wide instance that every
 * static method reaches through `instance`. The instance must exist before any static call;
 * `exists` lets callers check first. Music runs on two sources, Primary and Secondary, whose mixer
 * volumes are set directly or faded with DOTween tweens, so menus crossfade by fading one channel
 * down while the other comes up. Effects and UI sounds are looked up by id in dictionaries built
 * in Awake, and they share one blacklist and one list of ids whose replay is blocked. FixedUpdate
 * reads the Primary music spectrum each physics step and turns detected beats into the decaying
 * `BeatTime` pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using DG.Tweening;

public class AudioManager : MonoBehaviour {

	/////////////////////////////////////////////////////////////
	// Public
	/////////////////////////////////////////////////////////////
	[Header("Audio Mixer")]
	public AudioMixer mixer;

	[Header("Audio Sources")]
	public AudioSource musicPlayer;
	/// <summary>
	/// Secondary music channel, driven by the "MusicChannel1Volume" mixer parameter; the Primary
	/// channel `musicPlayer` uses "MusicChannel0Volume".
	/// </summary>
	public AudioSource musicPlayer2;
	public AudioSource sfxPlayer;
	public AudioSource uiPlayer;
	public AudioSource voicePlayer;

	[Header("Audio Clip Data")]
	public SFXData[] SFXClips;
	public SFXData[] UIClips;
	public SFXData[] voiceClips;

	[Header("Audio Libraries")]
	public AudioLibrary voiceLibrary;

	/////////////////////////////////////////////////////////////
	// Private
	/////////////////////////////////////////////////////////////

	static AudioManager instance;
	/// <summary>
	/// Ids that are blocked from replaying until their clip length has passed. Effect and UI ids
	/// share this list, so an id used in both tables blocks both.
	/// </summary>
	List<string> currentSFXClips = new List<string>();
	List<string> SFXBlackList = new List<string>();

	// Ref to audio clips
	Dictionary<string, SFXClipData> sfxClips;
	Dictionary<string, SFXClipData> uiClips;

	[Header("Music clips")]
	public LevelMusicData[] musicData;
	public LevelMusicData resultMusic;

	public LevelMusicData introMusic;
	public LevelMusicData menuMusic;
	public LevelMusicData menuMusicTraining;
	public LevelMusicData menuMusicCareer;

	// Audio Mixer
	Tween channel0Tween;
	/// <summary>
	/// Running fade for each music channel, kept so a new fade can kill the old one before
	/// starting.
	/// </summary>
	Tween channel1Tween;
	static bool musicMuted;

	/////////////////////////////////////////////////////////////
	// Frequency refs
	/////////////////////////////////////////////////////////////
	[Header("Beat matching")]
	public int beatMatcherBand = 2;
	public int beatMatcherChannel = 0;
	public int beatMatcherHistoryLength = 8;
	public float beatThreshold = 1.6f;
	public bool visualizeBeats = false;
	BeatMatcher beatMatcher;
	static float beatTime;

	/// <summary>
	/// GetSpectrumData needs a power-of-two length between 64 and 8192; BeatMatcher is built with
	/// this length.
	/// </summary>
	float[] spectrumData = new float[2048];

	/////////////////////////////////////////////////////////////
	// MonoBehaviour Callbacks
	/////////////////////////////////////////////////////////////

	void Awake() {

		// The newest AudioManager wins: an older instance's whole GameObject is destroyed and
		// replaced.
		if (instance != this) {
			if (instance != null)
				Destroy (instance.gameObject);
			instance = this;
		}

		// Build dictionary of sfx-clip data
		sfxClips = new Dictionary<string, SFXClipData>();
		foreach(SFXData data in SFXClips){
			// Dictionary.Add throws on a duplicate id, which ends Awake before the remaining clips
			// are added.
			sfxClips.Add(data.id, data.clipData);
		}

		uiClips = new Dictionary<string, SFXClipData>();
		foreach (SFXData data in UIClips) {
			uiClips.Add(data.id, data.clipData);
		}
	}

	void Start() {
		Debug.Log ("Audio manager start!");
		// Applies the saved mute settings once the mixer and instance are ready.
		UpdateMuteValues ();
	}

	// Beat detection on the playing music
	void FixedUpdate () {
		// Analysis only runs while Primary music is audible and playing; otherwise the pulse is
		// reset to 0.
		if (!musicMuted && musicPlayer.isActiveAndEnabled && musicPlayer.isPlaying) {

			musicPlayer.GetSpectrumData (spectrumData, beatMatcherChannel, FFTWindow.BlackmanHarris);

			// Rebuilt whenever band or history length changes in the inspector, since those size
			// its history; the threshold is simply copied each step.
			if (beatMatcher == null || beatMatcher.band != beatMatcherBand || beatMatcher.historyLength != beatMatcherHistoryLength)
				beatMatcher = new BeatMatcher (beatMatcherBand, spectrumData.Length, beatMatcherHistoryLength);

			beatMatcher.beatThreshold = beatThreshold;
			beatMatcher.UpdateSpectrum (spectrumData, beatMatcherChannel);

			if (beatMatcher.Beat) {
				beatTime = 1f;
			} else {
				// Decays at 5 per second: with a 0.02 s fixed step, 1 falls by 0.1 per step and
				// reaches 0 after about ten steps (0.2 s).
				if (beatTime > 0f)
					beatTime -= Time.fixedDeltaTime * 5f;
				else
					beatTime = 0f;
			}

			if (visualizeBeats && UIManager.exists)
				UIManager.instance.hudScreen.SetVignette (new Color (255, 255, 255, beatTime), false);

		} else {
			beatTime = 0f;
		}
	} // FIXED UPDATE

	/////////////////////////////////////////////////////////////
	// Public Functions
	/////////////////////////////////////////////////////////////

	public static void PlayMusicTrack(int index, MusicChannel channel) {
		// Out-of-range indexes play nothing.
		if (instance.musicData != null && index < instance.musicData.Length)
			PlayMusicTrack (instance.musicData [index], channel);
	}

	public static void PlayMusicTrack(LevelMusicData musicData, MusicChannel channel) {
		PlayMusicTrack (musicData.clip, channel, GetRandomStartTime(musicData), 1f);
	}

	public static void PlayMusicTrack(AudioClip audioClip, MusicChannel channel, float startTime, float startVolume) {

		AudioSource audioSource = GetAudioSource(channel);

		// If the same clip is already playing, the call returns before touching time or mixer
		// volume, so the track keeps its position and current level.
		if (audioSource.isPlaying && audioSource.clip == audioClip) { // prevent clip from being played twice
			return;
		}

		audioSource.clip = audioClip;
		// Start position is in seconds, for example a value from `startPoints`.
		audioSource.time = startTime;
		audioSource.Play();

		// Init audio mixer volume here
		switch (channel) {
		case MusicChannel.Primary:
			instance.mixer.SetFloat ("MusicChannel0Volume", ConvertVolume(startVolume));
			break;
		case MusicChannel.Secondary:
			instance.mixer.SetFloat ("MusicChannel1Volume", ConvertVolume(startVolume));
			break;
		}
	}

	public static AudioSource GetAudioSource(MusicChannel channel) {
		switch (channel) {
		case MusicChannel.Primary:
			return instance.musicPlayer;
		case MusicChannel.Secondary:
			return instance.musicPlayer2;
		}
		// Fallback for any other enum value.
		return instance.musicPlayer;
	}

	public static void SetChannelVolume(MusicChannel channel, float volume) {
		SetChannelVolume (channel, volume, 0f);
	}

	public static void SetChannelVolume(MusicChannel channel, float volume, float duration) {
		switch (channel) {
		case MusicChannel.Primary:
			// A positive duration fades; zero sets the level at once.
			if (duration > 0f)
				FadeMusicVolume (0, volume, duration);
			else
				instance.mixer.SetFloat ("MusicChannel0Volume", ConvertVolume(volume));
			break;
		case MusicChannel.Secondary:
			if (duration > 0f)
				FadeMusicVolume (1, volume, duration);
			else
				instance.mixer.SetFloat ("MusicChannel1Volume", ConvertVolume(volume));
			break;
		}

		// Stop the track when silenced at once; a fade stops it when it ends.
		if (volume <= 0f && duration <= 0f) {
			GetAudioSource(channel).Stop();
		}
	}
		
	/// <summary>
	/// Picks one entry uniformly; Random.Range with int bounds excludes the maximum. With
	/// startPoints {0, 30.5, 62} it returns one of those three, and null or empty gives 0.
	/// </summary>
	public static float GetRandomStartTime(LevelMusicData musicData) {
		if (musicData.startPoints != null && musicData.startPoints.Length > 0) {
			return musicData.startPoints [Random.Range (0, musicData.startPoints.Length)];
		}
		return 0f;
	}

	public static void PlayResultScreenMusic() {
		PlayMusicTrack (instance.resultMusic, MusicChannel.Primary);
	}

	public static void PlayMenuMusic() {
		// One-second crossfade: Primary fades out and is stopped when it reaches 0, while
		// Secondary fades in.
		SetChannelVolume (MusicChannel.Primary, 0f, 1f);
		SetChannelVolume (MusicChannel.Secondary, 1f, 1f);

		// The menu track depends on whether the user holds any Tickets.
		if (Backend.Services.UserService.User.GetBalance (Backend.Currency.Tickets) > 0)
			PlayMusicTrack (instance.menuMusic, MusicChannel.Secondary);
		else
			PlayMusicTrack (instance.menuMusicTraining, MusicChannel.Secondary);
	}

	public static void PlayCareerMenuMusic() {
		SetChannelVolume (MusicChannel.Secondary, 0f, 1f);
		SetChannelVolume (MusicChannel.Primary, 1f, 1f);
		PlayMusicTrack (instance.menuMusicCareer, MusicChannel.Primary);
	}

	public static void PlayIntroMusic() {
		// Starts at volume 0 (−80 dB), then the fade below brings Primary up to full over one
		// second.
		PlayMusicTrack (instance.introMusic.clip, MusicChannel.Primary, 0f, 0f);
		SetChannelVolume (MusicChannel.Secondary, 0f, 1f);
		SetChannelVolume (MusicChannel.Primary, 1f, 1f);
	}

	/////////////////////////////////////////////////////////////
	// Sound Effects
	/////////////////////////////////////////////////////////////////

	// Plays SFX clip on it's own dedicated audio source
	public static void PlaySFXClip(string id, float volume = 1f) {
			
		// Check if we should not play this sound
		if(instance.SFXBlackList.Contains(id))
			return;
		// A clip with a positive length blocks its id from replaying until that many seconds have
		// passed.
		if(instance.currentSFXClips.Contains (id))
			return;

		SFXClipData clipData = null;

		// Check to see if the clip id is within the clip dictionary
		if(instance.sfxClips.TryGetValue(id, out clipData)){
			// Play the clip
			PlaySFXClip(clipData.clip, volume!=1f?volume:clipData.volume);

			// Add unique clips to unique clip list, being careful not to play the same sound twice
			float delay = 0f;
			// With the default length of −1 there is no block. With a length of 0.5, repeat calls
			// in the next 0.5 s are ignored.
			if (clipData.length > 0) {
				delay = clipData.length;
				instance.currentSFXClips.Add(id);
				instance.StartCoroutine(instance.ClearPlayingSFXClip(delay, id));
			}
		} else {
			Debug.LogWarning("SoundManager :: Trying to play clip : " + id + "But it's not added to SoundManager > SFXClips.");
		}
	} // PLAY

	public static void PlaySFXClip(AudioClip clip, float volume = 1f) {
		if (clip == null)
			return;
		// PlayOneShot lets effects overlap on the one source without replacing its assigned clip.
		instance.sfxPlayer.PlayOneShot(clip, volume);
	} // PLAY

	public static void PlaySFXClip(AudioClip[] clips, float volume = 1f) {
		if (clips == null || clips.Length == 0)
			return;
		PlaySFXClip (clips[Random.Range(0, clips.Length)], volume);
	}

	public static void StartSFXLoop(AudioClip clip) {
		instance.sfxPlayer.clip = clip;
		// Loop stays true after StopSFXClip, so a later SetSFXClip with autoPlay also loops.
		instance.sfxPlayer.loop = true;
		instance.sfxPlayer.Play ();
	}

	public static void StartSFXLoop(AudioClip[] clip) {
		// Only the empty case is checked here; the array itself must not be null.
		if (clip.Length == 0)
			return;
		StartSFXLoop (clip [Random.Range (0, clip.Length)]);
	}

	public static void SetSFXClip(AudioClip clip, bool autoPlay = false) {
		instance.sfxPlayer.clip = clip;
		if (autoPlay)
			instance.sfxPlayer.Play ();
	}

	public static void StopSFXClip() {
		instance.sfxPlayer.Stop ();
		instance.sfxPlayer.clip = null;
	}

	public static void UpdateMuteValues() {
		musicMuted = PlayerPrefs.GetInt ("musicMuted", 0) == 1;
		// Unmuted music sits at −10 dB and the other groups at 0 dB; muted groups go to −80 dB.
		// The saved flags count as muted only when they equal 1.
		instance.mixer.SetFloat ("MusicVolume", (PlayerPrefs.GetInt ("musicMuted", 0) != 1) ? -10 : -80f);
		instance.mixer.SetFloat ("SFXVolume", (PlayerPrefs.GetInt ("soundMuted", 0) != 1) ? 0 : -80f);
		instance.mixer.SetFloat ("UIVolume", (PlayerPrefs.GetInt ("soundMuted", 0) != 1) ? 0 : -80f);
		instance.mixer.SetFloat ("VoiceVolume", (PlayerPrefs.GetInt ("soundMuted", 0) != 1) ? 0 : -80f);
	}

	/// <summary>
	/// Runs on the instance and releases the id after the clip's length, allowing it to play again.
	/// </summary>
	IEnumerator ClearPlayingSFXClip(float delay, string id) {
		yield return new WaitForSeconds (delay);
		currentSFXClips.Remove (id);
	}

	// Prevent the audio manager from playing specific sounds
	public static void AddSfxToBlackList(string id) {
		// List.Add accepts duplicates and Remove drops one occurrence, so an id added twice must
		// be removed twice.
		instance.SFXBlackList.Add (id);
	}

	public static void RemoveSfxFromBlackList(string id) {
		instance.SFXBlackList.Remove (id);
	}

	public static void PlayUIClip(string id, float volume = 1f) {
		// Returns before the dictionary lookup, which would throw on a null key.
		if (string.IsNullOrEmpty (id))
			return;

		// Check if we should not play this sound
		if(instance.SFXBlackList.Contains(id))
			return;
		// Shares the block list with effects, so the same id used by both blocks either one.
		if(instance.currentSFXClips.Contains (id))
			return;

		SFXClipData clipData = null;

		// Check to see if the clip id is within the clip dictionary
		if(instance.uiClips.TryGetValue(id, out clipData)){
			// Play the clip
			PlayUIClip(clipData.clip, volume!=1f?volume:clipData.volume);

			// Add unique clips to unique clip list, being careful not to play the same sound twice
			float delay = 0f;
			if (clipData.length > 0) {
				delay = clipData.length;
				instance.currentSFXClips.Add(id);
				instance.StartCoroutine(instance.ClearPlayingSFXClip(delay, id));
			}
		} else {
			Debug.LogWarning("SoundManager :: Trying to play clip : " + id + "But it's not added to SoundManager > SFXClips.");
		}
	}

	public static void PlayUIClip(AudioClip[] clips, float volume = 1f) {
		if (clips == null || clips.Length == 0)
			return;
		PlayUIClip (clips [Random.Range (0, clips.Length)], volume);
	}

	public static void PlayUIClip(AudioClip clip, float volume = 1f) {
		if (clip != null)
			instance.uiPlayer.PlayOneShot (clip, volume);
	}

	public static AudioClip GetUIAudioClip(string id) {
		SFXClipData clipData = null;
		if (instance.uiClips.TryGetValue (id, out clipData)) {
			return clipData.clip;
		}
		// Unknown ids give null rather than throwing.
		return null;
	}

	/////////////////////////////////////////////////////////////
	// Audio Mixer Functions
	/////////////////////////////////////////////////////////////
	public static void FadeMusicVolume(int channel = 0, float volume = 1f, float time = 1f) {

		// Get current volume
		float currentVolume;
		// Channel numbers build the parameter names "MusicChannel0Volume" and
		// "MusicChannel1Volume".
		instance.mixer.GetFloat("MusicChannel" + channel + "Volume", out currentVolume);

		// Kill other tweens
		if (channel == 0 && instance.channel0Tween != null)
			instance.channel0Tween.Kill ();
		// The old tween is killed before the equality check, so even a call that changes nothing
		// stops a fade already running on that channel.
		if (channel == 1 && instance.channel1Tween != null)
			instance.channel1Tween.Kill ();

		// Compared in dB after conversion: asking for 1 when the level is already 0 dB does
		// nothing.
		if (currentVolume == (ConvertVolume (volume)))
			return;
		
		if (time > 0f) {
			if (channel == 0) {
				instance.channel0Tween = instance.mixer.DOSetFloat ("MusicChannel" + channel + "Volume", ConvertVolume (volume), time).SetEase(Ease.Linear)
					.OnComplete (() => {
						// Fading to zero also stops the source, so a silent track does not keep
						// running. A killed tween never reaches this callback.
						if (volume <= 0f)
							instance.musicPlayer.Stop();
					});
			} else if (channel == 1) {
				instance.channel1Tween = instance.mixer.DOSetFloat ("MusicChannel" + channel + "Volume", ConvertVolume (volume), time).SetEase(Ease.Linear)
					.OnComplete (() => {
						if (volume <= 0f)
							instance.musicPlayer2.Stop();
					});
			}
		} else {
			// With no time, the parameter is set at once for any channel number, while the fades
			// above only handle channels 0 and 1.
			instance.mixer.SetFloat ("MusicChannel" + channel + "Volume", ConvertVolume (volume));
		}
	}

	public static float ConvertVolume(float percentage) {
		// Linear map from 0–1 to dB: 0 → −80, 0.5 → −40, 1 → 0. Values above 1 give positive gain.
		return - 80f + 80f * percentage;
	}

	public static void SetLowPass(float cutOffFreq = 22000f) {
		// The default of 22000 Hz sits at the top of the audible range, so calling with no
		// argument effectively removes the low-pass.
		instance.mixer.SetFloat ("MusicCutOffFreq", cutOffFreq);
	}

	/////////////////////////////////////////////////////////////
	// Accessors
	/////////////////////////////////////////////////////////////

	public static bool exists {
		get { return instance != null; }
	}

	public static bool MusicMuted {
		get { return musicMuted; }
	}

	public static float BeatTime {
		// 1 on a detected beat, then falls back to 0; 0 whenever music is muted or not playing.
		get { return beatTime; }
	}

	/////////////////////////////////////////////////////////////
	// Voice
	/////////////////////////////////////////////////////////////////

	public static void PlayVoiceClip(AudioLibrary.Category category) {
		// A null clip from the library is ignored by the overload below.
		PlayVoiceClip (instance.voiceLibrary.GetAudioClip (category));
	}

	public static void PlayVoiceClip(AudioClip clip) {
		if (clip != null && !Defines.stealthMode) {
			// Stopping first cuts off any voice line already playing, so only one is heard.
			instance.voicePlayer.Stop ();
			instance.voicePlayer.clip = clip;
			instance.voicePlayer.Play ();
		}
	}

	/////////////////////////////////////////////////////////////
	// Custom Data Structures
	/////////////////////////////////////////////////////////////

	[System.Serializable]
	public class SFXData {
		public string id = string.Empty;
		/// <summary>
		/// Keyed by `id` in the lookup dictionaries; ids must be unique within each array.
		/// </summary>
		public SFXClipData clipData;
	}

	[System.Serializable]
	public class SFXClipData {
		public AudioClip clip;
		/// <summary>
		/// Used whenever the caller passes a volume of exactly 1.
		/// </summary>
		public float volume = 1f;
		/// <summary>
		/// Seconds to block the id from replaying; zero or less means no block.
		/// </summary>
		public float length = -1f;
	}

	public enum MusicChannel {
		Primary,
		Secondary
	}

	[System.Serializable]
	public class LevelMusicData {
		public AudioClip clip;
		public float bpm;
		/// <summary>
		/// Start offsets in seconds; one is picked at random by GetRandomStartTime.
		/// </summary>
		public float[] startPoints;
	}

} // AUDIO MANAGER
