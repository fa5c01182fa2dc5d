/*
 * Runs the crew selection overlay: page dots with one dot per crew group, arrow buttons, a select
 * button that reflects whether the current group is unlocked, and a darkening mask over the model.
 * InitUI must run first: it records the default parent of the movable panels, builds the dots and
 * hides everything. ShowPanelUI moves those panels to mOtherUIPanel, fades in the mask, fires
 * OnMaskShowOver and OnUIShowOver once each and reveals the controls, and HidePanel undoes this.
 * The current index and the group count come from gameData.
 */
using strange.extensions.signal.impl;
using System.Collections;
using System;
using System.Collections.Generic;
using TabTale;

using UnityEngine;
using UnityEngine.UI;
using TabTale.Zenmenia;

public class SelectCrewUIControl : GameView
{
	//默认位置
	Vector3 GuidePos = new Vector3(-60,0,0);

    [SerializeField]
    private GameObject mainUIPanel;//整体UI操作面板
    [SerializeField]
    private GameObject pages; //每页的小点
    [SerializeField]
    private GameObject pageSelect;//选中项

    /// <summary>
    /// 锁住页
    /// </summary>
    [SerializeField]
    private GameObject mCrewLockPanel;

    /// <summary>
    /// 脱衣服页中的蒙版
    /// </summary>
    [SerializeField]
    private Image mModelMask;

    /// <summary>
    /// 界面蒙版
    /// </summary>
    [SerializeField]
    private GameObject mPanelMask;
    /// <summary>
    /// 后退按钮
    /// </summary>
    [SerializeField]
    private GameObject mbackBtn;
    /// <summary>
    /// 需要切换到脱衣页的ui元素。以便提供空间交互
    /// </summary>
    [SerializeField]
    private GameObject[] mNeedChangePanelGroup;
    /// <summary>
    /// 手指引导
    /// </summary>
    [SerializeField]
    private GameObject mGuideFinger;

    /// <summary>
    /// 其他ui在同一显示层
    /// </summary>
    [SerializeField]
    private Transform mOtherUIPanel;

    /// <summary>
    /// 返回金币面板
    /// </summary>
    private Transform mDefaultUiPanel;


    private float screenwidthInGolbal;

    private Transform CameraRoot;  

    [SerializeField]
    private GameObject[] leftbtn;
    [SerializeField]
    private GameObject[] rightbtn;
    [SerializeField]
    private TallenorNameButtonView mSelectBtn;
    [SerializeField]
    private Sprite[]selectBtnState;


    /// <summary>
    /// Keyed by crew group index. When the entry for mCurIndex is missing or null, UpdateSelectBtn
    /// leaves the button unchanged and SlectButEnableState reports true.
    /// </summary>
    public Dictionary<int,CrewGroundControl> crewLockControlDic;

    private List<GameObject> pageitems;

    public Action OnMaskShowOver;
    public Action OnUIShowOver;

    private bool isShowSelectCrewPanel;

    public GameObject selectButton;

    #region Update
    [Inject]
    public GameData gameData { get; set; }

    /// <summary>
    /// Read from gameData on every access, so it follows the index the crew scene keeps.
    /// </summary>
    private int mCurIndex
    {
        get
        {
            return gameData.mCurSlectCrewInCrewScene;
        }
    }

    private int mCrewGroundCount
    {
        get
        {
            return gameData.crewGroupsList.Count;
        }
    }
    #endregion


