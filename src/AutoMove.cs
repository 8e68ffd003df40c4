/*
 * Moves the object's local position between a start point and the integer target (endposx,
 * endposy) over a set duration, counted either in Update calls or in milliseconds converted
 * through Application.targetFrameRate. Awake and OnEnable record the start point and reset the
 * counter. Update then calls MovePos while the move is unfinished and advances the counter unless
 * a pause is running. MovePos turns the counter into progress for Lerp, SmoothStep or SmoothDamp,
 * and at the end of a leg it snaps to the end point and either stops or resets the counter and
 * arms the pauses. StartAutoMove restarts a move from code, and AutoMoveDisable runs a separate
 * coroutine move that ends by swapping this object for _disableOnObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DateTime = System.DateTime;
//1000msで何フレームなのかを
//ex:60フレームは16.6msなので
//msの大きいほうにかけて	20*60 = 1200ms
//60FPSで20フレームかかるってことになる

public class AutoMove : MonoBehaviour
{	
	/// <summary>
	/// Starts true, so nothing moves until Awake, OnEnable or StartAutoMove clears it; it is set
	/// true again only when a leg ends with neither reverseloop nor loop.
	/// </summary>
	private bool moveposend = true;
	
	//一フレームで移動するのではなく、（（（time * FPS）/ 1000））の時間をかけて移動
	// calculationFrameRate = true の場合は、Inspecter で設定した time で移動
    public bool endDisable; //移動終了時に自身を無効化
    /// <summary>
    /// When false, every use converts time as time / 1000 * Application.targetFrameRate, e.g. 500
    /// ms at 60 gives 30 frames, so that mode needs a positive targetFrameRate.
    /// </summary>
    public bool calculationFrameRate;
    /// <summary>
    /// Skips the start-up setup in Awake and OnEnable and leaves moveposend as it was, so from a
    /// fresh start the object waits for StartAutoMove.
    /// </summary>
    public bool noStartMove;
    /// <summary>
    /// It is used once: OnEnable clears it after pushing framecount past the leg length, and this
    /// works even with noStartMove.
    /// </summary>
    public bool firstPosIsEndPos; //Enableにした時に第一を第二にする
    private bool firstPosIsEndPosInit;
    /// <summary>
    /// Only the jump back on enable is skipped; MovePos still interpolates from initpos, so Lerp
    /// and SmoothStep jump there on their first frame anyway.
    /// </summary>
    public bool noInitPos;
    public int endposx; //x移動先
    public int endposy;	//y移動先
    /// <summary>
    /// It is the length of one leg, and MovePos divides by it.
    /// </summary>
    public int time; //移動時間
	
	/// <summary>
	/// Copied into _reverse by Awake and OnEnable, so this sets the direction of the first leg:
	/// true starts at the target and heads back to initpos.
	/// </summary>
	public bool reverse; // 移動終了後折り返すかどうか
    /// <summary>
    /// Each finished leg flips _reverse, giving round trips, and the delay is armed once per round
    /// trip, when a return leg ends.
    /// </summary>
    public bool reverseloop; // 移動終了後往復するかどうか
    /// <summary>
    /// Each finished leg restarts in the same direction and arms the delay every time. With both
    /// this and reverseloop set, no end branch matches, so the object holds at the leg's end and
    /// moveposend stays false.
    /// </summary>
    public bool loop; // 移動終了後ループするかどうか
    
    public bool smoothStep; //なめらかな動き
    /// <summary>
    /// Only used when smoothStep is off. It chases the end point from the current position, and the
    /// leg still ends by frame count with a snap.
    /// </summary>
    public bool smoothDamp; // なめらかな動きから更になめらかに止める
	
    private Vector3 initpos; //移動前の位置 
    private float addposx;
    private float addposy;
	
	// 移動終了後ディレイを作る（アウトゲーム用です）
	public bool isDelay; // 移動終了後ディレイを作るか
	/// <summary>
	/// The delay holds framecount for delayFrame + 1 Updates, e.g. 2 gives 3, so even 0 costs one
	/// Update.
	/// </summary>
	public int delayFrame; // ディレイを作る際何フレーム待機するか
	private int delayCount; // ディレイをカウントする変数
	private bool isDelaying; // ディレイ中に立つFラグ
	
	public bool isLoopDelay; // 移動終了後ディレイを作るか
	/// <summary>
	/// Update starts the loop pause once loopDelayCount, the number of finished loop legs, reaches
	/// this value; the count is cleared when the pause ends.
	/// </summary>
	public int loopDelayTiming;
	public int loopDelayFrame; // ディレイを作る際何フレーム待機するか	
	private int loopDelayFrameCount; // ディレイを作る際カウントする変数	
	private int loopDelayCount; // ディレイを作る際カウントする変数
	private bool isLoopDelaying; // ディレイ中に立つFラグ
	
	// smoothDamp用変数
	private float xVelocity;
    private float yVelocity;

    /// <summary>
    /// This counts the Updates spent in the current leg. MovePos reads it as progress before Update
    /// advances it.
    /// </summary>
    private int framecount;
	
    void Awake()
    {
		#region Reverse
        _reverse = reverse;
        #endregion
        if (!noStartMove)
        {
			#region Moveflag
            moveposend = false;
			#endregion
			#region InitPos
            initpos = this.transform.localPosition;
			framecount = 0;
			#endregion
			#region x
            // Both branches give target minus current, e.g. x 100 to target 40 gives -60, which
            // divided by a 30-frame leg is -2 per frame.
            if (transform.localPosition.x > endposx) 
            {
                addposx = -(this.transform.localPosition.x - endposx);
            }
            else
            {
                addposx = endposx - this.transform.localPosition.x;
            }
            if (calculationFrameRate) 
            {
                addposx = addposx / time;
            }
            else
            {
                addposx = addposx / (time / 1000f * Application.targetFrameRate);
            }
			#endregion
			#region y
            if (transform.localPosition.y > endposy)
            {
                addposy = -(this.transform.localPosition.y - endposy);
            }
            else
            {
                addposy = endposy - this.transform.localPosition.y;
            }
            if (calculationFrameRate)
            {
                addposy = addposy / time;
            }
            else
            {
                addposy = addposy / (time / 1000f * Application.targetFrameRate);
            }
			#endregion
        }
		#region Inherit
		// Takes over from a linked AutoMove by copying its position and frame count and pointing
		// its InheritanceObject back here, so the leg's progress carries across. The linked object
		// must have an AutoMove, and initpos was recorded before this jump.
		if (InheritanceObject != null){
			this.transform.localPosition = InheritanceObject.transform.localPosition;
			InheritanceObject.GetComponent<AutoMove>().InheritanceObject = this.gameObject;
			framecount = InheritanceObject.GetComponent<AutoMove>().GetFrameCount();
		}
		#endregion
    }
	
    void Start()
    {

    }
    /// <summary>
    /// Runs after Awake on first activation and again on every re-enable, so every enable restarts
    /// the leg, and a re-enable also moves the object back to initpos.
    /// </summary>
    void OnEnable()
    {
		#region Reverse
        _reverse = reverse;
        #endregion
        if (!noStartMove)
        {
			#region Moveflag
            moveposend = false;
			#endregion
			#region Framecount
			framecount = 0;
			#endregion
			#region InitPos
            if(!noInitPos)
            {
                this.transform.localPosition = initpos;
            }
			#endregion
			#region x
            if (transform.localPosition.x > endposx)
            {
                addposx = -(this.transform.localPosition.x - endposx);
            }
            else
            {
                addposx = endposx - this.transform.localPosition.x;
            }
            if (calculationFrameRate)
            {
                addposx = addposx / time;
            }
            else
            {
                addposx = addposx / (time / 1000f * Application.targetFrameRate);
            }
			#endregion	
			#region y
            if (transform.localPosition.y > endposy)
            {
                addposy = -(this.transform.localPosition.y - endposy);
            }
            else
            {
                addposy = endposy - this.transform.localPosition.y;
            }
            if (calculationFrameRate)
            {
                addposy = addposy / time;
            }
            else
            {
                addposy = addposy / (time / 1000f * Application.targetFrameRate);
            }
			#endregion	
        }
		#region Inherit
		if (InheritanceObject != null){
			this.transform.localPosition = InheritanceObject.transform.localPosition;
			InheritanceObject.GetComponent<AutoMove>().InheritanceObject = this.gameObject;
			framecount = InheritanceObject.GetComponent<AutoMove>().GetFrameCount();
		}
		#endregion
		
		// Pushing framecount one past the leg length makes the next MovePos treat the leg as done.
		// For example, a time of 30 frames gives 31 and progress 31/30, which Lerp clamps to the
		// target. This runs after Inherit, so it overrides a copied count.
		if(firstPosIsEndPos){
		    firstPosIsEndPos = false;
		    if (calculationFrameRate)
		    {
		        framecount = time + 1;
		    }
		    else
		    {
		        framecount = ((int)(time / 1000f * Application.targetFrameRate)) + 1;
		    }
		    transform.SetLocalPositionX(endposx);
		    transform.SetLocalPositionY(endposy);
		}
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// MovePos draws the current framecount before the counter moves. A leg that ends inside
    /// MovePos may set isDelaying, and this same Update then counts as the first paused one.
    /// </summary>
    void Update()
    {
        if (!moveposend)
        {
            MovePos();
        }
		else
		{
            if (endDisable)
            {
                enabled = false;
            }
        }
		// While a delay runs framecount is held, so MovePos keeps redrawing the new leg's first
		// frame.
		if(isDelaying){
	
            if (delayCount >= delayFrame)
            {
                isDelaying = false;
                delayCount = 0;
            }
            else
            {
                delayCount++;
            }
			
		}else{
            // The loop pause is only checked when no delay is running; like the delay, it holds
            // framecount, here for loopDelayFrame + 1 Updates.
            if (isLoopDelay && loopDelayCount >= loopDelayTiming)
            {
                isLoopDelaying = true;
            }
            if(isLoopDelaying){
                if (loopDelayFrameCount >= loopDelayFrame)
                {
                    isLoopDelaying = false;
                    loopDelayCount = 0;
                    loopDelayFrameCount = 0;
                }
                else
                {
                    loopDelayFrameCount++;
                }
            }else{
                framecount++;
            }

        }
        

    }
    
    /// <summary>
    /// This is the working direction that MovePos reads: false runs initpos to target, true runs
    /// target to initpos, and the reverseloop branches flip it.
    /// </summary>
    private bool _reverse;

	public GameObject _disableOnObject;
	public GameObject InheritanceObject;
    private void MovePos()
    {		
        if (!_reverse)
        {
			//countが総フレームに(何)割合を掛け算して進んだ割合を出し移動していく
            float _end;
            // Progress is framecount over the leg length in frames, e.g. 15 of 30 gives 0.5,
            // halfway for Lerp; Lerp and SmoothStep clamp values above 1 to the end point.
            if (calculationFrameRate)
            {
                _end = (float)framecount / time;
            }
            else
            {
                _end = framecount / (time / 1000f * Application.targetFrameRate);
            }
            if (smoothStep)
            {
                transform.SetLocalPosition(Mathf.SmoothStep(initpos.x, endposx, _end), Mathf.SmoothStep(initpos.y, endposy, _end), transform.localPosition.z); //Tweenみたいな動き
            }
            else if (smoothDamp)
            {
                // smoothTime is a quarter of the leg in seconds: this mode reads frames as 60 per
                // second (60 frames gives 0.25 s), while the millisecond mode divides by 1000
                // (1000 ms gives 0.25 s).
                if (calculationFrameRate)
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, endposx, ref xVelocity, 0.25f * time / 60), Mathf.SmoothDamp(transform.localPosition.y, endposy, ref yVelocity, 0.25f * time / 60), transform.localPosition.z); //コントローラーキャラみたいな動き
                }
                else
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, endposx, ref xVelocity, 0.25f * time / 1000), Mathf.SmoothDamp(transform.localPosition.y, endposy, ref yVelocity, 0.25f * time / 1000), transform.localPosition.z); //コントローラーキャラみたいな動き
                }
            }
            else
            {
                transform.SetLocalPosition(Mathf.Lerp(initpos.x, endposx, _end), Mathf.Lerp(initpos.y, endposy, _end), transform.localPosition.z); //等速の動き
            }
            // The snap fixes the exact end point, which SmoothDamp approaches without reaching.
            if (calculationFrameRate)
            {
                if (framecount >= time)
                {
					#region EndPos
                    transform.SetLocalPositionX(endposx);
                    transform.SetLocalPositionY(endposy);
					#endregion
					#region Loop Pattern
					if(!reverseloop && !loop){
                        moveposend = true;
					}
					else if(reverseloop && !loop)
					{
						// Ending a forward leg always flips _reverse to true, so no delay is armed
						// here.
						_reverse = !_reverse;
						if(!_reverse){
							isDelaying = true;
							
						}
						loopDelayCount++;
						if(smoothStep)
						{
							framecount = 1;
						}
						else
						{
							framecount = 0;
						}
					}
					else if(!reverseloop && loop)
					{
						loopDelayCount++;
						isDelaying = true;	
						
					    if (smoothStep)
					    {
					        framecount = 1;
					    }
					    else
					    {
					        framecount = 0;
					    }
					}
					#endregion
                }
            }
            else
            {
                // The end test compares against a float length: 420 ms at 60 is 25.2 frames, so
                // the leg ends at framecount 26.
                if (framecount >= (((int)time / 1000f) * Application.targetFrameRate))
                {
					#region EndPos
                    transform.SetLocalPositionX(endposx);
                    transform.SetLocalPositionY(endposy);
					#endregion
					#region Loop Pattern
					if(!reverseloop && !loop){
                        moveposend = true;
					}
					else if(reverseloop && !loop)
					{
						_reverse = !_reverse;
						if(!_reverse){
							isDelaying = true;
						}
						loopDelayCount++;
						if(smoothStep)
						{
							framecount = 1;
						}
						else
						{
							framecount = 0;
						}
					}
					else if(!reverseloop && loop)
					{
						isDelaying = true;
						loopDelayCount++;
					    if (smoothStep)
					    {
					        framecount = 1;
					    }
					    else
					    {
					        framecount = 0;
					    }
					}
					#endregion
                }
            }	
        }
        else
        {

            // This mirrors the forward leg with the end points swapped and snaps to initpos at the
            // end; under reverseloop every return leg arms the delay.
            float _end;
            if(calculationFrameRate)
            {
                _end = (float)framecount / time;
            }
            else
            {
                _end = framecount / ((time / 1000f) * Application.targetFrameRate);
            }
            if (smoothStep)
            {
                transform.SetLocalPosition(Mathf.SmoothStep(endposx, initpos.x, _end), Mathf.SmoothStep(endposy, initpos.y, _end), transform.localPosition.z); //Tweenみたいな動き
            }
            else if (smoothDamp)
            {
                if (calculationFrameRate)
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, initpos.x, ref xVelocity, 0.25f * time / 60), Mathf.SmoothDamp(transform.localPosition.y, initpos.y, ref yVelocity, 0.25f * time / 60), transform.localPosition.z); //コントローラーキャラみたいな動き
                }
                else
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, initpos.x, ref xVelocity, 0.25f * time / 1000), Mathf.SmoothDamp(transform.localPosition.y, initpos.y, ref yVelocity, 0.25f * time / 1000), transform.localPosition.z); //コントローラーキャラみたいな動き
                }
            }
            else
            {
                transform.SetLocalPosition(Mathf.Lerp(endposx, initpos.x, _end), Mathf.Lerp(endposy, initpos.y, _end), transform.localPosition.z); //等速の動き
            }
            if (calculationFrameRate)
            {
                if (framecount >= time)
                {
					#region EndPos
                    transform.SetLocalPositionX(initpos.x);
                    transform.SetLocalPositionY(initpos.y);
					#endregion
					#region Loop Pattern
					// リバースして復路を移動しながらループする場合は移動する距離が同じだから
					// End位置に移動する時間も当然同じはず
					if(!reverseloop && !loop){
                        moveposend = true;
					}
					else if(reverseloop && !loop)
					{
						loopDelayCount++;
						_reverse = !_reverse;
						if(!_reverse){
							isDelaying = true;
						}
                            if (smoothStep)
                            {
                                framecount = 1;
                            }
                            else
                            {
                                framecount = 0;
                            }
					}
					else if(!reverseloop && loop)
					{
						loopDelayCount++;
						isDelaying = true;	
						
                            if (smoothStep)
                            {
                                framecount = 1;
                            }
                            else
                            {
                                framecount = 0;
                            }
					}
					
					#endregion
                }
            }
            else
            {
                if (framecount >= (((int)time / 1000f) * Application.targetFrameRate))
                {
					#region EndPos
                    transform.SetLocalPositionX(initpos.x);
                    transform.SetLocalPositionY(initpos.y);
					#endregion
					#region Loop Pattern
					if(!reverseloop && !loop){
                        moveposend = true;
					}
					else if(reverseloop && !loop)
					{
						loopDelayCount++;
						_reverse = !_reverse;
						if(!_reverse){
							isDelaying = true;
						}
                            if (smoothStep)
                            {
                                framecount = 1;
                            }
                            else
                            {
                                framecount = 0;
                            }
					}
					else if(!reverseloop && loop)
					{
						loopDelayCount++;
						isDelaying = true;
						
                            if (smoothStep)
                            {
                                framecount = 1;
                            }
                            else
                            {
                                framecount = 0;
                            }
					}
					#endregion
                }
            }
        }
      
    }
    /// <summary>
    /// The step is target minus current over the leg length in frames, e.g. 100 to 40 over 30
    /// frames gives -2. The coroutine adds it every frame, and Update keeps calling MovePos
    /// meanwhile unless moveposend is set.
    /// </summary>
    public void AutoMoveDisable(int _endposx, int _endposy, int _time)
    {
        var _addposx = 0f;
        var _addposy = 0f;

        if (transform.localPosition.x > _endposx)
        {
            _addposx = -(this.transform.localPosition.x - _endposx);
        }
        else
        {
            _addposx = _endposx - this.transform.localPosition.x;
        }
        if (calculationFrameRate)
        {
            _addposx = _addposx / _time;
        }
        else
        {
            _addposx = _addposx / (_time / 1000f * Application.targetFrameRate);
        }


        if (transform.localPosition.y > _endposy)
        {
            _addposy = -(this.transform.localPosition.y - _endposy);
        }
        else
        {
            _addposy = _endposy - this.transform.localPosition.y;
        }
        if (calculationFrameRate)
        {
            _addposy = _addposy / _time;
        }
        else
        {
            _addposy = _addposy / (_time / 1000f * Application.targetFrameRate);
        }
        StartCoroutine(MoveDisable(_endposx, _endposy, _addposx, _addposy, _time));
    }

    /// <summary>
    /// Yields null once per step, so there is one step per frame. The millisecond bound is a float,
    /// so 420 ms at 60 runs 26 steps. At the end it deactivates this object and activates
    /// _disableOnObject, which must be assigned.
    /// </summary>
    private IEnumerator MoveDisable(int _endposx, int _endposy, float _addposx, float _addposy, int _time)
    {
        var i = 0;
        if (calculationFrameRate)
        {
            for (; i < _time; i++)
            {
                transform.AddLocalPosition(_addposx, _addposy);
                yield return null;
            }
            if (i >= _time)
            {
                transform.SetLocalPositionX(endposx);
                transform.SetLocalPositionY(endposy);
                gameObject.SetActive(false);
                _disableOnObject.SetActive(true);
            }
        }
        else
        {
            for (; i < _time / 1000f * Application.targetFrameRate; i++)
            {
                transform.AddLocalPosition(_addposx, _addposy);
                yield return null;
            }
            if (i >= _time / 1000f * Application.targetFrameRate)
            {
                transform.SetLocalPositionX(endposx);
                transform.SetLocalPositionY(endposy);
                gameObject.SetActive(false);
                _disableOnObject.SetActive(true);
            }
        }
    }

    public void AutoMoveStopAllCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Starts a forward leg from vec, which becomes both the position and initpos; this is how a
    /// move begins when noStartMove is set. Pause flags and loop counters are left as they are.
    /// </summary>
    public void StartAutoMove(Vector3 vec)
    {
        moveposend = false;
        _reverse = false;
        framecount = 0;
        transform.localPosition = vec;
        initpos = vec;
        if (transform.localPosition.x > endposx)
        {
            addposx = -(this.transform.localPosition.x - endposx);
        }
        else
        {
            addposx = endposx - this.transform.localPosition.x;
        }
        if (calculationFrameRate)
        {
            addposx = addposx / time;
        }
        else
        {
            addposx = addposx / (time / 1000f * Application.targetFrameRate);
        }
        if (transform.localPosition.y > endposy)
        {
            addposy = -(this.transform.localPosition.y - endposy);
        }
        else
        {
            addposy = endposy - this.transform.localPosition.y;
        }
        if (calculationFrameRate)
        {
            addposy = addposy / time;
        }
        else
        {
            addposy = addposy / (time / 1000f * Application.targetFrameRate);
        }
    }
    public bool GetMovePosEnd()
    {
        return moveposend;
    }
    /// <summary>
    /// Read by another AutoMove's Inherit step.
    /// </summary>
    public int GetFrameCount()
    {
        return framecount;
    }
}
