/*
 * Restarts the SpriteStudio animation on the "particle" child of a pooled tap effect and clears
 * the end callback once playback finishes.
 */
using UnityEngine;

public class TapEffectPut :MonoBehaviour{

	private Script_SpriteStudio_Root m_ssRoot;
	private GameObject ChildObj;

	public void AnimeStart(){
		// The child named "particle" must exist, or Find returns null and this line throws.
		ChildObj = this.gameObject.transform.Find ("particle").gameObject;
		m_ssRoot = ChildObj.GetComponent<Script_SpriteStudio_Root>();	
		m_ssRoot.AnimationPlay(	0, 1, 0, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
			string.Empty, int.MinValue, string.Empty, int.MaxValue);

		m_ssRoot.FunctionPlayEnd = callbackPlayEnd;//ここで下に書いているコールバックを読み込んでいます
	}


	private bool callbackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl)
	{
		//コールバックを停止させておきましょう
		m_ssRoot.FunctionPlayEnd = null;

		return true;
	}
}
