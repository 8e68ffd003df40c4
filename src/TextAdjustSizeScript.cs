using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TextAdjustSizeScript : MonoBehaviour
{
	Text text;


	// Use this for initialization
	void Awake()
	{
		text = GetComponent<Text>();
		// Done in Awake so the first layout pass already uses the fitted height.
		AdjustHeight();
	}

	// Use this for initialization
	void Start()
	{		
	}

	// Update is called once per frame
	void Update()
	{
		// Recomputed every frame so the rect follows text changes; the width stays as set.
		AdjustHeight();
	}

	void AdjustSize()
	{
		text.rectTransform.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
	}

	void AdjustHeight()
	{
		text.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, text.preferredHeight);
	}
}
