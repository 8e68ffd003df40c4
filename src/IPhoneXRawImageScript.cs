using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a render texture reference and has no behaviour of its own.
/// </summary>
public class IPhoneXRawImageScript : MonoBehaviour
{
    public RenderTexture iPhoneX_RT;

	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}