    #region Init
    [Inject]
    public GameMainController mainCtrl { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel{ get; set;}



    /// <summary>
    /// Setting true dispatches false to silence character sounds, and setting false dispatches
    /// true; it dispatches on every set, even when the value is unchanged.
    /// </summary>
    public bool IsShowSelectCrewPanel
    {
        get
        {
            return isShowSelectCrewPanel;
        }
        set
        {
  
            isShowSelectCrewPanel = value;
            if (isShowSelectCrewPanel)
                gameData.mCharacterSoundSignal.Dispatch(false);
            else
                gameData.mCharacterSoundSignal.Dispatch(true);
        }
    }
    /// <summary>
    /// 初始化UI
    /// </summary>
    public void InitUI()
    {
        //准备返回金币页的信息
        mDefaultUiPanel  = mNeedChangePanelGroup[0].transform.parent;
        // mDefaultUiPanel, taken just above from the first panel's parent, must be captured before
        // any panel moves, because SetProgressBarUIPanel returns the panels there.
        InitPageBar();
        ControlAllUI(false);
        selectButton.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 更新分页
    /// </summary>
    private void InitPageBar()
    {
        if (pageitems == null)
        {
            pageitems = new List<GameObject>();
        }
        
        // page0 is the template dot, and one copy is added per further group; for example, 4
        // groups give page0 to page3. Calling this again appends more dots, since pageitems is not
        // cleared.
        GameObject item1 = pages.transform.FindChild("page0").gameObject;
        pageitems.Add(item1);

        for (int i = 1; i < mCrewGroundCount; i++)
        {
           GameObject item = CCTool.AddChild(pages, item1);
           item.name = "page" + i;
           pageitems.Add(item);
        }
    }

    /// <summary>
    /// 更新分页箭头位置
    /// </summary>
    private void UpdatePageSelectPos(int itemindex)
    {
        // An index at or beyond the dot count is ignored.
        if (pageitems == null || pageitems.Count<=itemindex)
        {
            return;
        }
    
        // Uses world position, so the dots must already be laid out; showPanelUIAnim waits to the
        // end of the frame before calling it.
        pageSelect.transform.position = pageitems[itemindex].transform.position;
    }
    public void UpdatePageSelectPos()
    {
        UpdatePageSelectPos(mCurIndex);
    }
    #endregion
    /// <summary>
    /// 更新选中状态
    /// </summary>
    public void UpdateSelectBtn()
    {
        if (isShowSelectCrewPanel==false)
        {
            return;
        }

        if (crewLockControlDic == null || crewLockControlDic.ContainsKey(mCurIndex) == false)
        {
            return;
        }

       

        CrewGroundControl groundControl = crewLockControlDic[mCurIndex];
        if (groundControl == null)
        {
            return;
        }

        // A locked group gets selectBtnState[1] and both select buttons disabled, and an unlocked
        // one gets selectBtnState[0], so the array needs at least two sprites.
        if (groundControl.IsUnLocked == false)
        {
            mSelectBtn.gameObject.GetComponent<Image>().sprite = selectBtnState[1];
            mSelectBtn.enabled = false;
            selectButton.GetComponent<TallenorNameButtonView>().enabled = false;
        }
        else
        {
            mSelectBtn.gameObject.GetComponent<Image>().sprite = selectBtnState[0];
            mSelectBtn.enabled = true;
            selectButton.GetComponent<TallenorNameButtonView>().enabled = true;
        }
    }

    public bool SlectButEnableState
    {
        get
        {
            if (crewLockControlDic == null || crewLockControlDic.ContainsKey(mCurIndex) == false)
            {
                return true;
            }
            CrewGroundControl groundControl = crewLockControlDic[mCurIndex];
            if (groundControl == null)
            {
                return true;
            }

            return groundControl.IsUnLocked;
        }
    }

    /// <summary>
    /// 更新按钮状态值供信号触发
    /// </summary>
    public void UpdateArrowBtn()
    {
        // Index 0 of each arrow array is shown and index 1 hidden, whatever the current page.
        leftbtn[0].SetActive(true);
        leftbtn[1].SetActive(false);

        rightbtn[0].SetActive(true);
        rightbtn[1].SetActive(false);

        UpdateSelectBtn();
    }
    /// <summary>
    /// 打开脱衣服相关操作UI界面
    /// </summary>
    public void ShowPanelUI()
    {
       StartCoroutine(showPanelUIAnim());     
    }

    /// <summary>
    /// 如果停留当前界面30秒则提示选择此界面
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowSelectBtnGuide()
    {
        yield return new WaitForSeconds(30);
        mGuideFinger.transform.position = mSelectBtn.transform.position;
    }

    IEnumerator showPanelUIAnim()
    {
        // Moves the listed panels onto mOtherUIPanel before the overlay appears.
        SetProgressBarUIPanel(false);
        mainUIPanel.SetActive(true);
        IsShowSelectCrewPanel = true;

        mPanelMask.SetActive(true);
        yield return  new WaitForSeconds(0.3f);

        mModelMask.gameObject.SetActive(true);
        // With a material, the mask alpha goes through its _Color via SetAlpha; otherwise the
        // Image alpha is tweened. Both end near 0.816 after 0.2 s.
        if (mModelMask.material != null)
        {
            LeanTween.value(gameObject, SetAlpha, 0, 0.8156863f, 0.2f);
        }
        else
        {
			LeanTween.alpha(mModelMask.GetComponent<RectTransform>(), 0.8156863f, 0.2f);
		}
        yield return new WaitForSeconds(0.2f);

        // The extra 0.7 s wait happens only when a handler is set, and the handler is cleared
        // afterwards so it fires once.
        if (OnMaskShowOver != null)
        {
            OnMaskShowOver();
            yield return new WaitForSeconds(0.7f);
            OnMaskShowOver = null;
        }

        mSelectBtn.transform.localScale = Vector3.zero;

        mSelectBtn.gameObject.SetActive(true);
        LeanTween.scale(mSelectBtn.gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic);

        UpdateArrowBtn();

        yield return  new WaitForSeconds(0.5f);
        pages.SetActive(true);
        pageSelect.SetActive(true);

        // Waiting to the end of the frame gives the just-activated dots their positions before the
        // selector is moved onto one.
        yield return new WaitForEndOfFrame();
        UpdatePageSelectPos();
        mCrewLockPanel.SetActive(true);
        // Touch input is enabled here, near the end of the sequence.
        mainCtrl.SetTouchEnable(true);     
        if (OnUIShowOver != null)
        {
            OnUIShowOver();
            OnUIShowOver = null;
        }

        // InitUI and HidePanel shrink selectButton to zero, so its scale is restored here.
        selectButton.SetActive(true);  
        selectButton.transform.localScale = Vector3.one;
        UpdateSelectBtn(); 
    }
    /// <summary>
    /// 设置遮罩alpha
    /// </summary>
    /// <param name="value"></param>
    private void SetAlpha(float value)
    {
        // Writes black with the given alpha into the material's _Color property.
        mModelMask.material.SetColor("_Color", new Color(0, 0, 0, value));
    }
    #region hide

    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void HidePanel()
    {    
        ControlAllUI(false);
        SetProgressBarUIPanel(true);
        IsShowSelectCrewPanel = false;

        // Resets whichever alpha path ShowPanelUI used, so the next fade starts from clear.
        if (mModelMask.material != null)
        {
            SetAlpha(0);
        }
        else
        {
            mModelMask.color = Color.clear;
        }
        mModelMask.gameObject.SetActive(false);

        mGuideFinger.transform.localPosition = GuidePos;

        selectButton.transform.localScale = Vector3.zero;
    }

    private void ControlAllUI(bool isshow)
    {
        mPanelMask.SetActive(isshow);
        mbackBtn.SetActive(isshow);

        mSelectBtn.gameObject.SetActive(isshow);
        selectButton.SetActive(isshow);
        foreach (GameObject item in leftbtn)
        {
            item.SetActive(isshow);
        }
        foreach (GameObject item in rightbtn)
        {
            item.SetActive(isshow);
        }
       
        pages.SetActive(isshow);
        pageSelect.SetActive(isshow);
        mCrewLockPanel.SetActive(isshow);

        // The guide finger is hidden along with the rest but never shown here; ShowGuide controls
        // that.
        if (isshow==false)
        {
            mGuideFinger.SetActive(isshow);
        }
    }
   

    public void ShowGuide(bool show)
    {
        mGuideFinger.SetActive(show);
    }

    /// <summary>
    /// 转换ui层级
    /// </summary>
    /// <param name="isDefault"></param>
    private void SetProgressBarUIPanel(bool isDefault)
    {
        // Each local position is saved and restored after SetParent, so panels keep the same
        // offset inside the new parent.
        foreach (GameObject item in mNeedChangePanelGroup)
        {
            Vector3 localpos = item.transform.localPosition;
            if (isDefault)
            {
                item.transform.SetParent(mDefaultUiPanel);
            }
            else
            {
                item.transform.SetParent(mOtherUIPanel);
            }           
            item.transform.localPosition = localpos;
        }
    }

    #endregion
}
