/*
 * Waits for StopBGM(0) to finish, sets ADVManager's skip-to-point statics using the line number
 * parsed from the given Text, then loads Main. Non-numeric text makes int.Parse throw before the
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class JumpToLine : MonoBehaviour
{
    private AudioManager audiomanager;

    public void StartJumpToLine(Text text)
    {
        StartCoroutine(JumpToLineCoroutine(text));
    }

    IEnumerator JumpToLineCoroutine(Text text)
    {
        audiomanager = AudioManager.Instance;
        yield return audiomanager.StopBGM(0);
        ADVManager.skipToPoint = true;
        ADVManager.skipToPointLine = int.Parse(text.text);
        ADVManager.skipToPointLineFlag = true;
        SceneManager.LoadScene("Main");
    }
}
