/*
 * Grays a character's base and face images while another object is talking, and restores full
 * color when ADVManager.talkobjname equals this GameObject's name. isTalking makes each color
 * change happen once per switch rather than every frame. The static ChangeOff, true by default,
 * turns the whole effect off and must be false before Start for the images to be found.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalkCharaColorChange : MonoBehaviour
{
    public static bool ChangeOff = true;

    private bool isTalking = false;
    private Image baseImage;
    private Image faceImage;

    private Color talkingColor;
    private Color grayColor;

    // Start is called before the first frame update
    void Start()
    {
        if (ChangeOff)
            return;
        baseImage = transform.Find("base").GetComponent<Image>();
        // Expects a child "base" with an Image; a missing "face" child under it throws here
        // instead of leaving faceImage null.
        faceImage = transform.Find("base").transform.Find("face").GetComponent<Image>();
        grayColor = new Color(0.5f, 0.5f, 0.5f);
        talkingColor = new Color(1f, 1f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (ChangeOff)
            return;
        if (name == ADVManager.talkobjname && !isTalking)
        {
            baseImage.color = talkingColor;
            if (faceImage != null)
            {
                faceImage.color = talkingColor;
            }
            isTalking = true;
        }

        if (name != ADVManager.talkobjname && isTalking)
        {
            baseImage.color = grayColor;
            if (faceImage != null)
            {
                faceImage.color = grayColor;
            }
            isTalking = false;
        }
    }
}
