/*
 * Changes the look of a scene object depending on whether the store reports gameProductId as
 * purchased. At Start, when it is, a ThreeDim object has its mesh colors dimmed, with the
 * originals saved per material in mMatColor, and a UI object is deactivated. OnPurchase waits to
 * the end of the frame and, if the product is then not reported as purchased, restores the saved
 * colors or reactivates the UI object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class MapSceneLockView : GameView
	{
		[Inject]
		public InventoryStateModel	inventoryStateModel	{get;set;}

		[Inject]
		public GameData	gameData	{get;set;}

		[Inject]
		public GameMainController	mainController	{get;set;}

		public LockGameObjectType	lockType;
		public GameProductID	gameProductId;

		private Dictionary<Material, Dictionary<string, Color>> mMatColor ;
		/// <summary>
		/// Divisor used for dimming: a _Color of (0.8, 0.6, 0.4, 1) becomes (0.4, 0.3, 0.2, 1), and
		/// _TintColor also has its alpha halved.
		/// </summary>
		private float	_ColorScale	=	2;


		protected override void Start ()
		{
			base.Start ();
			mMatColor = new Dictionary<Material, Dictionary<string, Color>>();

			if( getSceneHasLocked ){
				if( lockType == LockGameObjectType.ThreeDim ){
					InitThreeDimRenderer();
				}else{
					transform.gameObject.SetActive( false );
				}
			}
		}

		protected override void OnRegister ()
		{
			base.OnRegister ();
		}

		protected override void OnUnRegister ()
		{
			base.OnUnRegister ();
		}

		public void OnPurchase( ItemConfigData purchasedItem )
		{
			// The coroutine runs on mainController, since a deactivated UI object could not start
			// one itself.
			mainController.StartCoroutine(ResetGo());
		}

		IEnumerator ResetGo(){
			yield return new WaitForEndOfFrame();
			if( !getSceneHasLocked ){
				if( lockType == LockGameObjectType.ThreeDim ){
					ResetThreeDimRenderer();
				}else if( lockType == LockGameObjectType.UI ){
					transform.gameObject.SetActive( true );
				}
			}
		}

		bool getSceneHasLocked{
			get{ 
				return StoreData.Instance.IsPurchased (gameProductId);
			}
		}
			 
		#region 3D Object 
		private void InitThreeDimRenderer()
		{
			MeshRenderer[] lockMeshArray	=	transform.GetComponentsInChildren<MeshRenderer>( );
			for( int i = 0; i < lockMeshArray.Length; i ++ ){
				// Renderer.materials gives this renderer its own material instances, so the same
				// Material objects come back in ResetThreeDimRenderer to serve as keys.
				Material[] mats	=	lockMeshArray[i].materials;
				for( int j = 0; j < mats.Length; j ++ ){
					Dictionary<string, Color>	colorDic	=	new Dictionary<string, Color>();
					if( mats[j].HasProperty( "_Color" ) ){
						Color color = mats[j].GetColor("_Color");
						colorDic.Add( "_Color", color );
						color = new Color( color.r / _ColorScale, color.g / _ColorScale, color.b / _ColorScale, color.a );
						mats[j].SetColor( "_Color", color );
					}
					if( mats[j].HasProperty( "_TintColor" ) ){
						Color color = mats[j].GetColor("_TintColor");
						colorDic.Add( "_TintColor", color );
						color = new Color( color.r / _ColorScale, color.g / _ColorScale, color.b / _ColorScale, color.a / _ColorScale );
						mats[j].SetColor( "_TintColor", color );
					}
					// Specular and reflection colors are saved and set to black rather than
					// scaled.
					if( mats[j].HasProperty( "_SpecColor" ) ){
						colorDic.Add( "_SpecColor", mats[j].GetColor("_SpecColor") );
						mats[j].SetColor( "_SpecColor", Color.black );
					}
					if( mats[j].HasProperty( "_ReflectColor" ) ){
						colorDic.Add( "_ReflectColor", mats[j].GetColor("_ReflectColor") );
						mats[j].SetColor( "_ReflectColor", Color.black );
					}
					// Only materials with at least one of the four properties are recorded, so all
					// others are skipped on reset.
					if( colorDic.Count > 0 ){
						mMatColor.Add( mats[j], colorDic );
					}
					colorDic	=	null;
				}
			}
		}

		private void ResetThreeDimRenderer()
		{
			MeshRenderer[] lockMeshArray	=	transform.GetComponentsInChildren<MeshRenderer>( );
			for( int i = 0; i < lockMeshArray.Length; i ++ ){
				Material[] mats	=	lockMeshArray[i].materials;
				for( int j = 0; j < mats.Length; j ++ ){
					if( mMatColor.ContainsKey( mats[j] ) ){
						foreach( KeyValuePair<string, Color> pair in mMatColor[mats[j]] ){
							if( mats[j].HasProperty( pair.Key ) ){
								mats[j].SetColor( pair.Key, pair.Value );
							}
						}
					}
				}
			}
		}
		#endregion
	}

	public enum LockGameObjectType
	{
		ThreeDim,
		UI
	}
}
