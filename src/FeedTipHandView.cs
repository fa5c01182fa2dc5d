/*
 * Shows a pointing hand that demonstrates a drag along a list of points, then hides itself. The
 * object stays at zero scale until showFeedTipHandSignal arrives with a matching index and a point
 * array. It then places the optional arrow and circle markers and starts a coroutine that runs the
 * demonstration moveNum times. Each run returns the hand to the first point, optionally flips
 * through the hand sprites, and tweens toward the end. A completed run dispatches
 * feedTipHandFinishedSignal. hideFeedTipHandSignal cancels the tween and the coroutine, so no
 * finished signal is sent. The showTipEffect flag is shared between the handlers and the coroutine
 * and blocks a new show while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale.Zenmenia;
using TabTale;

public class FeedTipHandView : GameView
{
	/// <summary>
	/// Index this view answers to; show and hide signals carrying any other index are ignored.
	/// </summary>
	[SerializeField]
	int selfIndex;
	[Inject]
	public GameData gameData{ get; set; }
	/// <summary>
	/// Object that actually travels along the points; OnRegister falls back to this object when
	/// none is assigned.
	/// </summary>
	public GameObject moveParentObj;
	public int moveNum = 3;
	private Vector3[] movePoints;
	/// <summary>
	/// When true, every loop first steps through animSprites, e.g. 4 sprites at 0.2 s add 0.8 s
	/// before the move.
	/// </summary>
	public bool playHandAnimFirst = false;//先播放手的动画
	public float timeDuration = 1f;//效果显示时间
	public float changeHandTipSpriteDuration = 0.2f;
	public Image targetHandImage;
	public List<Sprite> animSprites;
	private Coroutine playAniCo;
	public Transform arrawTrans;
	public Transform circleTipTrans;
	/// <summary>
	/// True while PlayTipHandAnim runs; ProcessTipHandEvent refuses new requests until it is
	/// cleared by the coroutine end or by a hide.
	/// </summary>
	private bool showTipEffect = false;
	bool useLocalPos = false;

	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.showFeedTipHandSignal.AddListener (ProcessTipHandEvent);
		gameData.hideFeedTipHandSignal.AddListener (ProcessHideTipHandEvent);

		// Zero scale keeps the hand invisible until a show request arrives.
		transform.localScale = Vector3.zero;
		if (moveParentObj == null) {
			moveParentObj = gameObject;
		}
	}

	protected override void OnUnRegister ()
	{
		gameData.hideFeedTipHandSignal.RemoveListener (ProcessHideTipHandEvent);
		gameData.showFeedTipHandSignal.RemoveListener (ProcessTipHandEvent);
		base.OnUnRegister ();
	}
	
	private void ProcessTipHandEvent(int pIndex, bool pIsLocalPos, Vector3[] pPoints)
	{
		// A null array or a request while already playing is dropped rather than restarting the
		// animation.
		if (pIndex != selfIndex || pPoints == null || showTipEffect) {
			return;
		}

		useLocalPos = pIsLocalPos;
		transform.localScale = Vector3.one;
		movePoints = pPoints;
		if(useLocalPos){
			if (arrawTrans != null) {
				arrawTrans.localPosition = movePoints [0];
				// The arrow's up axis points from the last point back toward the first, e.g. start
				// (0,2,0) and end (0,0,0) give an upward arrow.
				arrawTrans.up = movePoints [0] - movePoints[movePoints.Length - 1];
			}
			moveParentObj.transform.localPosition = movePoints[0];
			if (circleTipTrans != null) {
				circleTipTrans.localPosition = movePoints[movePoints.Length - 1];
			}
		}else{
			if (arrawTrans != null) {
				arrawTrans.position = movePoints [0];
				arrawTrans.up = movePoints [0] - movePoints[movePoints.Length - 1];
			}
			moveParentObj.transform.position = movePoints[0];
			if (circleTipTrans != null) {
				circleTipTrans.position = movePoints[movePoints.Length - 1];
			}
		}
		// The handle is kept so ProcessHideTipHandEvent can stop this coroutine early.
		playAniCo = StartCoroutine(PlayTipHandAnim());
	}

	private void ProcessHideTipHandEvent(int pIndex)
	{
		if (pIndex != selfIndex) {
			return;
		}

		// Clearing the flag lets the next show request start again straight away.
		showTipEffect = false;
		LeanTween.cancel(moveParentObj);
		transform.localScale = Vector3.zero;
		if (playAniCo != null) {
			StopCoroutine(playAniCo);
		}
	}

	IEnumerator PlayTipHandAnim ()
	{
		showTipEffect = true;
		int pCurMoveNum = 0;
		while (pCurMoveNum < moveNum) 
		{
			if(useLocalPos){
				// Resetting to the first point each loop makes every repeat start from the same
				// place.
				moveParentObj.transform.localPosition = movePoints[0];
			}else{
				moveParentObj.transform.position = movePoints[0];
			}
			if(playHandAnimFirst){
				for(int i=0; i < animSprites.Count; i++){
					targetHandImage.sprite = animSprites[i];
					targetHandImage.SetNativeSize();
					yield return new WaitForSeconds(changeHandTipSpriteDuration);
				}
			}
			// With a single point there is nothing to travel to, so that loop only shows the
			// sprite animation, if any.
			if (movePoints.Length > 1) {
				MoveTipHand ();
				yield return new WaitForSeconds (timeDuration);
			}
			// Timing example: moveNum 3, four sprites at 0.2 s and timeDuration 1 give three loops
			// of 1.8 s, about 5.4 s in all.
			pCurMoveNum ++;
		}
		// The finished signal is sent only when at least one loop was requested.
		if (moveNum > 0) {
			gameData.feedTipHandFinishedSignal.Dispatch (selfIndex);
		}
		showTipEffect = false;
		transform.localScale = Vector3.zero;
	}

	void MoveTipHand ()
	{
		// Two or three points give a straight tween to the last point. Four or more give a spline
		// through the whole array. Each tween lasts timeDuration, which matches the wait in the
		// coroutine.
		switch (movePoints.Length) {
		case 0:
			if(useLocalPos){
				LeanTween.moveLocal (moveParentObj, Vector3.zero, timeDuration);
			}else{
				LeanTween.move (moveParentObj, Vector3.zero, timeDuration);
			}
			break;
		case 1:
		case 2:
		case 3:
			if(useLocalPos){
				LeanTween.moveLocal (moveParentObj, movePoints [movePoints.Length - 1], timeDuration);
			}else{
				LeanTween.move (moveParentObj, movePoints [movePoints.Length - 1], timeDuration);
			}
			break;
		default:
			if(useLocalPos){
				LeanTween.moveSplineLocal (moveParentObj, movePoints, timeDuration);
			}else{
				LeanTween.moveSpline (moveParentObj, movePoints, timeDuration);
			}
			break;
		}
	}
}
