/*
 * Each frame, rotates this object so its forward axis points at target.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        
    }

    void Update()
    {
        transform.LookAt(target);
    }
}
