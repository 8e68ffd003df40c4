/*
 * Each time the object is enabled, it assigns a random sprite from the array to this GameObject's
 * Image, sizes it natively, and hides the Image when the chosen entry is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoOnEnableChangeSprite : MonoBehaviour
{
    public Sprite[] sprites;
    private Image image;
        void Awake()
    {
            // Awake runs before OnEnable, so the Image is cached before the first ChangeRandom.
            image = GetComponent<Image>();
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        ChangeRandom();
    }

    public void ChangeRandom()
    {
        // The integer Range excludes its maximum, so with 3 sprites the index is 0, 1 or 2.
        int _ChangeIndex = UnityEngine.Random.Range(0, sprites.Length);
        image.sprite = sprites[_ChangeIndex];
        image.SetNativeSize();

        if(image.sprite == null)
        {
            image.enabled = false;
        }
        else
        {
            image.enabled = true;
        }
    }
}
