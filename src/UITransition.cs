/*
 * Drives a shader transition on a UI element without per-frame rendering, since Update is empty.
 * The Range setter pushes _AlphaRange and _MaskTexture into _material. The test coroutine and
 * UpdateMaskCutout blit _tex into _rendertex through _material. Each path then disables and
 * re-enables the attached Mask so its enable logic runs again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITransition : MonoBehaviour
{
    [SerializeField]
    private Material _material;

    [SerializeField]
    private RenderTexture _rendertex;
    [SerializeField]
    private Texture _tex;


    [Range(0.0f, 1.0f)]
    public float alpharange;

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
        _material.SetTexture("_MaskTex", _tex);
        _material.SetFloat("_AlphaRange", 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Waits 3 seconds, then enables the RawImage and raises _AlphaRange by 0.03 per frame.
    /// </summary>
    IEnumerator test()
    {
        float range = 0.0f;
        GetComponent<RawImage>().material.SetTexture("_MaskTex", GetComponent<RawImage>().texture);

        yield return new WaitForSeconds(3.0f);

        GetComponent<RawImage>().enabled = true;
        _material.SetTexture("_MaskTex", _tex);



        // range takes the values 0, 0.03 … 0.99, so the loop runs 34 frames and stops once range
        // reaches 1.02.
        while (range <= 1.0f)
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

    /// <summary>
    /// Applies one cutout value at once, without the per-frame stepping of test.
    /// </summary>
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
