/*
 * Shows one digit of ADVManager.date_day: day_1 picks date_day % 10 and day_10 picks date_day /
 * 10. For example, day 27 gives sprites[7] and sprites[2]. The sprite is set on Awake and
 * refreshed on every OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateCutIn_Day : MonoBehaviour
{
    public bool day_1 = false;

    public bool day_10 = false;

    private Image image;

    [SerializeField] private Sprite[] sprites;

    void Awake()
    {
        image = GetComponent<Image>();
        if (day_1)
        {
            image.sprite = sprites[ADVManager.date_day %10];
        }
        else if(day_10)
        {
            image.sprite = sprites[ADVManager.date_day / 10];
        }
    }
    
    void OnEnable()
    {
        if (day_1)
        {
            image.sprite = sprites[ADVManager.date_day % 10];
        }
        else if (day_10)
        {
            image.sprite = sprites[ADVManager.date_day / 10];
        }
    }
}
