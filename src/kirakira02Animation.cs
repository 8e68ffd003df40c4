/*
 * Fades this object's Image in when it is enabled, holds it, pulses it dimmer and back, holds
 * again and fades it out, one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class kirakira02Animation : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine (AlphaAnimation ());
    }

	IEnumerator AlphaAnimation()
	{
		var image = GetComponent<Image>();
		Vector4 alpha = new Vector4 (1f, 1f, 1f, 0f);
		image.color = alpha;

		for (var i = 0; i < 10; ++ i)
		{
			alpha.w = 0.1f * i;
			image.color = alpha;
			yield return null;
		}

		alpha.w = 1.0f;
		image.color = alpha;

		for (var i = 0; i < 8; ++ i) {
			yield return null;
		}
		for (var i = 0; i < 7; ++ i)
		{
			// Seven steps take alpha from 1 down to about 0.649, then the next loop starts at 0.59
			// and rises to about 0.941 before alpha is set back to 1.
			alpha.w = 1f - 0.058571428f * i;
			image.color = alpha;
			yield return null;
		}
		for (var i = 0; i < 7; ++ i) {
			alpha.w = 0.59f + 0.058571428f * i;
			image.color = alpha;
			yield return null;
		}

		alpha.w = 1f;
		image.color = alpha;

		for (var i = 0; i < 8; ++ i) {
			yield return null;
		}
		for (var i = 0; i < 10; ++ i)
		{
			alpha.w = 1f - 0.1f * i;
			image.color = alpha;
			yield return null;
		}

		alpha.w = 0f;
		image.color = alpha;
		yield return null;
	}
}
