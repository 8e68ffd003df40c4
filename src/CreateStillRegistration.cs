/*
 * One still row: CreateStillManager reads and fills its fields, and the row's handlers delete it
 * or move it to a typed 1-based position.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CreateStillRegistration : MonoBehaviour
{
	public Text stillNoText;

	public InputField stillFileName;

	public Dropdown openType;

	public InputField thumnail_open;

	public InputField thumnail_close;

	public InputField thumnail_default;

	public CreateStillManager stillManager;

	public int stillRegistrationNo;

	private void Start()
	{
	}

	public void DeleteThisObject()
	{
		// Destroy takes effect at the end of the frame, so the row is detached first; otherwise
		// the rebuild would still find it among Content's children.
		base.transform.SetParent(null, worldPositionStays: false);
		UnityEngine.Object.Destroy(base.gameObject);
		stillManager.UpdateStillRegistration(stillRegistrationNo);
	}

	public void ChangeInsertPos(InputField inputField)
	{
		try
		{
			// The typed number is 1-based; for example, "3" moves the row to index 2. Text that is
			// not a number throws, is logged, and leaves the field as typed.
			stillManager.ChangeInsertStillRegistration(stillRegistrationNo, int.Parse(inputField.text) - 1);
			inputField.text = string.Empty;
		}
		catch
		{
			Debug.Log("請輸入數值");
		}
	}
}
