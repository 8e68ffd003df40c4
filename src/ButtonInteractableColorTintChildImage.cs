/*
 * Copies a Button's interactable state onto the Image tint of objects returned by
 * GetAllChildren.GetAll, but only while the button uses color-tint transitions. It polls in
 * Update, also in edit mode, and repaints only when the state changes.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class ButtonInteractableColorTintChildImage : MonoBehaviour
{
    private Button thisButton;
    /// <summary>
    /// Starts true, so nothing is repainted until the button first turns non-interactable.
    /// </summary>
    private bool prevInteractable = true;
    void Awake()
    {
        // Update assumes a Button sits on this GameObject.
        thisButton = GetComponent<Button>();
    }

    void Update()
    {
        if (thisButton.transition == Selectable.Transition.ColorTint && thisButton.interactable != prevInteractable)
        {
            prevInteractable = thisButton.interactable;
            var all = GetAllChildren.GetAll(gameObject);
            for (var i=0; i<all.Count; ++i)
            {
                if (all[i].GetComponent<Image>() != null)
                {
                    if (!thisButton.interactable)
                    {
                        // Sets the button's configured disabled color directly.
                        all[i].GetComponent<Image>().color = thisButton.colors.disabledColor;
                    }
                    else
                    {
                        all[i].GetComponent<Image>().color = thisButton.colors.normalColor;
                    }
                }
            }
        }
    }
}
