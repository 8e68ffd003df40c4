/*
 * Plays a fixed, frame-timed burst of copies of particleObj under targetLayer, then removes its
 * own GameObject. Update counts its own calls in framecount and compares the count against fixed
 * frame numbers, so the timing follows frame rate rather than seconds. Both serialized references
 * must be set before the first Update runs.
 */
using UnityEngine;

public class AiCatch : MonoBehaviour {

    [SerializeField] private GameObject particleObj;
    [SerializeField] private GameObject targetLayer;

    /// <summary>
    /// Counts Update calls since the component started. Spawns happen at counts 0, 6, 10, 11 and
    /// 30, and self-destruction is tested against it.
    /// </summary>
    private int framecount = 0;

    // Use this for initialization
    void Start () {


    }
	
	// Update is called once per frame
	void Update () {

        if( framecount == 0 ){
            GameObject obj = Instantiate(particleObj, new Vector3(114, 0, 0), this.transform.rotation) as GameObject;
            // Passing false keeps local values, so the coordinates given to Instantiate become the
            // local position inside targetLayer instead of a world position.
            obj.transform.SetParent( targetLayer.transform, false );
            obj.SetActive( true );
        }
        if( framecount == 6 ){
            GameObject obj = Instantiate(particleObj, new Vector3(-133, -199, 0), this.transform.rotation) as GameObject;
            obj.transform.SetParent( targetLayer.transform, false );
            // The copies at frames 6, 11 and 30 pass 0.5, 0.5, 1 to SetLocalScale; the copies at
            // frames 0 and 10 keep the prefab's scale.
            obj.transform.SetLocalScale( 0.5f, 0.5f, 1f );
            obj.SetActive( true );
        }
        if( framecount == 10 ){
            GameObject obj = Instantiate(particleObj, new Vector3(-88, 121, 0), this.transform.rotation) as GameObject;
            obj.transform.SetParent( targetLayer.transform, false );
            obj.SetActive( true );
        }
        if( framecount == 11 ){
            GameObject obj = Instantiate(particleObj, new Vector3(-53, -25, 0), this.transform.rotation) as GameObject;
            obj.transform.SetParent( targetLayer.transform, false );
            obj.transform.SetLocalScale( 0.5f, 0.5f, 1f );
            obj.SetActive( true );
        }
        if( framecount == 30 ){
            GameObject obj = Instantiate(particleObj, new Vector3(68, 0, 0), this.transform.rotation) as GameObject;
            obj.transform.SetParent( targetLayer.transform, false );
            obj.transform.SetLocalScale( 0.5f, 0.5f, 1f );
            obj.SetActive( true );
        }
        // A second test for frame 30, so two copies appear on the same frame.
        if( framecount == 30 ){
            GameObject obj = Instantiate(particleObj, new Vector3(138, -162, 0), this.transform.rotation) as GameObject;
            obj.transform.SetParent( targetLayer.transform, false );
            obj.transform.SetLocalScale( 0.5f, 0.5f, 1f );
            obj.SetActive( true );
        }

        // First true when framecount is 111, the 112th Update. The increment below still runs
        // because Destroy only takes effect later in the frame.
        if( framecount > 110 ){
            GameObject.Destroy( this.gameObject );
        }

        framecount++;
	}
}
