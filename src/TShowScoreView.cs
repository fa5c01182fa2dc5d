/*
 * Shows each score sent by TShowScoreChangeSignal in this object's Text and replays its default
 * Animation on every change; Start shows 0.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using TabTale;


public class TShowScoreView : GameView
{

    [Inject]
    public TShowScoreChangeSignal tShowScoreChangeSignal { get; set; }
    private Text mScoreText;
    private Animation mScoreAni;
    protected override void Start()
    {
        base.Start();
        mScoreText = GetComponent<Text>();
        mScoreAni = GetComponent<Animation>();
        mScoreText.text = "0";
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        // The listener is removed in OnUnRegister, so an unregistered view receives no updates.
        tShowScoreChangeSignal.AddListener(ScoreChange);
    }

    protected override void OnUnRegister()
    {
        tShowScoreChangeSignal.RemoveListener(ScoreChange);
        base.OnUnRegister();
    }

    /// <summary>
    /// The value replaces the text rather than adding to it.
    /// </summary>
    private void ScoreChange(int pScore)
    {
        mScoreText.text = pScore.ToString();
        mScoreAni.Play();
    }
}
