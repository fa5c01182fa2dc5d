 /*
  * Draws a fill progress bar that floats over a 3D object and animates toward new percentages.
  * Each LateUpdate projects flowTransform through the model camera into UI-camera space.
  * setProgressPrecent starts a 0.5 s LeanTween of the fill, and its callback updateImage keeps
  * progressPrecent current. After the wait, the coroutine dispatches ProgressBarSignal with the
  * target and stores that target exactly.
  */
 using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;

public class ProgressBarControl : GameView
{
    public Camera mUICamera;
    Transform _flowTransform;
    float distance;
    public Camera mModelCamera;

    int mprecent;
    public Sprite[] progressSprites;
    public Image ProgressMainImage;
    [SerializeField] Text progressNum;
    [SerializeField] GameObject fullEffect;
    public Vector3 offerset;

    public Transform flowTransform
    {
        get {
            return _flowTransform;
        }
        set {
            _flowTransform = value;
            if (value != null)
            {
                // Records the camera-to-target depth at the moment of assignment as the reference
                // scale for the offset; mModelCamera must be set before assigning.
                distance = Mathf.Abs(mModelCamera.transform.position.z - _flowTransform.position.z);
            }
        }
    }
    public int progressPrecent
    {
        get
        {
            return mprecent;
        }
        set
        {
            mprecent = value;
        }
    }

    [Inject]
    public ProgressBarSignal mProgressBarSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    
    protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
    }


    void LateUpdate()
    {
        if (flowTransform == null)
        {
            return;
        }
        UpdateProgerssBarPos();
    }

    protected override void Start()
    {
        base.Start();
        ShowFullAnim(false);
    }

    void UpdateProgerssBarPos()
    {
        Vector3 screenPos = mModelCamera.WorldToScreenPoint(flowTransform.position);
        Vector3 worldPos = mUICamera.ScreenToWorldPoint(screenPos);
        float newDist = Mathf.Abs(mModelCamera.transform.position.z - _flowTransform.position.z);
        // The y offset shrinks as the target moves away: set at depth 10 and now at 20 gives 0.5,
        // so an offset.y of 2 becomes 1.
        float realtion = distance / newDist;
        Vector3 newOffer = new Vector3(offerset.x, offerset.y*realtion, offerset.z);
        transform.position = worldPos + newOffer;
    }
    public void setProgressPrecent(int precent)
    {
        StartCoroutine(progressBarAnim(precent));
    }
    public void UpdateProgeress()
    {
        setProgressPrecent(gameData.GetProressPrecent());
    }

    IEnumerator progressBarAnim(int precent)
    {
        float curAmount = (progressPrecent) / 100f;
        float targetAmount = (precent) / 100f;
        // Stops any running tween on this object so a new call does not fight the previous one;
        // the new tween starts from progressPrecent, wherever the previous one left it.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, updateImage, curAmount, targetAmount, 0.5f);
        progressNum.text = string.Format("{0}/{1}", gameData.mCurGetStarNum, GameData.MaxStarNum);
        yield return new WaitForSeconds(0.5f);
        mProgressBarSignal.Dispatch(precent);
        // updateImage truncates when casting to int, so a value such as 28.99 would read 28; this
        // stores the exact target.
        progressPrecent = precent;
    }

    public void ShowFullAnim(bool show)
    {
        if (fullEffect == null)
        {
            return;
        }

        if (show)
        {
            // Showing the effect needs progressPrecent at 100 or more, while hiding it always goes
            // through.
            if (progressPrecent < 100)
            {
                return;
            }
            else
            {
                fullEffect.SetActive(show);
            }
        }
        else
        {
            fullEffect.SetActive(show);
        }
    }

    public void updateImage(float value)
    {
        ProgressMainImage.fillAmount = value;
        progressPrecent =(int) (value * 100);
    }
    private void UpdateProgressSprite()
    {
        int percent = gameData.GetProressPrecent();
        // 0-33 picks the first sprite, 34-99 the second, and 100 and above the third, so
        // progressSprites needs at least three entries.
        if (percent <= 33)
        {
            ProgressMainImage.sprite = progressSprites[0];
        }
        else if (percent > 33 && percent < 100)
        {
            ProgressMainImage.sprite = progressSprites[1];
        }
        else if(percent >= 100)
        {
            ProgressMainImage.sprite = progressSprites[2];
        }
    }

    public void updateStatus(int pCurNum, int pMaxNum)
    {
        progressNum.text = string.Format("{0}/{1}", pCurNum, pMaxNum);
        // Float division avoids integer truncation: 3 of 5 gives 0.6 and 60 percent. pMaxNum must
        // be nonzero, or the fill becomes non-finite.
        float targetAmount = (float)pCurNum / (float)pMaxNum;
        ProgressMainImage.fillAmount = targetAmount;
        progressPrecent = (int)(targetAmount * 100);
    }


    public void setProgressPrecent(int pCurNum, int pMaxNum)
    {
        StartCoroutine(progressBarAnimByNum(pCurNum, pMaxNum));
    }

    IEnumerator progressBarAnimByNum(int pCurNum, int pMaxNum)
    {
        // Works like progressBarAnim, but the target percent and the label come from the counts
        // passed in rather than from gameData.
        int precent = (int)((float)pCurNum / (float)pMaxNum * 100);
        float curAmount = (progressPrecent) / 100f;
        float targetAmount = (precent) / 100f;
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, updateImage, curAmount, targetAmount, 0.5f);
        progressNum.text = string.Format("{0}/{1}", pCurNum, pMaxNum);
        yield return new WaitForSeconds(0.5f);
        mProgressBarSignal.Dispatch(precent);
        progressPrecent = precent;
    }
}
