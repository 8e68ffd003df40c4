using UnityEngine;

/// <summary>
/// Empty component; its Start and Update bodies have no effect.
/// </summary>
public class Welletec8LYLX : MonoBehaviour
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
