/*
 * Hides every listed object on enable, then counts frames in Update and activates each object once
 * the count reaches its delay. Counting stops once the last array entry is active, and endDisable
 * also switches this component off.
 */
using UnityEngine;


using UnityEngine.UI;
using UnityEngine.Events;

public class ObjectActive : MonoBehaviour {


    [SerializeField]
    GameObject[] obj;
    [SerializeField]
    int[] delayframe;
    int frame;
    bool canUpdate = true;


    public bool endDisable;
    public bool zeroFrameNoUpdate;

    void Start() {


    }

    void OnEnable() {
        canUpdate = true;
        frame = 0;

        for (int i = 0; i < obj.Length; i++) {
            obj[i].SetActive(false);
        }
    }

    void OnDestroy()
	{
        for (int i = obj.Length - 1; i >= 0; i--)
        {
            obj[i] = null;
        }
	}

    void Update() {
        if (canUpdate) {

            // With zeroFrameNoUpdate, frame 0 shows nothing, so objects with delay 0 appear on the
            // second Update.
            if (zeroFrameNoUpdate)
            {
                if (frame > 0) {
                    ObjectShow();
                }
            }
            else {
                ObjectShow();
            }

            frame++;
        }
    }

    void ObjectShow() {
        for (int i = 0; i < obj.Length; i++) {
            if (!obj[i].activeSelf && delayframe[i] <= frame) {
                obj[i].SetActive(true);
            }
        }

        // Completion checks only the last entry, so with delays {0,5,3} updating stops at frame 3.
        if (obj[obj.Length - 1].activeSelf)
        {
            canUpdate = false;
            if (endDisable)
                enabled = false;
        }
    }

    public bool GetCanUpDate() {
        return canUpdate;
    }
}
