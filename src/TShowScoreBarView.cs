/*
 * Fills an Image as a score bar. Each TShowSendScoreSignal adds the score divided by
 * ScoreValueCount to fillAmount, and ScoreValueResetSignal empties the bar. Reaching full clamps
 * the fill to 1 and dispatches ScoreBarFullSignal.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using TabTale;


public class TShowScoreBarView : GameView
{

    [Inject]
    public TShowSendScoreSignal mTShowSendScoreSignal { get; set; }
    [Inject]
    public ScoreValueResetSignal mScoreValueResetSignal { get; set; }
    [Inject]
    public ScoreBarFullSignal mScoreBarFullSignal { get; set; }

    /// <summary>
    /// Score that fills the bar; being static, it is shared by every bar.
    /// </summary>
    public static int ScoreValueCount = 100;
    private Image mScoreBarImage;

    protected override void Start()
    {
        base.Start();
        mScoreBarImage = GetComponent<Image>();
        mScoreBarImage.fillAmount = 0;
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        mTShowSendScoreSignal.AddListener(addScore);
        mScoreValueResetSignal.AddListener(resetValue);

    }

    protected override void OnUnRegister()
    {
        mTShowSendScoreSignal.RemoveListener(addScore);
        mScoreValueResetSignal.RemoveListener(resetValue);
        base.OnUnRegister();
    }

    void resetValue()
    {
        mScoreBarImage.fillAmount = 0;
    }

    void addScore(int pScore)
    {
        // A full bar ignores scores until it is reset, so the full signal fires once per fill.
        // Example: at 0.9, a score of 40 adds 0.4, which clamps to 1 and dispatches the signal.
        if (mScoreBarImage.fillAmount >= 1)
            return;
        float tIncreaseValue = (float)pScore / (float)ScoreValueCount;
        if (mScoreBarImage.fillAmount + tIncreaseValue >= 1)
        {
            mScoreBarImage.fillAmount = 1;
            mScoreBarFullSignal.Dispatch();
        }
        else
        {
            mScoreBarImage.fillAmount += tIncreaseValue;
        }

    }

    /// <summary>
    /// Sets the fill directly from an absolute score, capped at 1.
    /// </summary>
    private void ScoreChange(int pScore)
    {
        float tAmount = pScore/(float)ScoreValueCount;
        if (tAmount > 1)
            tAmount = 1;
        mScoreBarImage.fillAmount = tAmount;
    }
}
