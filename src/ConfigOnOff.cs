/*
 * A two-state config switch that holds 0 or 1. It is bound to a mixer group's volume (silent or
 * full), ADVManager.forceskip or PlayerFaceConfig.faceON. The value is reloaded from that source
 * on Awake, on OnEnable and while Config.initConfig is set. Horizontal input from
 * MyButtonSliderEvent flips it, writes it back, raises Config.changeParam and plays the OK sound.
 * ChangeOnOffImage reads the state through GetValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigOnOff : MonoBehaviour {

	private AudioManager audiomanager;

	public MyButtonSliderEvent mybutontslider;
	public bool isVoice;
	public string VoiceGroup;

	public bool isSkipMode;
	public bool isFaceWindow;
	public GameObject on;
	public GameObject off;

	[Range(0,1)]
	public int value;

	private int time , wait;

	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";

	void Awake () {
		audiomanager =  AudioManager.Instance;
		if(isVoice){
			float vol;
			AudioManager.Mixer.GetFloat(VoiceGroup+"Volume", out vol);
			// Casting to int truncates the gain, so a level of 0 dB or louder reads as 1 and any
			// quieter level reads as 0.
			value = (int)Mathf.Pow(10, vol / 20);
		}else if(isSkipMode){
			if(ADVManager.forceskip){
				value = 1;
			}else{
				value = 0;
			}
		}else if(isFaceWindow){
			if(PlayerFaceConfig.faceON){
				value = 1;
			}else{
				value = 0;
			}
		}
	}

	void OnEnable(){
		if(isVoice){
			float vol;
			AudioManager.Mixer.GetFloat(VoiceGroup+"Volume", out vol);
			value = (int)Mathf.Pow(10, vol / 20);
		}else if(isSkipMode){
			if(ADVManager.forceskip){
				value = 1;
			}else{
				value = 0;
			}
		}else if(isFaceWindow){
			if(PlayerFaceConfig.faceON){
				value = 1;
			}else{
				value = 0;
			}
		}
	}

	// Use this for initialization
	void Start () {
		time = 0;
		wait = 5;
	}
	
	// Update is called once per frame
	void Update () {
		if(Config.initConfig){
			Init();
		}
		if (!Config.upDateStop) {
			Active();
		}
	}

	void FixedUpdate(){
		if(Config.initConfig){
			Init();
		}
	}

	private void Init(){
		if(isVoice){
			float vol;
			AudioManager.Mixer.GetFloat(VoiceGroup+"Volume", out vol);
			value = (int)Mathf.Pow(10, vol / 20);
		}else if(isSkipMode){
			if(ADVManager.forceskip){
				value = 1;
			}else{
				value = 0;
			}
		}else if(isFaceWindow){
			if(PlayerFaceConfig.faceON){
				value = 1;
			}else{
				value = 0;
			}
		}
	}

	void Active(){
		Vector2 axis = mybutontslider.GetMove();
		if (axis.x != 0) {
			// Left (x = -1) adds 1 and right subtracts 1; from 0, right gives -1, which is clamped
			// back to 0 with no write-back or sound.
			value -= (int)axis.x;
			if(value > 1) value = 1;
			else if(value<0) value = 0;
			else{
				Config.changeParam = true;
				if(isVoice){
					VoiceUpDate();
				}else if(isSkipMode){
					SkipModeUpDate();
				}else if(isFaceWindow){
					FaceWindowUpDate();
				}
				StartCoroutine (audiomanager.PlaySysSE("sysse_ok"));
				
			}
			time = 0;
		}
		time ++;
	}

	private void VoiceUpDate(){
		// 0 is raised to 0.0001, which gives -80 dB, while 1 gives 0 dB.
		float v = Mathf.Clamp(value, 0.0001f, 1f);
		float decibel = 20f * Mathf.Log10(v);
		AudioManager.Mixer.SetFloat(VoiceGroup+"Volume", Mathf.Clamp(decibel, -80f, 0f));
	}

	private void SkipModeUpDate(){
		if(value == 0){
			ADVManager.forceskip = false;
		}else{
			ADVManager.forceskip = true;
		}
	}

	private void FaceWindowUpDate(){
		if(value == 0){
			PlayerFaceConfig.faceON = false;
		}else{
			PlayerFaceConfig.faceON = true;
		}
	}

	public int GetValue(){
		return value;
	}
}
