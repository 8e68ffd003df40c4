/*
 * Moves this object by posX and posY, or places it at those values, while keeping z. The type
 * field chooses world, local or anchored coordinates, and changeType chooses between adding and
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPhoneXPositionScript : MonoBehaviour
{
    public bool debug;
    public Type type;
    public ChangeType changeType;
    /// <summary>
    /// Whole-unit offsets for AddPos, or target coordinates for SetPos.
    /// </summary>
    public int posX, posY;

    private RectTransform RT;

    /// <summary>
    /// Selects world position, local position or RectTransform anchored position.
    /// </summary>
    public enum Type
    {
        Position,
        localPosition,
        AnchoredPosition
    }

    public enum ChangeType
    {
        AddPos,
        SetPos
    }

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
    }

    private void PositionFunc()
    {
        switch (changeType)
        {
            case ChangeType.AddPos:
                // AddPosition receives the current coordinates plus the offsets, with z unchanged.
                transform.AddPosition(transform.position.x + posX, transform.position.y + posY, transform.position.z);
                break;
            case ChangeType.SetPos:
                transform.SetPosition(posX, posY, transform.position.z);
                break;
        }
    }

    private void LocalPositionFunc()
    {
        switch (changeType)
        {
            case ChangeType.AddPos:
                transform.AddLocalPosition(transform.localPosition.x + posX, transform.localPosition.y + posY, transform.localPosition.z);
                break;
            case ChangeType.SetPos:
                transform.SetLocalPosition(posX, posY, transform.localPosition.z);
                break;
        }
    }

    private void AnchoredPositionFunc()
    {
        switch (changeType)
        {
            case ChangeType.AddPos:
                // Works on the RT field, passing its current anchored position plus the offsets.
                RT.AddAnchoredPosition(RT.anchoredPosition.x + posX, RT.anchoredPosition.y + posY);
                break;
            case ChangeType.SetPos:
                RT.SetAnchoredPosition(posX, posY);
                break;
        }
    }
}
