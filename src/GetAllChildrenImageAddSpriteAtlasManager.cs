using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

[ExecuteInEditMode]
public class GetAllChildrenImageAddSpriteAtlasManager : MonoBehaviour
{
    public SpriteAtlasManager.Type defaultType;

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

                if (child.GetComponent<SpriteAtlasManager>() == null)
                {
                    SpriteAtlasManager spriteAtlasManager = child.AddComponent<SpriteAtlasManager>();

                    spriteAtlasManager.spriteAtlasType = defaultType;

                    spriteAtlasManager.filename = child.GetComponent<Image>().sprite.name;

                    if (child.GetComponent<Button>() != null)
                    {
                        Button button = child.GetComponent<Button>();
                        if (button.transition == Selectable.Transition.SpriteSwap)
                        {
                            spriteAtlasManager.highlightedSpriteFileName = button.spriteState.highlightedSprite != null ? button.spriteState.highlightedSprite.name : string.Empty;
                            spriteAtlasManager.pressedSpriteFileName = button.spriteState.pressedSprite != null ? button.spriteState.pressedSprite.name : string.Empty;
                            spriteAtlasManager.disabledSpriteFileName = button.spriteState.disabledSprite != null ? button.spriteState.disabledSprite.name : string.Empty;
                        }
                    }
                }
                else
                {
                    SpriteAtlasManager spriteAtlasManager = child.GetComponent<SpriteAtlasManager>();

                    spriteAtlasManager.spriteAtlasType = defaultType;

                    spriteAtlasManager.filename = child.GetComponent<Image>().sprite.name;

                    if (child.GetComponent<Button>() != null)
                    {
                        Button button = child.GetComponent<Button>();
                        if (button.transition == Selectable.Transition.SpriteSwap)
                        {
                            spriteAtlasManager.highlightedSpriteFileName = button.spriteState.highlightedSprite != null ? button.spriteState.highlightedSprite.name : string.Empty;
                            spriteAtlasManager.pressedSpriteFileName = button.spriteState.pressedSprite != null ? button.spriteState.pressedSprite.name : string.Empty;
                            spriteAtlasManager.disabledSpriteFileName = button.spriteState.disabledSprite != null ? button.spriteState.disabledSprite.name : string.Empty;
                        }
                    }
                }
            }
        }
    }
}
