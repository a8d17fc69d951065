using UnityEngine;

/// <summary>
/// Plays the music and the sound effects. The scene's one SoundManager sets Instance and is kept
/// across scenes; its clips are set in the scene.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager Instance;

	public AudioClip[] bgmClips;	//BGM
	public AudioClip[] seClips;		//効果音

	private AudioSource bgmSource;
	private AudioSource seSource;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (gameObject);
		bgmSource = gameObject.AddComponent<AudioSource> ();
		seSource = gameObject.AddComponent<AudioSource> ();
	}

	//BGMはループ
	public void PlayBGM(int i){
		bgmSource.clip = bgmClips [i];
		bgmSource.loop = true;
		bgmSource.Play ();
	}

	public void StopBGM(){
		bgmSource.Stop ();
	}

	//効果音はBGMに重ねる
	public void PlaySE(int i){
		seSource.PlayOneShot (seClips [i]);
	}
}
