using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif
[ExecuteInEditMode]
public class GetAllChildrenImageSetNativeSize : MonoBehaviour
{
    public enum Type
    {
        TopLeft,       //anchorMin:(0,1) anchorMax:(0,1)
        TopCenter,     //anchorMin:(0.5,1) anchorMax:(0.5,1)
        TopRight,      //anchorMin:(1,1) anchorMax:(1,1)
        MiddleLeft,    //anchorMin:(0,0.5) anchorMax:(0,0.5)
        MiddleCenter,  //anchorMin:(0.5,0.5) anchorMax:(0.5,0.5)
        MiddleRight,   //anchorMin:(1,0.5) anchorMax:(1,0.5)
        BottomLeft,    //anchorMin:(0,0) anchorMax:(0,0)
        BottomCenter,  //anchorMin:(0.5,0) anchorMax:(0.5,0)
        BottomRight,   //anchorMin:(1,0) anchorMax:(1,0)
        Stretch,       //それ以外
    }


    void InitFunc()
    {
        List<GameObject> allChildren = GetAllChildren.GetAll(this.gameObject);

        foreach (GameObject child in allChildren)
        {
            if (child.GetComponent<Image>() != null && child.GetComponent<Image>().sprite != null)
            {
                switch (child.GetComponent<Image>().sprite.name)
                {
                    case "alphaOnly":
                    case "Background":
                    case "Checkmark":
                    case "DropdownArrow":
                    case "InputFieldBackground":
                    case "Knob":
                    case "UIMask":
                    case "UISprite":
                        continue;
                }

                if (child.GetComponent<RectTransform>() != null && CheckAnchorType(child.GetComponent<RectTransform>()) != Type.Stretch)
                {
                    child.GetComponent<Image>().SetNativeSize();
                }
            }
        }
    }

    private Type CheckAnchorType(RectTransform RT)
    {
        //左上
        if (RT.anchorMax.x == 0 && RT.anchorMax.y == 1 && RT.anchorMin.x == 0 && RT.anchorMin.y == 1)
        {
            return Type.TopLeft;
        }
        //中上
        if (RT.anchorMax.x == 0.5f && RT.anchorMax.y == 1 && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 1)
        {
            return Type.TopCenter;
        }
        //右上
        if (RT.anchorMax.x == 1 && RT.anchorMax.y == 1 && RT.anchorMin.x == 1 && RT.anchorMin.y == 1)
        {
            return Type.TopRight;
        }
        //左中
        if (RT.anchorMax.x == 0 && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 0 && RT.anchorMin.y == 0.5f)
        {
            return Type.MiddleLeft;
        }
        //中中
        if (RT.anchorMax.x == 0.5f && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 0.5f)
        {
            return Type.MiddleCenter;
        }
        //右中
        if (RT.anchorMax.x == 1 && RT.anchorMax.y == 0.5f && RT.anchorMin.x == 1 && RT.anchorMin.y == 0.5f)
        {
            return Type.MiddleRight;
        }
        //左下
        if (RT.anchorMax.x == 0 && RT.anchorMax.y == 0 && RT.anchorMin.x == 0 && RT.anchorMin.y == 0)
        {
            return Type.BottomLeft;
        }
        //中下
        if (RT.anchorMax.x == 0.5f && RT.anchorMax.y == 0 && RT.anchorMin.x == 0.5f && RT.anchorMin.y == 0)
        {
            return Type.BottomCenter;
        }
        //右下
        if (RT.anchorMax.x == 1 && RT.anchorMax.y == 0 && RT.anchorMin.x == 1 && RT.anchorMin.y == 0)
        {
            return Type.BottomRight;
        }

        //それ以外はすべてstretch
        return Type.Stretch;
    }
}
