/*
 * Works out a character number from a scene object's name and tracks the requested face index.
 * Start takes the name from four parents up for Render, or from this object for BaseChild, and
 * parses it into charaNo. Update and LateUpdate call ChangeFaceType, which copies face_range into
 * prev_range once it is non-negative and has changed. Awake makes that call early when
 * ADVManager.skip is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeFace : MonoBehaviour
{
    [Serializable]
    public class ChinList
    {
        public List<Sprite> List = new List<Sprite>();

        public ChinList(List<Sprite> list)
        {
            List = list;
        }
    }


    public enum Type
    {
        Render,
        BaseChild,
    }
    public Type type;

    public ChangeCheek changeCheek;


    [Range(0, 99)]
    public int face_range;
    int prev_range;

    public GameObject[] face;
    bool destroyed = false;
    GameObject _face;

    public int charaNo;

    void Awake()
    {
        prev_range = -1;

        if (ADVManager.skip)
        {
            ChangeFaceType();
        }
    }

    // Use this for initialization
    void Start()
    {
        string tmp = null;

        if (type == Type.Render)
        {
            tmp = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name; //chara0007_02
            // For "chara0007_02", removing "chara" gives "0007_02", the part before the first
            // underscore is "0007", and int.Parse turns that into 7.
            tmp = tmp.Replace("chara", string.Empty);
            tmp = tmp.Split('_')[0];
        }
        else if (type == Type.BaseChild)
        {
            tmp = gameObject.name; //chara0007_02
            tmp = tmp.Replace("chara", string.Empty);
            tmp = tmp.Split('_')[0];
        }

        // If parsing fails, the catch only logs, and charaNo keeps its serialized value.
        try
        {
            charaNo = int.Parse(tmp);
        }
        catch
        {
            Debug.Log("charaNo failed");
        }
    }

    // Update is called once per frame
    void Update()
    {
        ChangeFaceType();
    }

    private void LateUpdate()
    {
        // A -1 is turned into 0 before the check, so it is recorded as index 0.
        if (face_range == -1)
        {
            face_range = 0;
        }
        ChangeFaceType();
    }

    void ChangeFaceType()
    {
        if (face_range >= 0 && face_range != prev_range)
        {
            prev_range = face_range;
        }
    }

    void InitFaceObject()
    {

    }

}
