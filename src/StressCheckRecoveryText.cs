using UnityEngine;

public class StressCheckRecoveryText : MonoBehaviour
{
	public static string title;
	public static string main;

	public UnityEngine.UI.Text titleText;
	public UnityEngine.UI.Text mainText;

	// Use this for initialization
	private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{

	}

	/// <summary>
	/// The statics are read on every activation, so callers must set them before SetActive(true).
	/// </summary>
	private void OnEnable()
	{
		titleText.text = title;
		mainText.text = main;
	}
}
