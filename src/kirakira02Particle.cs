/*
 * Spawns sparkle objects under targetLayer over a short run of frames, and each one drifts upward
 * in its own coroutine.
 */
using UnityEngine;
using System.Collections;

public class kirakira02Particle : MonoBehaviour
{
    [SerializeField] private GameObject[] Obj;
    [SerializeField] private GameObject targetLayer;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(ParticleStart());
    }

    IEnumerator ParticleStart()
    {
        yield return null;
        for (int i = 0; i <= 21; i++)
        {
            // Over 22 frames, i % 6 == 0 holds at 0, 6, 12 and 18. The int Random.Range(0, 2)
            // excludes 2, so it picks Obj[0] or Obj[1].
            if (i % 6 == 0 && Random.Range(0, 1) == 0)
            {
                GameObject obj = Instantiate(Obj[Random.Range(0, 2)], new Vector3(0, 0, 0), this.transform.rotation);
                obj.transform.SetParent(targetLayer.transform, false);
                StartCoroutine(PartlcleAnimation(obj, new Vector2(Random.Range(-80f, 80f), Random.Range(-80f, 80f)), Random.Range(0.5f, 1.5f), Random.Range(0.2f, 0.5f)));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Places obj at the random offset and scale, then adds addy to its local Y every frame. The
    /// loop never exits, so the coroutine only stops when this component's object is disabled or
    /// destroyed.
    /// </summary>
    IEnumerator PartlcleAnimation(GameObject obj, Vector2 vec2, float addy, float scale)
    {
        obj.transform.SetLocalPositionX(vec2.x);
        obj.transform.SetLocalPositionY(vec2.y);
        obj.transform.SetLocalScale(scale, scale, 1);
        obj.SetActive(true);
        while (true)
        {
            obj.transform.AddLocalPositionY(addy);
            yield return null;
        }
    }
}
