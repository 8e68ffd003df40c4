/*
 * Runs a masked screen transition on this Graphic's material by loading a mask texture from
 * Resources and raising _AlphaRange from 0 past 1. AlphaTransition receives the render texture
 * used as the previous image. SetPrevRenderTexture points the camera at _PrevRT for one frame and
 * then returns it to _MainRT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Transition : Graphic
{
    public Texture2D _tex;
    [Range (0, 1)]
    public float alpharange;

    public Camera _MainCamera;
    public RenderTexture _MainRT, _PrevRT;

    public RenderTexture _MainRT_iPhoneX, _PrevRT_iPhoneX;

    public Material AlphaTransition;

    private Color _color;
    private bool debug;

    void Start()
    {
        _color = new Color(0, 0, 0, 1);
        material.SetFloat("_AlphaRange", 0);

        AlphaTransition.SetTexture("_PrevTex", _MainRT);
    }

    void Update()
    {
    }

    IEnumerator test()
    {
        float i = 0;
        yield return new WaitForSeconds(3);
        material.SetTexture("_MaskTex", _tex);
        while (true)
        {
            material.SetFloat("_AlphaRange", i);
            material.SetColor("_Color", _color);

            i += 0.03f;
            alpharange = i;
            if (i > 1)
                break;
            yield return null;
        }
    }

    public IEnumerator StartTransition(string file, Color matcolor, int time = 0)
    {
        AlphaTransition.SetTexture("_PrevTex", _PrevRT);
        float mtime = 0;
        Texture2D _tex = null;

        // Resources.Load gives null if the asset is missing or is not a Texture2D; yielding the
        // assigned value waits one frame.
        yield return _tex = Resources.Load(file) as Texture2D;
        material.SetTexture("_MaskTex", _tex);

        // With no duration, the mask and colour are applied at range 0 and both textures stay set.
        if (time <= 0)
        {
            material.SetFloat("_AlphaRange", 0);
            material.SetColor("_Color", matcolor);
            alpharange = 0;
            mtime = 0;
        }
        else
        {
            while (true)
            {
                // Skipping jumps to 1, which the step then pushes past 1, so the transition ends
                // on that same frame.
                if (ADVManager.skip || ADVManager.skipToPoint)
                {
                    mtime = 1f;
                }

                material.SetFloat("_AlphaRange", mtime);
                material.SetColor("_Color", matcolor);
                // The step per frame is 1 over the frame count of time milliseconds. At a target
                // of 60 fps and time 500 it is 1/30, so about 31 frames pass before mtime exceeds
                // 1.
                mtime += 1.0f / (Application.targetFrameRate * (time / 1000f));
                alpharange = mtime;

                if (mtime > 1)
                {
                    // Clearing both textures ends the effect once the range passes 1.
                    AlphaTransition.SetTexture("_PrevTex", null);
                    material.SetTexture("_MaskTex", null);
                    break;
                }
                yield return null;
            }
        }
    }

    public IEnumerator SetPrevRenderTexture()
    {
        _MainCamera.targetTexture = _PrevRT;
        yield return null;
        _MainCamera.targetTexture = _MainRT;
    }
}
