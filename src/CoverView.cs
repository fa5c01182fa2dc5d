/*
 * Shows one selectable cover as a UI image with either a normal or a selected sprite. Start picks
 * the sprite by comparing this cover's index with the current selection in GameData. The injected
 * selection-change signal repeats that comparison whenever the selection moves. A click, when the
 * popup allows it, stores this index as the selection, plays a child particle effect and a sound,
 * and logs an analytics event.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;

public class CoverView : GameView
{
	public Sprite mBGSpr_Normal;
	public Sprite mBGSpr_Select;
	
	public CoverIndex mCoverIndex;
	
	#region Life Cycle
	[Inject]
	public GameData mData{get;set;}
	
	[Inject]
	public SelectCoverChangeSignal mSelectCoverChangeSingnal{get;set;}
	
	[Inject]
	public SoundManager soundManager{get;set;}

	[Inject]
	public GamePluginManager pluginManager{get;set;}


	protected override void Awake ()
	{
		base.Awake ();
	} // end: Awake
	
	protected override void Start ()
	{
		base.Start();
		if(mCoverIndex == mData.CurSelectCoverIndex)
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
		}else
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Normal;
		}
	} // end: Start
		
	protected override void OnRegister ()
	{
		base.OnRegister ();
		mSelectCoverChangeSingnal.AddListener( selectCoverChange );
	} // end: OnRegister
	
	protected override void OnUnRegister ()
	{
		mSelectCoverChangeSingnal.RemoveListener( selectCoverChange );
		base.OnUnRegister ();
	} // end: OnUnRegister
	
	private void selectCoverChange(CoverIndex pSelectCoverIndex)
	{
		if(mCoverIndex == pSelectCoverIndex)
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
		}else
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Normal;
		}
	}
	#endregion
	
	public GameCoverShootCoverPopupView mPopupView;
	
	/// <summary>
	/// mPopupView must be assigned in the inspector. While its IsCanClick is false, a click changes
	/// nothing.
	/// </summary>
	public void CoverClicked()
	{
		if(!mPopupView.IsCanClick)
		{
			return;
		}
		mData.CurSelectCoverIndex = mCoverIndex;
		GetComponentInChildren<ParticleSystem>().Play();
		soundManager.PlaySound(CustomSoundMapping.Map.CoverShootSelectCover,SoundLayer.Main,false);

		// The logged value is read from GameData after this cover's index was stored as the
		// selection above.
		pluginManager.LogEvent( "Cover_Shoot_Selection" , 
		                       "Selected" , 
		                       mData.getCurSelectCoverFlurryName() );
	}
}
