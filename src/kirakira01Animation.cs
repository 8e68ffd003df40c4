/*
 * Plays a one-shot sparkle effect each time the object is enabled. Three coroutines, started
 * together, rotate the object, move it upward and fade its Image in and out, each advancing one
 * step per frame independently of the others.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class kirakira01Animation : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(Animation());
        StartCoroutine (Animation_02());
		StartCoroutine (AlphaAnimation ());
    }

    IEnumerator Animation()
    {
        for (var i = 0; i < 16; ++ i)
        {
            // Sixteen steps of -11.25 degrees reach -168.75, and the line after the loop lands
            // exactly on -180.
            gameObject.transform.SetLocalEulerAnglesZ (0 - 11.25f * i);
            yield return null;
        }

        gameObject.transform.SetLocalEulerAnglesZ (-180);

        for (var i = 0; i < 34; ++ i) {
            // 34 steps of about 5.294 degrees cover the second 180 degrees, ending near -354.7
            // before -360 is set.
            gameObject.transform.SetLocalEulerAnglesZ (-180f - (5.2941175f) * i);
            yield return null;
        }

        gameObject.transform.SetLocalEulerAnglesZ (-360);
        yield return null;
    }

    IEnumerator Animation_02()
    {
        for (var i = 0; i < 15; ++ i)
        {
            gameObject.transform.SetLocalPositionY(-100f + (100f/15) * i);
            yield return null;
        }
        for (var i = 0; i < 55; ++ i)
        {
            // This leg restarts at 0 rather than continuing from about -6.67, then climbs to about
            // 196.4 before the final 200.
            gameObject.transform.SetLocalPositionY((200f / 55) * i);
            yield return null;
        }
        gameObject.transform.SetLocalPositionY (200);
        yield return null;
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

		for (var i = 0; i < 35; ++ i) {
			yield return null;
		}
		for (var i = 0; i < 5; ++ i)
		{
			alpha.w = 1.0f - 0.2f * i;
			image.color = alpha;
			yield return null;
		}

		alpha.w = 0f;
		image.color = alpha;
		yield return null;
	}
}
