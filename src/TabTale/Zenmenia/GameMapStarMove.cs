using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	// this signal is for knowing the star animation is finish
	// if the target is last in this level
	// this signal is to tell the game should play gift animation
	public class MapStarFlyFinishSignal : Signal{}

	/// <summary>
	/// Star that flies to the map target, shines, pulses the target and then destroys itself. Each
	/// instance dispatches MapStarFlyFinishSignal exactly once.
	/// </summary>
	public class GameMapStarMove : GameView
	{
		//the target that the star is going to move
		public Transform targetPos;
		public GameSceneID  sceneId;
		private string pId;
		private bool mIsUnlocked;
        string prticlePresfabsName = "Particle System - Star Shine";

		#region strange Register
		[Inject]
		public MapStarFlyFinishSignal starFinish { get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public GameData gameData{ get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }


		[Inject]
		public GamePluginManager pluginManager { get; set; }
		#endregion

		void Start(){
			StartCoroutine (FlyStar ());
		}


		IEnumerator FlyStar(){
			yield return new WaitForSeconds(0.1f);
			soundManager.PlaySound (CustomSoundMapping.Map.ClickStarFlyToMapButton, SoundLayer.Main,false);

			//to initialize the star move parameters
			if (targetPos.parent != null) {
				// The star is reparented into the target's parent space so that moveLocal to
				// targetPos.localPosition lands on the target. When the target has no parent, the
				// star goes under the target itself.
				this.gameObject.transform.parent = targetPos.parent;
			} else {
				this.gameObject.transform.parent = targetPos;
			}
			LeanTween.moveLocal (this.gameObject, targetPos.localPosition, 0.6f);
			LeanTween.scale (this.gameObject, Vector3.one, 0.6f);
			// This wait matches the 0.6 s tweens, so the shine starts on arrival.
			yield return new WaitForSeconds (0.6f);

			//flying the star
			GameObject effect = CCTool.AddChild (this.gameObject, Resources.Load (prticlePresfabsName) as GameObject);
			ParticleSystem particle = effect.GetComponent<ParticleSystem> ();
			effect.layer = this.gameObject.layer;
			particle.Play ();
			this.gameObject.GetComponent<Image> ().enabled = false;
			soundManager.PlaySound (CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main,false);

			//the target move owing to the star
			GameObject targetscale = targetPos.gameObject;
			// The original scale is captured so the pulse returns to it. This takes 0.2 s up to
			// 1.2 times the scale and 0.2 s back.
			Vector3 scale = targetscale.transform.localScale;
			LeanTween.scale (targetscale, scale * 1.2f, 0.2f);
			yield return new WaitForSeconds (0.2f);
			LeanTween.scale (targetscale, scale, 0.2f);
			yield return new WaitForSeconds (0.2f);
			starFinish.Dispatch ();
			// The star is destroyed after the finish signal, so listeners still see it during
			// dispatch.
			Destroy (this.gameObject);
		}
	}
}
