/*
 * Extends Unity's InputField with a child scrollbar that scrolls multi-line text line by line by
 * moving the caret. ScrollListUpdate records each line's start offset in scrollList, and both the
 * mouse wheel in LateUpdate and the scrollbar in ScrollUpdate pick an entry from it as the new
 * caret. Flags pass state between OnPointerDown, OnDeselect, ScrollUpdate and LateUpdate so
 * clicks, drags and focus loss keep the right caret. ScrollListPreUpdate collapses bursts of
 * requests into one rebuild, queueing the coroutine while the object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldCustom : InputField
{
	/// <summary>
	/// Start offset of every line plus, as the last entry, the total length; for text "ab\ncde" it
	/// is [0, 3, 7].
	/// </summary>
	List<int> scrollList = new List<int>();
	Scrollbar scrollbar;
	/// <summary>
	/// Caret target chosen by ScrollUpdate and applied in the next LateUpdate; 0 means nothing is
	/// pending.
	/// </summary>
	int scrollIndex;
	/// <summary>
	/// Caret saved on deselect or scroll, restored one frame after the next first click.
	/// </summary>
	int index;
	int scrolldiff;
	bool Scrolled;
	bool PointerClicked = false;
	bool Deactivated = true;
	bool Scrolled_Deselect = false;
	bool stopScrollUpdate = false;
	int nowIndex;
	int time = 0;
	int ScrollListUpdateWaiting = 0;
	string bakText = "";
	/// <summary>
	/// Coroutines requested while the object was inactive are queued here and started from Start
	/// or on the next enable.
	/// </summary>
	List<IEnumerator> coroutineList = new List<IEnumerator>();


	protected override void Start()
	{
		base.Start();

		// スクロールバー取得
		scrollbar = this.gameObject.transform.Find("Scrollbar").GetComponent<Scrollbar>();

		// 待ちコルーチン開始
		if (coroutineList.Count != 0)
		{
			for (int i = 0; i < coroutineList.Count; i++)
			{
				StartCoroutine(coroutineList[i]);
			}

			coroutineList.Clear();
		}
	}
	protected override void OnEnable()
	{
		base.OnEnable();

		// 再有効化時に待ちコルーチン開始
		for (int i = 0; i < coroutineList.Count; i++)
		{
			StartCoroutine(coroutineList[i]);
		}

		coroutineList.Clear();
	}
    protected override void LateUpdate()
    {
        base.LateUpdate();
		float axis = Input.GetAxis("Mouse ScrollWheel");
        if (PointerClicked)
        {
            time++;
            //クリック直後のアンダーラインやキャレットのずれを修正
            if (time > 0)
            {
                PointerClicked = false;
                caretPosition = index;
                UpdateLabel();
                time = 0;
            }
        }
        //（クリック直後を除く）フォーカス時やスクロール時に行数更新
        if (!Deactivated || Scrolled)
        {
            //マウスホイールを上にスクロールした場合
            if (axis > 0)
            {
                //上から順に見ていき、カレット位置より上である最も下の行の開始位置を知る
                for (int i = scrollList.Count - 1; i >= 0; i--)
                {
                    // With scrollList [0, 3, 7] and caret 5 this moves to 3; a second step from 3
                    // moves to 0, and downward from 3 goes to 7.
                    if (scrollList[i] < caretPosition)
                    {
                        caretPosition = scrollList[i];
                        break;
                    }
                }
            }
            //下にスクロールした場合
            if (axis < 0)
            {
                for (int i = 0;i < scrollList.Count;i++)
                {
                    if (scrollList[i] > caretPosition)
                    {
                        caretPosition = scrollList[i];
                        break;
                    }
                }
            }
			//スクロールバー操作時
            if (scrollIndex != 0)
            {
                caretPosition = scrollIndex;
                scrollIndex = 0;
            }
            else
            {
                if (stopScrollUpdate)
                {
                    stopScrollUpdate = false;
				}
                else
                {
                    //文字挿入(貼り付けを含む)等で入力文字数が変更したとき、カレット位置が正規位置でない場合の正規化
                    //行数はカレット位置から求めているため、この動作をしないとズレる
                    for (int i = scrollList.Count - 1;i >= 0;i--)
                    {
                        if (scrollList[i] < caretPosition)
                        {
                            // i is the line holding the caret; the bar is synced only when that
                            // line changes, and stopScrollUpdate makes the next ScrollUpdate or
                            // the next pass here skip once. With 30 entries, scrolldiff 22 and i 4
                            // the value is 1 - 4/8 = 0.5.
                            if(nowIndex != i)
                            {
                                nowIndex = i;
                                stopScrollUpdate = true;
                                scrollbar.value = 1f - (float)i / (scrollList.Count - scrolldiff);
                            }
                            break;
                        }
                    }
                }
            }
            UpdateLabel();
            if (Scrolled)
            {
                DeactivateInputField();
                Scrolled = false;
            }
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        //スクロールによる解除でなければカレット位置を保存
        if (!Scrolled_Deselect)
        {
            index = caretPosition;
        }
        else
        {
            Scrolled_Deselect = false;
        }
        Deactivated = true;
        DeactivateInputField();
        base.OnDeselect(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        //初回クリック時のみ処理
        if (Deactivated)
        {
            ActivateInputField();
            Deactivated = false;
            PointerClicked = true;
        }
        base.OnPointerDown(eventData);
    }

    /// <summary>
    /// スクロールバーの値に応じて入力タブ内容をスクロール
    /// </summary>
    public void ScrollUpdate()
    {
        if(stopScrollUpdate)
        {
            stopScrollUpdate = false;
            return;
        }
        // Maps the bar value inversely onto an entry: with 3 entries, 1 gives 0, 0.5 gives 1 and 0
        // gives 2, the end-of-text offset.
        int i = (int)((scrollList.Count - 1) * (1d - scrollbar.value));
        caretPosition = scrollList[i];
        scrollIndex = caretPosition;
        UpdateLabel();
        //現在のカレット位置を保存
        index = caretPosition;
        // Focus shows the moved caret; LateUpdate then deactivates the field because Scrolled is
        // set.
        ActivateInputField();
        //スクロールバーを調整したことをUpdate,OnDeselectに通知
        Scrolled = true;
        Scrolled_Deselect = true;
    }

    /// <summary>
    /// 更新開始初期値
    /// </summary>
	public void ScrollListPreUpdate()
	{
		if (ScrollListUpdateWaiting == 0)
		{
			if (!this.gameObject.activeInHierarchy)
			{
				coroutineList.Add(ScrollListPreUpdateCoroutine());
			}
			else
			{
				StartCoroutine(ScrollListPreUpdateCoroutine());
			}
			// StartCoroutine already ran the coroutine to its first yield, reading 0, so its first
			// comparison fails and the rebuild comes no sooner than three frames later.
			ScrollListUpdateWaiting = 1;
		}
		else
		{
			ScrollListUpdateWaiting++;
		}
    }

    /// <summary>
    /// 状態確定した入力文字数を取得するまで待機
    /// </summary>
    /// <returns>The list pre update coroutine.</returns>
	public IEnumerator ScrollListPreUpdateCoroutine()
	{
		Debug.Log(gameObject.name);

		int i;
		do
		{
			// Loops until a full frame passes with no new request; three calls in one frame end
			// the loop one frame after the counter stops at 3.
			i = ScrollListUpdateWaiting;

			yield return null;
		} while (i != ScrollListUpdateWaiting);

		yield return null;

		ScrollListUpdate();
		ScrollListUpdateWaiting = 0;
	}

    /// <summary>
    /// スクロールバーを入力内容と行数をもとに生成
    /// </summary>
	public void ScrollListUpdate()
	{
		scrollList.Clear();
		TextReader reader = new StringReader(text);
		string line;
		int total = 0;
        string texttmp = "";
        int c = 0;
		while ((line = reader.ReadLine()) != null)
		{
            Debug.Log(line);
            line.Replace("\n","");
            // Every line, the last included, is rewritten with a trailing newline, so the offsets
            // match the stored text.
            texttmp += line + '\n';
            c++;
			scrollList.Add(total);
			total += line.Length + 1;
        }
		scrollList.Add(total);

        text = texttmp;

		scrolldiff = 0;
		reader = new StringReader(this.gameObject.transform.Find("Text").GetComponent<Text>().text);
		while ((line = reader.ReadLine()) != null)
		{
			scrolldiff++;
		}
		//入力"行数"-表示"行数"
		//行数が表示領域を超えたとき、実際の行数で、より滑らかにスクロール可能にするため
		if (scrolldiff > 22/*placeholderの行数*/)
		{
			//スクロールバー大きさを調整
			scrollbar.size = 1f /*表示行数*/ / (scrollList.Count /*入力行数*/ - scrolldiff);
		}
	}

    /// <summary>
    /// スクロールバーの値を指定する
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetScrollBarValue(float value)
    {
        scrollbar.value = value;
    }
}
