/*
 * Cycles a UI Image through anim, wrapping after the last sprite, and calls SetNativeSize after
 * each switch.
 */
using UnityEngine;

public class AutoSpriteChengeAnimation : MonoBehaviour {

    [SerializeField]
    Sprite[] anim;
    [SerializeField]
    int[] animTimeFrame;
    
    private UnityEngine.UI.Image image;
    private int framecount;
    private int animIndex;

    // Use this for initialization
    void Start () {
        image = GetComponent<UnityEngine.UI.Image>();
        framecount = 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Each index needs an animTimeFrame entry giving Updates per sprite; with {3, 5}, the
        // Image's initial sprite shows 3 Updates, then anim[1] shows 5.
        if (animTimeFrame[animIndex] <= framecount) 
        {
            animIndex++;
            if (animIndex > anim.Length - 1) 
            {
                animIndex = 0;
            }
            image.sprite = anim[animIndex];
            image.SetNativeSize();
            framecount = 0;
        }

        framecount++;
    }
}
