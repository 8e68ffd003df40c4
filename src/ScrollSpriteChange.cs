/*
 * Turns an Image into a carousel that changes sprite on a horizontal drag, a button call or a
 * frame timer. A change can use a slide-and-fade animation and can spawn an effect. The changed
 * flag allows one change per drag and blocks timer and button changes while it is set. The
 * animated flag blocks any new change until the animation finishes. As a banner, a click that did
 * not come with a drag change stores jump and character IDs in NBPTMainSystem, then loads the
 * scene in the matching changeScenes entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSpriteChange : MonoBehaviour,IEndDragHandler, IDragHandler , IPointerClickHandler {

	public bool slideAnimation;

	[SerializeField]
	private int animationframe = 30;

	[SerializeField]
	private Image targetImage;

	[SerializeField]
	private Sprite[] sprites;

	/// <summary>
	/// Horizontal pointer travel needed before a drag counts as a swipe.
	/// </summary>
	[SerializeField]
	private int changeDiff = 10;

	[SerializeField]
	private bool setNativeSize;

	[SerializeField]
	private bool autoChange;

	/// <summary>
	/// Idle frames Update counts before it advances to the next sprite on its own.
	/// </summary>
	[SerializeField]
	private int autoChangeFrame = 120;

	[SerializeField]
	private GameObject EffectPrefab;

	[SerializeField]
	private GameObject TargetEffectView;

	[SerializeField]
	private bool showEffect;

	[SerializeField]
	private bool isBanner;

	/// <summary>
	/// Set when a change starts. It is cleared on drag end, or when a timer or button change
	/// finishes.
	/// </summary>
	bool changed;
	bool animated;
	/// <summary>
	/// Marks a timer or button change; no drag end follows these, so their own finish must clear
	/// changed.
	/// </summary>
	bool autoChangeStart;
	int spritesNo;
	int frame;

    public ChangeSceneAsync changeSceneAsync;
    /// <summary>
    /// Parallel to sprites: entry i is the jump target for sprite i.
    /// </summary>
    private string[] changeScenes;

    void Start () {
		targetImage.sprite = sprites [spritesNo];
		targetImage.SetNativeSize ();
	}

	public void OnDrag(PointerEventData data){

		if (!changed && !animated) {
            // Dragging left by more than changeDiff moves to the next sprite; dragging right moves
            // to the previous one.
            if (data.pressPosition.x - data.position.x > changeDiff ) {

				changed = true;
				if (slideAnimation) {

					animated = true;
					StartCoroutine (SpriteChangeAnimation (1));

				} else {
					SpriteChange (1);	
				}

			}  else if (data.pressPosition.x - data.position.x < -changeDiff ) {

				changed = true;
				if (slideAnimation) {

					animated = true;
					StartCoroutine (SpriteChangeAnimation (-1));

				} else {
					SpriteChange (-1);
				}
			}
		}
	}

	public void OnEndDrag(PointerEventData data){
		changed = false;
	}

	public void OnPointerClick(PointerEventData pointerEventData)
	{
		// Clicks are ignored while a swipe change is in effect.
		if (isBanner &&  !changed)
		{
			BannerClick();
		}
	}

	public void Update () {
		
		if(autoChange){

			// A change fires after autoChangeFrame idle frames. Any change or animation resets the
			// count, so the timer restarts after each swipe.
			if(frame >= autoChangeFrame){

				if(!changed && !animated){
					changed = true;
					autoChangeStart = true;
					if (slideAnimation) {

						animated = true;
						StartCoroutine (SpriteChangeAnimation (1));
				        
					} else {
						// Without animation the change is instant, so both flags are released at
						// once.
						SpriteChange (1);	
                        changed = false;
					    autoChangeStart = false;
                    }
				}

				frame = 0;
			}else{
				if(!changed && !animated){
					frame++;
				}else{
					frame = 0;
				}
			}
		}
	}

	void SpriteChange(int add){

		spritesNo += add;

		// Wraps both ways: past the last sprite returns to 0, and before the first goes to the
		// last.
		if (spritesNo >= sprites.Length) {
			spritesNo = 0;
		} else if (spritesNo < 0) {
			spritesNo = sprites.Length -1;
		}
		targetImage.sprite = sprites [spritesNo];

		if (setNativeSize) {
			targetImage.SetNativeSize ();
		}
		if (showEffect) {
			// The effect is parented to TargetEffectView with its local position kept, then
			// removed after one second.
			GameObject effect = Instantiate (EffectPrefab, new Vector3 (0, 0, 0), this.transform.rotation)as GameObject;
			effect.name = "Effect";
			effect.transform.SetParent(TargetEffectView.transform,false);
            StartCoroutine(DestroyEffect(effect));
		}
	}

	public void SpriteChangeButton(int add){
		if(!changed && !animated){
			changed = true;
			autoChangeStart = true;
			if (slideAnimation) {

				animated = true;
				StartCoroutine (SpriteChangeAnimation (add));

			} else {
				SpriteChange (add);	
				changed = false;
				autoChangeStart = false;
			}
		}
	}

    private IEnumerator DestroyEffect(GameObject obj)
    {
        // Waits in real time, so the effect is still removed when the time scale is 0.
        yield return new WaitForSecondsRealtime(1f);

        Destroy(obj);
    }

	IEnumerator SpriteChangeAnimation(int add){
		Vector2 baseX = targetImage.gameObject.transform.localPosition;

		// Visible width is sizeDelta times the local x-scale, truncated to an int.
		int width = (int)(targetImage.gameObject.GetComponent <RectTransform > ().sizeDelta.x * targetImage.gameObject.GetComponent <RectTransform >().transform.localScale.x);
		int frame = animationframe / 2;

		int move = 0;
		if(add>0){
			move = 1;
		}else{
			move = -1;
		}

		for (int i = 0; i < frame; i++) {

			// Steps use integer division. A width of 300 and an animationframe of 30 give frame 15
			// and a step of 150/15 = 10, so the image moves 10 units a frame while fading out over
			// 15 frames.
			targetImage.gameObject.transform.SetLocalPositionX (baseX.x - (width / 2 / frame) * i * move);
			targetImage.color = new Color (targetImage.color.r, targetImage.color.g, targetImage.color.b, 1 - ((1f / frame) * i));
			yield return null;
		}

		// Snaps to exactly half a width away and fully transparent, because the integer steps can
		// fall short of that point.
		targetImage.gameObject.transform.SetLocalPositionX (baseX.x - (width / 2) * move);
		targetImage.color = new Color (targetImage.color.r,targetImage.color.g,targetImage.color.b, 0);

		SpriteChange (add);

		for (int i = 0; i <= frame; i++) {

			// The new sprite enters from the opposite side, half a width beyond baseX, and slides
			// back while fading in.
			targetImage.gameObject.transform.SetLocalPositionX (baseX.x + (width/2) * move - width/2/frame*i*move);
			targetImage.color = new Color (targetImage.color.r,targetImage.color.g,targetImage.color.b, (1f / frame) * i);
			yield return null;
		}

		targetImage.gameObject.transform.SetLocalPositionX (baseX.x);
		targetImage.color = new Color (targetImage.color.r,targetImage.color.g,targetImage.color.b, 1);

		animated = false;

		// Only timer and button changes release changed here; drag changes wait for OnEndDrag.
		if(autoChangeStart){
			changed = false;
			autoChangeStart = false;
		}
	}

	public void BannerClick()
	{
		AudioManager.Instance.PlaySysSEStart("sysse_ok");
        // Target format is scene/jumpID/charaIDs; for example "Gacha/7/a,b" loads Gacha with jump
        // ID 7.
        string[] str1 = changeScenes[spritesNo].Split('/');
        if(str1.Length > 1)
        {
            if (str1.Length >= 2)
            {
                NBPTMainSystem.bannerJumpID = str1[1];
            }
            if (str1.Length >= 3)
            {
                string[] charaIDs = str1[2].Split(',');
                // With several IDs, the first is the default, replaced by the selected character's
                // ID if it is in the list.
                if (charaIDs.Length > 1)
                {
                    NBPTMainSystem.bannerJumpCharaID = charaIDs[0];
                    for (int j = 0; j < charaIDs.Length; j++)
                    {
                        if(charaIDs[j] == NBPTMainSystem.characterGet.characters[NBPTMainSystem.selectCharaNumber].characterID)
                        {
                            NBPTMainSystem.bannerJumpCharaID = charaIDs[j];
                            break;
                        }
                    }
                }
                else
                {
                    NBPTMainSystem.bannerJumpCharaID = charaIDs[0];
                }
            }
        }

        changeSceneAsync.LoadSceneAsync(str1[0]);
    }

    public void SetSprites(Sprite[] _sprites)
    {
        sprites = _sprites;
        // spritesNo is kept as it was, so it must be below the new array's length.
        targetImage.sprite = sprites[spritesNo];
        targetImage.SetNativeSize();
    }

    public void SetChangeSceneList(string[] strArray)
    {
        changeScenes = strArray;
    }
}
