using UnityEngine;

/// <summary>
/// Material and textures are Inspector-assigned public fields; this class never reads them.
/// </summary>
public class TestBlend : MonoBehaviour
{
    public Material mat;
    public Texture2D tex1;
    public Texture2D tex2;
    public Texture2D tex3;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
