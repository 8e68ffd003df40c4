/*
 * Draws a tap effect at the touch point through its own camera, reusing a ring of ten pooled
 * effect objects. A press spawns one at the prefab's scale, and while the press is held each move
 * of 2 or more pixels spawns a smaller one. The object and its camera persist across scenes.
 */
using UnityEngine;

public class TapEffect : MonoBehaviour
{
	private static TapEffect mInstance;
	public static　TapEffect Instance{
		get{
			if(mInstance==null){
				var obj = new GameObject ();
				obj.name = "TapEffect";
				obj.transform.SetLocalPositionZ (80f);
				obj.layer = 31;
				mInstance = obj.AddComponent<TapEffect> ();
				DontDestroyOnLoad (obj);
			}
			Assert.NonNull (mInstance);
			return mInstance;
		}
	}
	/// <summary>
	/// Last spawn position in screen pixels; -1 in both means no press is being tracked.
	/// </summary>
	private float SaveX = -1;
	private float SaveY = -1;

	private GameObject Effect01;
	private GameObject PutFolder;

	private Camera sspjCamera;

	private float mx;
	private float my;
	private int i;

	/// <summary>
	/// Pool size; it must not exceed the length of EffectObj, which is fixed at 10.
	/// </summary>
	private int max = 10;
	private  GameObject[] EffectObj = new GameObject[10];

	/// <summary>
	/// Next pool slot to use; after the tenth spawn it wraps to 0, so the eleventh spawn restarts
	/// the first effect.
	/// </summary>
	private int NowCount;

	void Awake ()
	{
		this.Effect01 = (GameObject)Resources.Load ("Prefab/TapEffect");
		this.PutFolder = this.gameObject;

		GameObject effectCamera = (GameObject)Resources.Load ("Prefab/TapEffectCamera");

		GameObject g = Instantiate (effectCamera, new Vector3 (0, 0, 0), this.transform.rotation);
		g.name = "TapEffectCamera";
		DontDestroyOnLoad (g);

		sspjCamera = g.GetComponent<Camera> ();

		i = 0;

		while (i < max) {
			EffectObj [i] = Instantiate (this.Effect01);
			EffectObj [i].transform.parent = this.PutFolder.transform;
			EffectObj [i].SetActive (false);
			EffectObj [i].layer = 31;
			i++;
		}
	}

	void Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
			mx = Input.mousePosition.x;
			my = Input.mousePosition.y;

			// A z of 0 projects onto the camera's own plane; only x and y are used.
			Vector3 pos = sspjCamera.ScreenToWorldPoint (new Vector3 (mx, my, 0));

			EffectObj [NowCount].SetActive (true);
			EffectObj [NowCount].transform.localPosition = new Vector3 (pos.x, pos.y, 0);
			EffectObj [NowCount].transform.localScale = this.Effect01.transform.localScale;
			EffectObj [NowCount].GetComponent<TapEffectPut> ().AnimeStart ();
			EffectObj [NowCount].layer = 31;

			NowCount++;
			if (NowCount >= max) {
				NowCount = 0;
			}
			SaveX = mx;
			SaveY = my;
		}

		if (Input.GetMouseButtonUp (0)) {
			SaveX = -1;
			SaveY = -1;
		}

		if (SaveX != -1 && SaveY != -1) {

			Vector2 press_pos = new Vector2 (SaveX, SaveY);
			Vector2 now_touch_pos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			float nj = Vector2.Distance (press_pos, now_touch_pos);

			// Dragging spawns a trail at 0.3 scale each time the pointer has moved at least 2
			// pixels since the last spawn.
			if (nj >= 2.0f) {
				mx = Input.mousePosition.x;
				my = Input.mousePosition.y;

				Vector3 pos = sspjCamera.ScreenToWorldPoint (new Vector3 (mx, my, 0));
				EffectObj [NowCount].SetActive (true);
				EffectObj [NowCount].transform.localPosition = new Vector3 (pos.x, pos.y, 0);
				EffectObj [NowCount].transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
				EffectObj [NowCount].GetComponent<TapEffectPut> ().AnimeStart ();
				EffectObj [NowCount].layer = 31;

				SaveX = mx;
				SaveY = my;

				NowCount++;
				if (NowCount >= max) {
					NowCount = 0;
				}
			}
		}
	}
}
