/*
 * Shows one of two sprites on this object's Image according to a ConfigOnOff value of 0 or 1. With
 * isOn set, 1 shows `on`; without it the choice is inverted, so a pair of images can mark both
 * options. Awake and Start apply the current value, and Update reapplies it only when it differs
 * from the cached one. Any other value leaves the sprite as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeOnOffImage : MonoBehaviour {

	public ConfigOnOff configonoff;

	public Sprite on;
	public Sprite off;

	public bool isOn;
	private int value;
	private Image image;

	void Awake () {
		image = GetComponent<Image>();
		value = configonoff.GetValue ();

		switch(value){
		case 0:
			if(isOn){
				image.sprite = off;
			}else{
				image.sprite = on;
			}
			break;
		case 1:
			if(isOn){
				image.sprite = on;
			}else{
				image.sprite = off;
			}
			break;
		}
	}
	// Use this for initialization
	void Start () {
		value = configonoff.GetValue ();

		switch(value){
		case 0:
			if(isOn){
				image.sprite = off;
			}else{
				image.sprite = on;
			}
			break;
		case 1:
			if(isOn){
				image.sprite = on;
			}else{
				image.sprite = off;
			}
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!Config.upDateStop && value != configonoff.GetValue ()) {
			value = configonoff.GetValue ();
			switch(value){
			case 0:
				if(isOn){
					image.sprite = off;
				}else{
					image.sprite = on;
				}
				break;
			case 1:
				if(isOn){
					image.sprite = on;
				}else{
					image.sprite = off;
				}
				break;
			}
		}
	}	
}
