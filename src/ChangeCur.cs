/*
 * Moves one visible cursor object through a vertical list of entries, driven by axis and D-pad
 * input, and wraps around at both ends. When the focus changes it plays a select sound and swaps
 * the on and off text objects of the old and new entries. When a description Image is set, it also
 * shows that entry's sprite. Focus can be copied from another ChangeCur on wake and on enable, so
 * two menus can keep the same position. Input is read only after `wait` frames have passed since
 * the last movement, which paces repeated moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCur : MonoBehaviour {

	private AudioManager audiomanager;
	public GameObject[] _curobject;
	public GameObject[] _onText;
	public GameObject[] _offText;
	public Image setumei_mage;
	public Sprite[] setumei_image_sprites;
	public int firstfocus;
	private int focus;
	private int prev_focus;
	/// <summary>
	/// time counts frames since the last input; wait is how many frames must pass before input is
	/// read again, set to 10 on enable.
	/// </summary>
	private int time , wait;
	public bool inheritance;
	public ChangeCur inheritanceChangeCur;

	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";

	void Awake(){
		audiomanager =  AudioManager.Instance;
		if (inheritance) {
			focus = inheritanceChangeCur.focus;
		} 
		// Without inheritance a freshly created cursor starts at firstfocus; with inheritance
		// firstfocus is used only when the inherited focus is negative.
		if (!inheritance || focus < 0) focus = firstfocus;
		prev_focus = focus;
		
		foreach(GameObject cur in _curobject){
			cur.SetActive(false);
		}
		
		// _curobject must be non-empty and focus must lie inside it, or this indexing throws.
		_curobject[focus].SetActive(true);
	}
	void OnEnable(){
		if (inheritance) {
			focus = inheritanceChangeCur.focus;
		}
		if (focus < 0) focus = firstfocus;
		prev_focus = focus;
		
		foreach(GameObject cur in _curobject){
			cur.SetActive(false);
		}
		
		_curobject[focus].SetActive(true);
		time = 0;
		wait = 10;
	}
	
	void Update(){
		if (!Config.upDateStop && time >= wait) {
			Vector2 axis = Vector2.zero;
			axis.x = Input.GetAxisRaw(m_HorizontalAxis);
			axis.y = Input.GetAxisRaw(m_VerticalAxis);
			if(Input.GetButton("Dleft")){
				axis.x = -1;
			}
			if(Input.GetButton("Dup")){
				axis.y = 1;
			}
			if(Input.GetButton("Dright")){
				axis.x = 1;
			}
			if(Input.GetButton("Ddown")){
				axis.y = -1;
			}
			if(Input.GetButtonDown(m_HorizontalAxis)){
				if(axis.x<0){
					axis.x = -1;
				}
				if(axis.x>0){
					axis.x = 1;
				}
			}
			if(Input.GetButtonDown(m_VerticalAxis)){
				if(axis.y<0){
					axis.y = -1;
				}
				if(axis.y>0){
					axis.y = 1;
				}
			}

			// Only the vertical axis moves focus; up (y = 1) lowers the index, so element 0 is the
			// top entry, while horizontal input only restarts the timer.
			focus -= (int)axis.y;
			
			// With 4 entries, moving down from index 3 gives 4, which wraps to 0; moving up from 0
			// gives -1, which wraps to 3.
			if(focus >= _curobject.Length){
				focus = 0;
			}
			if(focus <0){
				focus = _curobject.Length - 1;
			}
			
			if(focus != prev_focus){
				StartCoroutine (audiomanager.PlaySysSE("sysse_select"));
				_curobject[prev_focus].SetActive(false);
				// The text arrays are indexed with the same focus values as _curobject, so when
				// non-empty they need at least as many entries.
				if(_onText.Length>0){
					_onText[prev_focus].SetActive(false);
					_offText[prev_focus].SetActive(true);
				}
				prev_focus = focus;
				_curobject[focus].SetActive(true);
				if(_onText.Length>0){
					_onText[focus].SetActive(true);
					_offText[focus].SetActive(false);
				}
				if(setumei_mage != null){
					setumei_mage.sprite = setumei_image_sprites[focus];
					setumei_mage.SetNativeSize();
				}
			}
			// Any nonzero input sets time back to 0, so a held direction moves focus once every
			// `wait` frames.
			if(axis.x != 0 || axis.y != 0){
				time = 0;
			}
		}
		// Counting continues while updates are stopped, so input is accepted at once when they
		// resume.
		time ++;
	}

	public int GetFocus(){
		return focus;
	}
}
