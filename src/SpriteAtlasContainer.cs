using UnityEngine;

/// <summary>
/// Holds no fields or logic, so any role it has comes from being attached to a GameObject.
/// </summary>
public class SpriteAtlasContainer : MonoBehaviour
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
