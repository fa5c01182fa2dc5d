/*
 * Shows the completion stars beside a scene-entry button and keeps their count per scene in
 * recordStateModel. Init reads the stored count and, when it is positive, pops in the first star;
 * above one it also activates the multi-star object. ShowCompleteStar raises the count both in
 * memory and in the record. It then either calls endAction at once, or pops a star and flies
 * m_CompleteStarGo to a target with particle effects before calling endAction.
 */
using TabTale;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale.Plugins.Ads;
using TabTale.Zenmenia;

public class SceneEnterBtnStar : GameView
{
    private const string m_EnterStarKeyPrefix = "main_enter_star_num_";

    [SerializeField]
    private GameObject m_FirstStarGo;
    [SerializeField]
    private GameObject m_MultiStarGo;

    [SerializeField]
    private GameObject m_CompleteStarGo;

	private GameSceneID m_EnterSceneId = default(GameSceneID);
	private int m_EnterStarNum;

	private string prticlePresfabsName = "Particle System - Star Shine";
	private string lineParticlePrefabsName = "Particle System - Star ShineLine";

	[Inject]
    public GameRecordStateModel recordStateModel{ get; set; }

    public void Init(GameSceneID sceneId)
    {
        m_EnterSceneId = sceneId;
        m_EnterStarNum = recordStateModel.GetEnterSceneStarNum(m_EnterSceneId);
        if (m_EnterStarNum > 0)
        {
            if (m_EnterStarNum > 1)
            {
                m_MultiStarGo.SetActive(true);
            }

			StartCoroutine (ShowStar (m_FirstStarGo));
        }
    }

	public void ShowCompleteStar(bool withAnim,Transform targetTrans,Action endAction)
    {
		// The count rises before the star is chosen, so the first completion (count becomes 1)
		// animates m_FirstStarGo and later ones animate m_MultiStarGo.
		m_EnterStarNum++;
        recordStateModel.AddEnterSceneStarNum(m_EnterSceneId);

		if (withAnim == false) {
			if (endAction!=null) 
				endAction ();
			return;
		}

		GameObject starGo = m_EnterStarNum < 2 ? m_FirstStarGo : m_MultiStarGo;
       StartCoroutine (ShowStar (starGo, targetTrans, endAction));
	}

	/// <summary>
	/// Tints every Image under this object, including inactive ones.
	/// </summary>
	public void SetColor(Color color)
	{
		Image[] imagecomponents = GetComponentsInChildren<Image> (true);
		foreach (Image c in imagecomponents) {
			c.color = color;
		}
	}

	IEnumerator ShowStar(GameObject starGo,Transform targetTrans=null,Action endAction=null)
	{
		starGo.SetActive (true);
		starGo.transform.localScale = Vector3.zero;

		float time = 0.5f;
		LeanTween.scale (starGo, Vector3.one, time);
		yield return new WaitForSeconds (time);  

		if (targetTrans != null) {
			m_CompleteStarGo.SetActive (true);
			CCSound.Play ("1.06");
			// A line particle effect travels with the flying star and is destroyed 0.2 s after
			// arrival.
			GameObject lineEffectGo = CCTool.AddChild (m_CompleteStarGo, Resources.Load (lineParticlePrefabsName)as GameObject);
			lineEffectGo.layer = m_CompleteStarGo.layer;

			time = 0.5f;
			LeanTween.move (m_CompleteStarGo, targetTrans.position, time);
			yield return new WaitForSeconds (time);

			// targetTrans needs an Animation component, since Play is called on the result; it
			// plays when the star arrives.
			Animation anim = targetTrans.GetComponent<Animation> ();
			anim.Play ();
			GameObject effectGo = CCTool.AddChild (m_CompleteStarGo, Resources.Load (prticlePresfabsName) as GameObject);
			effectGo.layer = m_CompleteStarGo.layer;
			// Reparented to the star's parent while keeping its world position, so hiding
			// m_CompleteStarGo next does not hide the burst.
			effectGo.transform.SetParent (m_CompleteStarGo.transform.parent, true);
			ParticleSystem effect = effectGo.GetComponent<ParticleSystem> ();
			effect.Play ();

			m_CompleteStarGo.SetActive (false);
			yield return new WaitForSeconds (0.2f);
			Destroy (lineEffectGo);
			Destroy(effectGo);
		}
	
		if (endAction!=null) {
			endAction ();
		}
	}
}
