using UnityEngine;

/// <summary>
/// Persistent singleton that plays effects and the menu music.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager instance = null;

	public AudioSource efxSource;
	public AudioSource musicSource;
	public AudioClip menuMusic;
	public float lowPitchRange = 0.95f;
	public float highPitchRange = 1.05f;

	void Awake() {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public void PlaySingle(AudioClip clip) {
		efxSource.pitch = 1f;
		efxSource.clip = clip;
		efxSource.Play();
	}

	public void RandomizeSfx(params AudioClip[] clips) {
		efxSource.pitch = Random.Range(lowPitchRange, highPitchRange);
		efxSource.clip = clips[Random.Range(0, clips.Length)];
		efxSource.Play();
	}

	public void PlayMenuMusic() {
		// Coming back to the menu keeps the music going instead of starting it again.
		if (musicSource.isPlaying && musicSource.clip == menuMusic) {
			return;
		}
		musicSource.clip = menuMusic;
		musicSource.loop = true;
		musicSource.Play();
	}
}
