/*
 * Runs a shader-based transition on a UI element. Each frame, Update re-renders _rendertex through
 * _material and feeds the previous result back in as _BlendTex. The Range setter, the test
 * coroutine and UpdateMaskCutout write _AlphaRange and a mask texture into that same material.
 * After each change, the Mask on this object is disabled and re-enabled so its enable logic runs
 * again, so a Mask component must be present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestTransition : MonoBehaviour
{
    [SerializeField]
    private Material _material;
    [SerializeField]
    private Material _testmaterial;

    [SerializeField]
    private RenderTexture _rendertex;
    [SerializeField]
    private Texture _tex;

    [SerializeField]
    private Canvas _canvas;


    [Range(0.0f, 1.0f)]
    public float alpharange;

    /// <summary>
    /// Writes through this setter keep the alpharange field and the shader's _AlphaRange equal;
    /// assigning alpharange directly only changes the field.
    /// </summary>
    public float Range
    {
        get { return alpharange; }
        set
        {
            alpharange = value;
            _material.SetFloat("_AlphaRange", alpharange);

            
            _material.SetTexture("_MaskTexture", _tex);

            Mask m = GetComponent<Mask>();
            m.enabled = false;
            m.enabled = true;

        }
    }

    // Use this for initialization
    void Start()
    {
        // _AlphaRange starts at 0, so the effect begins from its start value.
        _material.SetTexture("_MaskTex", _tex);
        _material.SetFloat("_AlphaRange", 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // From here on _tex and _rendertex are the same render texture, so the Blit reads from a
        // temporary copy of it.
        _tex = _rendertex;
        // The same descriptor gives a temporary with matching size and format; it is released at
        // the end of this method.
        RenderTexture src = RenderTexture.GetTemporary(_rendertex.descriptor);
        Graphics.Blit(_rendertex, src);
        _material.SetTexture("_BlendTex", src);

        Graphics.Blit(src, _rendertex, _material);
        // Points _BlendTex back at _tex before the temporary is released, so the material keeps no
        // reference to a released texture.
        _material.SetTexture("_BlendTex", _tex);
        RenderTexture.ReleaseTemporary(src);
        Mask m = GetComponent<Mask>();
        m.enabled = false;
        m.enabled = true;

    }
    IEnumerator test()
    {
        float range = 0.0f;
        GetComponent<RawImage>().material.SetTexture("_MaskTex", GetComponent<RawImage>().texture);

        yield return new WaitForSeconds(3.0f);
        
        GetComponent<RawImage>().enabled = true;
        _material.SetTexture("_MaskTex", _tex);
        


        while (range <=1.0f)
        {
            _material.SetFloat("_AlphaRange", range);

            Graphics.Blit(_tex, _rendertex, _material);
            Mask m = GetComponent<Mask>();
            m.enabled = false;
            m.enabled = true;
            range += 0.03f;
            alpharange = range;
            yield return null;
        }
    }

    private void UpdateMaskCutout(float range)
    {
        _material.SetFloat("_AlphaRange", range);

        _material.SetTexture("_MaskTexture", _tex);

        Graphics.Blit(_tex, _rendertex, _material);
        Mask m = GetComponent<Mask>();
        m.enabled = false;
        m.enabled = true;
    }
}
