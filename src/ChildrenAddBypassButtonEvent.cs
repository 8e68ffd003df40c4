/*
 * In Awake, each object from GetAllChildren.GetAll of this object that has a Button gets a
 * BypassButtonEvent whose target is the Button at the same index under targetGameObject, so both
 * hierarchies must line up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChildrenAddBypassButtonEvent : MonoBehaviour{
    [SerializeField]
    private GameObject targetGameObject;

    private void Awake() {
        var buttons = GetAllChildren.GetAll( gameObject);
        var targetButtons = GetAllChildren.GetAll( targetGameObject);

        for( int i = 0; i < buttons.Count; ++i) {
            if( buttons[i].GetComponent<Button>() != null) {
                var refe = buttons[i].AddComponent<BypassButtonEvent>();
                refe.onPointerEnter = true;
                refe.target = targetButtons[i].GetComponent<Button>();
            }
        }
    }
}
