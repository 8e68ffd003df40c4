/*
 * On Start, including in edit mode, instantiates the assigned prefab as a child of this object. If
 * the child carries a Script_SpriteStudio_Root, it is linked back to this object and given this
 * draw manager when it has none.
 */
using UnityEngine;

using Library_SpriteStudio.Miscellaneousness;

using Library_SpriteStudio.Serialize;

[ExecuteInEditMode]
[System.Serializable]
public class Script_SpriteStudio_ControlPrefab : MonoBehaviour
{
	public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;
	public Object PrefabUnderControl;

	// Use this for initialization
	void Start()
	{

		if (null != PrefabUnderControl)
		{
			GameObject gameObjectChild = Asset.PrefabInstantiateChild(this.gameObject, (GameObject)PrefabUnderControl, null, false);

			if (null != gameObjectChild)
			{
				Script_SpriteStudio_Root scriptSS6 = gameObjectChild.GetComponent<Script_SpriteStudio_Root>();

				if (null != scriptSS6)
				{
					scriptSS6.InstanceGameObjectControl = this.gameObject;
					if (null == scriptSS6.InstanceManagerDraw)
					{
						scriptSS6.InstanceManagerDraw = InstanceManagerDraw;
					}
				}
			}
		}
	}
}
