/*
 * Counts frames after enabling and deactivates each listed object once the count reaches its
 * delay, stopping at the last entry's delay.
 */
using UnityEngine;


using UnityEngine.UI;
using UnityEngine.Events;

public class ObjectInactive : MonoBehaviour {

    [SerializeField]
    GameObject[] obj;
    [SerializeField]
    int[] delayframe;
    int frame;
    bool canUpdate = true;

    void Start() {

    }

    void OnEnable() {
        canUpdate = true;
        frame = 0;
    }

    void Update() {
        if (canUpdate) {
            ObjectDisable();
            frame++;
        }
    }

    void ObjectDisable() {
        for (int i = 0; i < obj.Length; i++) {
            if (obj[i].activeSelf && delayframe[i] <= frame) {
                obj[i].SetActive(false);
            }
        }

        // Stops on the last entry's delay alone, regardless of earlier entries.
        if (delayframe[obj.Length - 1] <= frame) {
            canUpdate = false;
        }
    }
}
