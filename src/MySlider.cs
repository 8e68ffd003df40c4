using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty Start and Update leave Slider behavior unchanged.
/// </summary>
public class MySlider : Slider
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
