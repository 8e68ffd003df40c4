/*
 * Sets the Image to sprites[ADVManager.date_month] on Awake and on each OnEnable, so the array
 * must cover every month value used.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateCutIn_Month : MonoBehaviour
{
    private Image image;

    [SerializeField] private Sprite[] sprites;

    void Awake()
    {
        image = GetComponent<Image>();
        image.sprite = sprites[ADVManager.date_month];
    }

    void OnEnable()
    {
        image.sprite = sprites[ADVManager.date_month];
    }
}
