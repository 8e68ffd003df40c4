/*
 * Draws a horizontal bar whose width shows one config value. The value is a mixer volume (VOICE,
 * BGM or SE) or an ADVManager text setting, picked by the first flag set. Volumes are read from
 * the mixer in decibels and turned into linear gain. Left and right input from MyButtonSliderEvent
 * steps the value by a fifth of max and writes it back, as decibels to the mixer or directly to
 * ADVManager. On every frame that is not paused, the width is recomputed from the stored full
 * width, and while Config.initConfig is set the value is reloaded from its source.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigBar : MonoBehaviour {

	private AudioManager audiomanager;

	/// <summary>
	/// The full width is captured in Awake before the first resize; every later width is scaled
	/// from it.
	/// </summary>
	private int Width;
	private RectTransform rt;
	
	public MyButtonSliderEvent mybutontslider;
	[Range(0,1)]
	public float value;
	public bool voice,bgm,se;
	public bool messageSpeed;
	public bool messageTransparent;
	public bool autoSpeed;
	public bool skipSpeed;
	private int time , wait;
	/// <summary>
	/// max is the value that fills the bar: AudioManager's maximum for BGM and SE, and 1 for the
	/// others.
	/// </summary>
	private float max = 1f;

	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";

	void Awake () {
		audiomanager =  AudioManager.Instance;
		rt = GetComponent<RectTransform>();
		Width = (int)rt.sizeDelta.x;
		time = 0;
		wait = 5;
		if(voice){
			max = 1f;
			AudioManager.Mixer.GetFloat("VOICEVolume", out value);
			// Converts decibels to gain: 0 dB gives 1, -20 dB gives 0.1, -80 dB gives 0.0001.
			value = Mathf.Pow(10, value / 20);
		}else if(bgm){
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat("BGMVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(se){
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat("SEVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(messageSpeed){
			max = 1f;
			value = ADVManager.messageSpeed;
		}else if(messageTransparent){
			max = 1f;
			value = ADVManager.messageTransparent;
		}else if(autoSpeed){
			max = 1f;
			value = ADVManager.autoSpeed;
		}else if(skipSpeed){
			max = 1f;
			value = ADVManager.skipSpeed;
		}
		// With Width 300, value 0.5 and max 1 the bar is 151 wide; the +1 keeps it at least 1 wide
		// at value 0.
		rt.sizeDelta = new Vector2((int)(Width*(value/max))+1,rt.sizeDelta.y);
	}

	void OnEnable(){
		time = 0;
		wait = 5;
		if(voice){
			max = 1f;
			AudioManager.Mixer.GetFloat("VOICEVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(bgm){
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat("BGMVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(se){
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat("SEVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(messageSpeed){
			max = 1f;
			value = ADVManager.messageSpeed;
		}else if(messageTransparent){
			max = 1f;
			value = ADVManager.messageTransparent;
		}else if(autoSpeed){
			max = 1f;
			value = ADVManager.autoSpeed;
		}else if(skipSpeed){
			max = 1f;
			value = ADVManager.skipSpeed;
		}
		rt.sizeDelta = new Vector2((int)(Width*(value/max))+1,rt.sizeDelta.y);
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Config.initConfig){
			Init();
		}
		if (!Config.upDateStop) {
			Active();
			rt.sizeDelta = new Vector2((int)(Width*(value/max))+1,rt.sizeDelta.y);
		}
	}

	void FixedUpdate(){
		if(Config.initConfig){
			Init();
		}
	}

	private void Init(){
		if(voice){
			AudioManager.Mixer.GetFloat("VOICEVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(bgm){
			AudioManager.Mixer.GetFloat("BGMVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}else if(se){
			AudioManager.Mixer.GetFloat("SEVolume", out value);
			value = Mathf.Pow(10, value / 20);
		}

		if(messageSpeed){
			value = ADVManager.messageSpeed;
		}else if(messageTransparent){
			value = ADVManager.messageTransparent;
		}else if(autoSpeed){
			value = ADVManager.autoSpeed;
		}else if(skipSpeed){
			value = ADVManager.skipSpeed;
		}
	}

	private void SoundConfigUpDate(){
		if(voice){
			float v = Mathf.Clamp(value, 0.0001f, 1f);
			// Gain goes back to decibels; the 0.0001 floor gives -80 dB, and 0.5 gives about -6
			// dB.
			float decibel = 20f * Mathf.Log10(v);
			AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(decibel, -80f, 0f));
		}else if(bgm){
			float v = Mathf.Clamp(value, 0.0001f, AudioManager.bgmMaxVol);
			float decibel = 20f * Mathf.Log10(v);
			AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(decibel, -80f, 0f));
		}else if(se){
			float v = Mathf.Clamp(value, 0.0001f, AudioManager.seMaxVol);
			float decibel = 20f * Mathf.Log10(v);
			AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(decibel, -80f, 0f));
		}
	}

	private void ADVConfigUpDate(){
		if(messageSpeed){
			ADVManager.messageSpeed = value;
		}else if(messageTransparent){
			ADVManager.messageTransparent = value;
		}else if(autoSpeed){
			ADVManager.autoSpeed = value;
		}else if(skipSpeed){
			ADVManager.skipSpeed = value;
		}
	}

	void Active(){
		Vector2 axis = mybutontslider.GetMove();
		if (axis.x != 0) {

			bool move =false;
			// move decides only whether the select sound plays: the value must not already sit at
			// the limit it is pushed against, and its string must not be in exponent form such as
			// 1E-05.
			if(value > 0f && value < max && value.ToString().IndexOf("E") == -1)
				move = true;
			else if(value <= 0f && axis.x > 0f && value.ToString().IndexOf("E") == -1)
				move = true;
			else if(value >= max && axis.x < 0f && value.ToString().IndexOf("E") == -1)
				move = true;
			
			float prev = value;
			// Each step is a fifth of max, so five steps cover the whole bar; with max 1, value
			// 0.5 and right input the result is 0.7.
			value += axis.x * 0.2f * max;
			if(value >= max){
				value = max;
			}else if(value <= 0f || value.ToString().IndexOf("E") != -1){
				value = 0f;
			}

			// changeParam is raised only when the value really moved, not when it was pushed
			// against a limit.
			if(prev != value){
				Config.changeParam = true;
			}

			if(move){
				StartCoroutine (audiomanager.PlaySysSE("sysse_select"));
			}
			time = 0;
			// The sound flags are checked first, so a bar with both a sound flag and an ADV flag
			// writes only to the mixer.
			if(bgm || voice || se){
				SoundConfigUpDate();
			}else if(messageSpeed || messageTransparent || autoSpeed || skipSpeed){
				ADVConfigUpDate();
			}
		}
		time ++;
	}
}
