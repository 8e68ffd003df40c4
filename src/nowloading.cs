/*
 * Highlights one image at a time, moving orange to the next image every 15 frames and setting the
 * previous one back to white, wrapping to the first after the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class nowloading : MonoBehaviour
{
    [SerializeField]
    private Image[] images;

    [SerializeField]
    private Sprite white;

    [SerializeField]
    private Sprite orange;

    int framecount;
    int prevImageCur = -1;
    int nowImageCur = -1;

    // Use this for initialization
    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Frame 0 also triggers, so image 0 lights at once; images must hold at least one entry.
        if (framecount % 15 == 0)
        {
            prevImageCur = nowImageCur;
            nowImageCur++;
            if (nowImageCur >= images.Length)
            {
                nowImageCur = 0;
            }
            images[nowImageCur].sprite = orange;
          images[nowImageCur].SetNativeSize();
            if (prevImageCur != -1)
            {
                images[prevImageCur].sprite = white;
               images[prevImageCur].SetNativeSize();
            }
        }
        framecount++;
    }
}
