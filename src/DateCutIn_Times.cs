/*
 * Same pattern for the time of day: the Image shows sprites[ADVManager.date_time], set on Awake
 * and refreshed on each OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateCutIn_Times : MonoBehaviour
{
    private Image image;
    [SerializeField] private Sprite[] sprites;

    // Use this for initialization
    void Awake()
    {
        image = GetComponent<Image>();
        image.sprite = sprites[ADVManager.date_time];
    }

    void OnEnable()
    {
        image.sprite = sprites[ADVManager.date_time];
    }
}
