/*
 * Shows a rank-up popup with the trophy and league images for the current rank level. Without the
 * full-version purchase, it also shows a scrollable grid of the items unlocked from the current
 * rank up to the last rank. Registration sets GameData.popupIsShow and unregistration clears it.
 * Start either fills the full-version images or waits a frame to build the grid and fit
 * topCamera's viewport to a marked area. AppearView scales the chosen background in, and
 * DiaAppearView scales everything out before the popup is destroyed and the close signal
 * dispatched.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale.Zenmenia;

public class GameRankUpUnlockPopupView : GameView {
	public GameObject grideUiParent;
	
	public GameObject itemUiPrefab;
	public Image cupImage;

	public Camera topCamera;
	/// <summary>
	/// Size in canvas units of the area that topCamera's viewport covers, centred on
	/// viewRectPointTrans.
	/// </summary>
	public Vector2 viewRectSize = new Vector2(700f,300f);
	public GameObject bgScaleParent;
	public GameObject itemScaleParent;
    public GameObject bgScaleParentFull;
	public Image cupImageFull;
    public Image leagueImage;
    public Image leagueImageFull;


	//左下角锚点UI	
    public GameObject bottomLeftAnchor;
	//2D-ui在3D中的位置点
    public GameObject viewRectPointTrans;

    [Inject]
    public GameData gameData { get; set;}

	[Inject]
	public GameMainController mainController{ get; set;}

    [Inject]
    public TallenorAssetsManager tallenorAssetsManager { get; set;}

    [Inject]
    public CloseRankAndVideoSignal closeSignal {get;set;}
	
	protected override void OnRegister()
	{
		base.OnRegister();

        gameData.popupIsShow = true;
	}
	
	protected override void OnUnRegister()
	{
        gameData.popupIsShow = false;
		base.OnUnRegister();
	}

	void Start(){
        
        if(StoreData.Instance.IsPurchased(GameProductID.FullVersion))	{
            // Trophy sprites are numbered in reverse while league sprites use the level directly;
            // for example, rank level 2 loads trophy_4 and league_2.
            Sprite cupSp = Resources.Load<Sprite>("trophy_" + (6 - mainController.curRankLevel).ToString());
            cupImageFull.sprite = cupSp;
            cupImageFull.SetNativeSize();
            // The item grid is hidden in the full-version layout.
            itemScaleParent.transform.localScale = Vector3.zero;

            cupSp = Resources.Load<Sprite>("league_" + mainController.curRankLevel.ToString());
            leagueImageFull.sprite = cupSp;
            leagueImageFull.SetNativeSize();
            
        }else{
            // Without the full version, the grid is built and the camera viewport fitted after a
            // frame delay.
            StartCoroutine(InitModelCameraViewportRect(topCamera));
        }
        
		StartCoroutine(AppearView());
	}

	IEnumerator AppearView(){
        // Both backgrounds start collapsed so that the chosen one can tween up from zero.
        bgScaleParentFull.transform.localScale = Vector3.zero;
        bgScaleParent.transform.localScale = Vector3.zero;

        if(StoreData.Instance.IsPurchased(GameProductID.FullVersion)){
            LeanTween.scale(bgScaleParentFull, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
        }else{
            LeanTween.scale(bgScaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
            // Scroll content is reassigned only after the 0.4 s tween; InitUI clears it while it
            // builds the grid.
            yield return new WaitForSeconds(0.4f);
            grideUiParent.GetComponentInParent<ScrollRect>().content = grideUiParent.GetComponent<RectTransform>();
        }
	}

    public void DiaAppearView(){
        LeanTween.scale(itemScaleParent, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack);
        // Only this tween calls ClosePopup, so closing always waits for the 0.4 s scale-out of
        // bgScaleParent, even in the full-version layout.
        LeanTween.scale(bgScaleParent, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(ClosePopup);

        LeanTween.scale(bgScaleParentFull, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack);
    }

    void ClosePopup()
    {
        Destroy(this.gameObject);

        // Unity destroys objects at the end of the frame, so this dispatch still runs after
        // Destroy is called.
        closeSignal.Dispatch();
    }

	void InitUI(){
		
		
		Sprite cupSp = Resources.Load<Sprite>("trophy_" + (6 - mainController.curRankLevel).ToString());
		cupImage.sprite = cupSp;
		cupImage.SetNativeSize();

        cupSp = Resources.Load<Sprite>("league_" + mainController.curRankLevel.ToString());
        leagueImage.sprite = cupSp;
        leagueImage.SetNativeSize();

		int num = 0;
		// Gathers unlock items for every rank from the current level up to but excluding lastRank;
		// num counts them across all ranks.
		for(int select = mainController.curRankLevel; select < mainController.lastRank; select++){
			List<RankUnlockItem> itemList = gameData.GetRankUnlockItemsByRank(select);
			for(int j = 0; j < itemList.Count; j++){

				num++;
				GameObject targetItem = Instantiate(itemUiPrefab);
				targetItem.transform.SetParent(grideUiParent.transform);
				targetItem.transform.localScale = Vector3.one;
				Image iconImg = targetItem.transform.FindChild("Image_icon").GetComponent<Image>();
                targetItem.transform.FindChild("Image_Bg").transform.localScale = Vector3.one * 1.3f;
                
                // Each icon takes one of three sources: a Tallenor asset holder's first image
                // path, a material path, or a texture path made into a sprite.
                if(itemList[j].isTallenorAssets){
                    TallenorAssetsHolder holder = tallenorAssetsManager.GetTallenorAssetsHolderById(itemList[j].iconPath);
                    if(holder != null){
                        string _path = holder.imageHolderList[0].imagePath;
                        // Color-changing icons get their own copy of the material, sized to its
                        // main texture, with no sprite.
                        if(holder.iconChangeColor){
                            Material mat = Resources.Load(_path, typeof(Material)) as Material;
                            mat = Instantiate(mat);
                            iconImg.material = mat;
                            Vector2 _v = new Vector2(mat.GetTexture("_MainTex").width, mat.GetTexture("_MainTex").height);
                            iconImg.GetComponent<RectTransform>().SetSize(_v);
                            iconImg.sprite = null;
                        }else{
                            Sprite tmpSp = new Sprite();
                            Texture2D tmpT2d = Resources.Load(_path, typeof(Texture2D)) as Texture2D;
                            // The sprite uses the full texture with its pivot at the bottom-left
                            // corner.
                            tmpSp = Sprite.Create(tmpT2d, new Rect(0, 0, tmpT2d.width, tmpT2d.height), Vector2.zero);
                            
                            iconImg.sprite = tmpSp;
                            iconImg.color = Color.white;
                            iconImg.SetNativeSize();
                        }

                        
                    }
                }
                else if(itemList[j].isMatIcon){
                    iconImg.sprite = null;
                    Material mat = Instantiate(Resources.Load(itemList[j].iconPath, typeof(Material))) as Material;
                    iconImg.material = mat;
                    Vector2 _v = new Vector2(mat.GetTexture("_MainTex").width, mat.GetTexture("_MainTex").height);
                    iconImg.GetComponent<RectTransform>().SetSize(_v);
                }else{
				    Sprite reSp = new Sprite();
				    Texture2D tmpT2d = Resources.Load(itemList[j].iconPath, typeof(Texture2D)) as Texture2D;
				    reSp = Sprite.Create(tmpT2d, new Rect(0,0,tmpT2d.width, tmpT2d.height), Vector2.zero);
				    iconImg.sprite = reSp;
				    iconImg.color = Color.white;
				    iconImg.SetNativeSize();
                }
                
				iconImg.transform.localScale = itemList[j].localScale;
				iconImg.transform.localEulerAngles = itemList[j].localEulr;
			}
		}

		// Scroll content is detached while the grid is resized and moved; AppearView reattaches
		// it.
		grideUiParent.GetComponentInParent<ScrollRect>().content = null;
		grideUiParent.GetComponentInParent<Mask>().enabled = true;
		GridLayoutGroup gridUiGroup = grideUiParent.GetComponent<GridLayoutGroup>();
		// Items fill two rows, so columns = ceil(num/2); for example, 5 items give 3 columns and a
		// width of 3*cell.x + 2*spacing.x + 20.
		int temI = Mathf.CeilToInt(num * 0.5f);
		float width = (temI * gridUiGroup.cellSize.x + (temI - 1) * gridUiGroup.spacing.x + 20f);
		grideUiParent.GetComponent<RectTransform>().SetWidth(width);
		// Places the grid 1.6 times its width to the right of its local origin.
		grideUiParent.transform.localPosition = Vector3.right * width * 1.6f;
		// Turning the layout group off and on again makes it lay out the newly added children.
		gridUiGroup.enabled = false;
		gridUiGroup.enabled = true;
		// The template object is destroyed once every item has been cloned from it.
		Destroy(itemUiPrefab);
        
    }

    IEnumerator InitModelCameraViewportRect(Camera pCamera)
    {
        // Waits one frame before building the grid and reading canvas rect sizes.
        yield return new WaitForEndOfFrame();
        //获得根scaler组件
        InitUI();
        RectTransform pRootRectTrans = pCamera.GetComponentInChildren<CanvasScaler>().GetComponent<RectTransform>();
        if (pRootRectTrans == null)
        {
            Debug.LogError("Parent Size Not Get !");
            yield break;
        }
        float pScreenSizeX = pRootRectTrans.rect.width;
        float pScreenSizeY = pRootRectTrans.rect.height;

        //获得主界面上左下角锚点的位置偏移
        Vector3 pViewRectPos = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);

        Debug.LogWarning("rect size parent ["
        + pScreenSizeX + "," + pScreenSizeY + "]"
        + pViewRectPos);

        // Turns the rect's bottom-left corner, clamped to zero or more, into a viewport fraction;
        // for example, centre x 500, width 700 and canvas 1000 give 150/1000 = 0.15.
        float pX = Mathf.Clamp(
        pViewRectPos.x - viewRectSize.x * 0.5f, 0, float.MaxValue)
        / pScreenSizeX;
        float pY = Mathf.Clamp(
        pViewRectPos.y - viewRectSize.y * 0.5f, 0, float.MaxValue)
        / pScreenSizeY;
        // Width and height as fractions of the canvas; for example, 700 on a 1000-wide canvas
        // gives 0.7.
        var pWid = (viewRectSize.x / pScreenSizeX);
        var pHeight = (viewRectSize.y / pScreenSizeY);

        Rect pCameraRect = new Rect(pX, pY, pWid, pHeight);
        pCamera.rect = pCameraRect;
        // With no clear, the camera draws over what is already rendered instead of erasing it.
        pCamera.clearFlags = CameraClearFlags.Nothing;
        Debug.LogWarning("rect size " + pCameraRect);


    }

}
