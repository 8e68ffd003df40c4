/*
 * Whenever Start runs, including in edit mode, sets font on every Text found among this object's
 * descendants; the object itself is not included.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EditorAutoChangeFont : MonoBehaviour
{
	public Font font;

	void Start()
	{
		var childs = gameObject.GetAll();
		foreach (var child in childs)
		{
			if (child.GetComponent<Text>() != null)
			{
				child.GetComponent<Text>().font = font;
			}
		}
	}
}
