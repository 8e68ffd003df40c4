/*
 * Turns UI navigation into a consume-once direction vector. OnMove samples raw input axes and
 * D-pad buttons into move, and GetMove hands that value out and clears it. Losing selection also
 * clears it. The other event handlers are present but empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MyButtonSliderEvent : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {
    #region Private variables that can be accessed in the editor

    private		Vector2 move;

    [Tooltip( "Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip( "Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    #endregion

    #region Interface implementations

    public void OnPointerClick( PointerEventData eventData) {
    }

    public void OnSubmit( BaseEventData eventData) {
    }

    public void OnDeselect( BaseEventData eventData) {
        move.x = 0f;
        move.y = 0f;
    }

    public void OnMove( AxisEventData eventData) {
        move.x = Input.GetAxisRaw( m_HorizontalAxis);
        move.y = Input.GetAxisRaw( m_VerticalAxis);

        // D-pad buttons override the axes and are checked in order, so holding Dleft and Dright
        // together yields 1.
        if( Input.GetButton( "Dleft"))	move.x = -1.0f;
        if( Input.GetButton( "Dup"))	move.y = 1.0f;
        if( Input.GetButton( "Dright")) move.x = 1.0f;
        if( Input.GetButton( "Ddown"))	move.y = -1.0f;

        // On the frame an axis button is pressed, a partial reading snaps to its sign, so 0.4
        // becomes 1.
        if( Input.GetButtonDown( m_HorizontalAxis)) {
            if( move.x < 0f) move.x = -1f;
            if( move.x > 0f) move.x = 1f;
        }
        if( Input.GetButtonDown( m_VerticalAxis)) {
            if( move.y < 0f) move.y = -1f;
            if( move.y > 0f) move.y = 1f;
        }
    }

    public void OnPointerDown( PointerEventData eventData) {
    }

    public void OnPointerEnter( PointerEventData eventData) {
    }

    public void OnPointerExit( PointerEventData eventData) {
    }

    public void OnPointerUp( PointerEventData eventData) {
    }

    public void OnSelect( BaseEventData eventData) {
    }

    #region EditorAPICall

    /// <summary>
    /// Returns the last sampled vector and zeroes it, so a second call before the next OnMove
    /// returns (0, 0).
    /// </summary>
    public Vector2 GetMove() {
        Vector2 backup = move;
        move.x = 0f;
        move.y = 0f;
        return backup;
    }

    #endregion

    #endregion

}
