/*
 * Wraps the shared AudioManager so that UI events can play or stop sound effects, system sounds,
 * voices, looping sounds and BGM by name. The instance is fetched in Start, so these methods
 * depend on Start having run first. None of the Stop methods uses its filename argument.
 */
using UnityEngine;

public class CommonPlayAudio : MonoBehaviour {

	private AudioManager audioManager;
	// Use this for initialization
	void Start () {
		audioManager =  AudioManager.Instance;
	}

	public void PlaySE(string filename){
		audioManager.PlaySEStart(filename, 0);
	}

	public void PlaySysSE(string filename){
		audioManager.PlaySysSEStart(filename);
	}

	public void PlaySysSE_OK(){
		audioManager.PlaySysSEStart("sysse_ok");
	}

	public void PlaySysSE_Change(){
		audioManager.PlaySysSEStart("sysse_change");
	}

	public void PlaySysSE_Cancel(){
		audioManager.PlaySysSEStart("sysse_cancel");
	}

	public void PlayVOICE(string filename){
		audioManager.PlayVoiceStart(filename, string.Empty, 0);
	}

	public void PlayBGM(string filename){
		audioManager.PlayBGMStart(filename,false ,true,true);
	}

	public void PlayLSE(string filename){
		audioManager.PlayLSEStart(filename, 0);
	}

	public void StopSE(string filename){
		// The AudioManager stop routines are coroutines, so they run on this component and end if
		// it is destroyed.
		StartCoroutine(audioManager.StopSE(0, 0));
	}

	public void StopLSE(string filename){
		StartCoroutine(audioManager.StopLSE(0, 0));
	}

	public void StopVOICE(string filename){
		audioManager.StopVoice(0);
	}

	public void StopBGM(string filename){
		// The argument 1000 is passed as is to StopBGM.
		StartCoroutine(audioManager.StopBGM(1000));
	}
}
