/*
 * Builds a small leaderboard excerpt around the player and shows it with trophy and rank-number
 * sprites. initRankData merges the recorded rank players with the player's own entry, sorts them
 * by fans and finds the player's position. initUI then picks the trophy tier and two neighbouring
 * entries and feeds them to the item rows, and SetRelationImage repeats the tier and the number on
 * the relation images. Data is built in OnRegister and the UI in Start, and both run again in that
 * order whenever refreshRankUISignal fires, sharing rankList, needShowList and myRankLevel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class MiniRankControl : GameView
{
	[Inject]
    public GameData gameData{get;set;}
    [Inject]
    public GameRecordStateModel recordStateModel{get;set;}
    [Inject]
    public GameMainController mainController{get;set;}
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal{get;set;}


	private List<RankList> rankList;
	/// <summary>
	/// Keyed by rankList index and rebuilt in initRankData; initUI adds to it with Dictionary.Add,
	/// which throws on a repeated key, so initUI runs once per rebuild.
	/// </summary>
	private Dictionary<int, RankList> needShowList;
	private int needshowindex;

	[SerializeField] Image trophyimage;
	[SerializeField] MiniRankItemControl[] itemsControl;
	[SerializeField] Image trophyRelationImage;
	[SerializeField] Image RankRelationImage;
	[SerializeField] Image RankTailRelationImage;

	protected override void OnRegister ()
	{
		base.OnRegister ();
		initRankData ();
		gameData.refreshRankUISignal.AddListener (onRefreshRankUIEvent);
	}

    protected override void Start()
    {
        base.Start();
        initUI();
    }

	protected override void OnUnRegister ()
	{
		gameData.refreshRankUISignal.RemoveListener (onRefreshRankUIEvent);
		base.OnUnRegister ();
	}

	private void onRefreshRankUIEvent()
	{
		initRankData ();
		initUI ();
	}

	private int myRankLevel = 99;

	private void initRankData()
	{
		// A negative stored rank becomes 99; this value is kept only when the player's entry is
		// missing from the list after the removal below.
		myRankLevel = recordStateModel.rankValue >= 0 ? recordStateModel.rankValue : 99;

		rankList = new List<RankList> ();
		needShowList = new Dictionary<int, RankList> ();

		// Recorded players go in from the last index down and the player's own entry goes last, so
		// on equal fans the stable OrderByDescending keeps that order.
		for (int i = mainController.GetRankPlayerCount - 1; i >= 0; i--) {
			RecordVideoData data = mainController.GetRecordVideoDataByIndex (i);
			rankList.Add (new RankList (data.showName,
				data.showTimesIndex,
				data.fansNum,
				false,
				i));
		}
        rankList.Add (new RankList ("Tallenor",
			recordStateModel.ShowVideoTotalNum,
			recordStateModel.fansValue,
			true,
			0));
			
		rankList = rankList.OrderByDescending (s => s.playerFans).ToList ();
		// Drops the entry with the most fans, so indices from here on are the ranks used below.
		rankList.RemoveAt (0);
        for (int i = 0; i < rankList.Count; i++)
        {
            if (rankList[i].isMy)
            {
                myRankLevel = i;
                // Key is the raw list index, the same way initUI keys the neighbours, so every
                // shown entry gets its own key.
                needShowList.Add(i, rankList[i]);
                break;
            }
        }
		myRankLevel = Mathf.Clamp (myRankLevel, 0, 99);
	}

	private void initUI()
	{
		//		ps:从1开始
		int showrankLevel = Mathf.Clamp (myRankLevel, 1, 99);

		// One tier per block of 20 ranks: 0-19 give 5 and 80-99 give 1. Rank 25 gives 5 - 1 = 4
		// and loads trophy_4.
		needshowindex = Mathf.Clamp (5 - myRankLevel / 20, 1, 5);

		string resultPath = "trophy_" + needshowindex;
		trophyimage.sprite = Resources.Load<Sprite>(resultPath);
		trophyimage.SetNativeSize ();

		// Two neighbours from the same 20-rank block join the player's row: the next two at
		// position 0, the previous two at 19, and otherwise one on each side. Rank 25 is position
		// 5, which adds indices 24 and 26; rankList must contain them or the indexer throws.
		int needShowitemIndex = myRankLevel % 20;

		if (needShowitemIndex == 0) {
			needShowList.Add (myRankLevel + 1, rankList [myRankLevel + 1]); //加一个
			needShowList.Add (myRankLevel + 2, rankList [myRankLevel + 2]); //加一个
		} else if(needShowitemIndex == 19) {
			needShowList.Add (myRankLevel - 1, rankList [myRankLevel - 1]); //减一个
			needShowList.Add (myRankLevel - 2, rankList [myRankLevel - 2]); //减一个
		}else
        {
			needShowList.Add (myRankLevel - 1, rankList[myRankLevel - 1]); //减一个
			needShowList.Add (myRankLevel + 1, rankList [myRankLevel + 1]); //加一个
		}

		// Sorted keys put the rows in rank order, and each key becomes that row's displayed
		// number; rows beyond the key count keep what they showed before.
		List<int> keylist = new List<int> (needShowList.Keys);
		keylist.Sort ();
		for (int i = 0; i < itemsControl.Length; i++) {

			if (i < keylist.Count) {
				itemsControl [i].InitRankInfo (needShowList [keylist[i]], keylist[i]);
			}
		}

		SetRelationImage ();
	}
		
	/// <summary>
	/// Repeats the tier and the block position on the relation images, using the same digit sprites
	/// as MiniRankItemControl.InitRankInfo and moving the tail image to follow the width of the
	/// number.
	/// </summary>
	private void SetRelationImage()
	{
		if (RankRelationImage != null) {
			string resultpath = "trophy_" + needshowindex;
            // Tier 1 sits at y 9, the other tiers at y 14.
            float x = needshowindex == 1 ? 9 : 14;
            var pos = RankRelationImage.transform.localPosition;
			pos.y = x;
			RankRelationImage.transform.localPosition = pos;
			RankRelationImage.sprite = Resources.Load<Sprite> (resultpath);
			RankRelationImage.SetNativeSize ();
		}

		if (trophyRelationImage != null) {
			int needShownum = myRankLevel % 20;
			string resultPath = string.Empty;

			var useFulPos = trophyRelationImage.transform.localPosition;
		
			// Positions 0-2 use one combined sprite and hide the tail, 19 shows 2 and 0, 9-18 show
			// 1 plus a units digit (13 gives 1 and 4), and 3-8 show one digit.
			switch (needShownum) {
			case 0:
			case 1:
			case 2:
				resultPath = ""+(needShownum + 1)+"_" + (needShownum + 1);
				useFulPos.x = 40;
                trophyRelationImage.transform.localPosition = useFulPos;
				trophyRelationImage.transform.localScale = Vector3.one * 0.7f;
				trophyRelationImage.sprite = Resources.Load<Sprite> (resultPath);
				trophyRelationImage.SetNativeSize ();

                //强制隐藏
				trophyRelationImage.transform.GetChild (0).localScale = Vector3.zero;
				RankTailRelationImage.gameObject.SetActive (false);
				break;
			case 19:
				resultPath = "2";
				useFulPos.x = 20;
                trophyRelationImage.transform.localPosition = useFulPos;
				trophyRelationImage.transform.localScale = Vector3.one * 0.7f;
				trophyRelationImage.sprite = Resources.Load<Sprite> (resultPath);
				trophyRelationImage.SetNativeSize ();

				resultPath = "0";
				trophyRelationImage.transform.GetChild (0).localPosition = Vector3.right * 35;
				trophyRelationImage.transform.GetChild (0).localScale = Vector3.one;
				trophyRelationImage.transform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> (resultPath);
				trophyRelationImage.transform.GetChild (0).GetComponent<Image> ().SetNativeSize ();

				RankTailRelationImage.gameObject.SetActive (true);
				useFulPos = RankTailRelationImage.transform.localPosition;
				useFulPos.x = 67;
				RankTailRelationImage.transform.localPosition = useFulPos;
				break;
			default:
				if (needShownum + 1 > 9) {
					resultPath = "1";
					useFulPos.x = 20;
					trophyRelationImage.transform.localPosition = useFulPos;
					trophyRelationImage.transform.localScale = Vector3.one * 0.7f;
					trophyRelationImage.sprite = Resources.Load<Sprite> (resultPath);
					trophyRelationImage.SetNativeSize ();

					resultPath = "" + (needShownum + 1) % 10;
					trophyRelationImage.transform.GetChild (0).localPosition = Vector3.right * 31;
					trophyRelationImage.transform.GetChild (0).localScale = Vector3.one;
					trophyRelationImage.transform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> (resultPath);
					trophyRelationImage.transform.GetChild (0).GetComponent<Image> ().SetNativeSize ();

					RankTailRelationImage.gameObject.SetActive (true);
					useFulPos = RankTailRelationImage.transform.localPosition;
					useFulPos.x = 62;
					RankTailRelationImage.transform.localPosition = useFulPos;
				} else {
					resultPath = "" + (needShownum + 1) % 10;
					useFulPos.x = 30;
					trophyRelationImage.transform.localPosition = useFulPos;
					trophyRelationImage.transform.localScale = Vector3.one * 0.8f;
					trophyRelationImage.sprite = Resources.Load<Sprite> (resultPath);
					trophyRelationImage.SetNativeSize ();

					//只能强制隐藏
					trophyRelationImage.transform.GetChild (0).localScale = Vector3.zero;
					RankTailRelationImage.gameObject.SetActive (true);
					useFulPos = RankTailRelationImage.transform.localPosition;
					useFulPos.x = 58f;
					RankTailRelationImage.transform.localPosition = useFulPos;
				}
				break;
			}
		}

	}
}
