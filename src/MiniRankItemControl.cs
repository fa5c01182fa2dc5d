/*
 * Shows one leaderboard row: Awake looks up its background, name and rank-number images by child
 * name, then InitRankInfo fills them from an entry and turns the row number into digit sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class MiniRankItemControl : GameView 
{
	private Image itemBgImage;
	private Text name;
	private Image rankNum;

	public RankList myRankInfo;
	private Sprite recordSprite;

	protected override void Awake ()
	{
		base.Awake ();

		itemBgImage = transform.FindChild ("itemBG").GetComponent<Image> ();
		name = transform.FindChild ("name").GetComponent<Text> ();
		rankNum = transform.FindChild ("rankNum").GetComponent<Image> ();

		// Keeps the prefab's background so that rows not belonging to the player can restore it
		// when a row is filled again.
		recordSprite = itemBgImage.sprite;
	}

	public void InitRankInfo(RankList info, int rankimgNum)
	{
		myRankInfo = info;
		if (myRankInfo.isMy) {
			itemBgImage.sprite = Resources.Load<Sprite> ("ranking bar_s");
			// The player's row shows the current character name, not the stored "Tallenor" entry name.
			name.text = GameData.Instance.curCharacterName;
		} else {
			name.text = info.playerName;
			itemBgImage.sprite = recordSprite;
		}

		// Displays the position inside a block of 20 plus one, so numbers run 1-20: 0-2 use a
		// combined sprite such as 2_2 for position 1, 19 shows 2 and 0, 9-18 show 1 and the units
		// digit (13 gives 1 and 4), and 3-8 show a single digit.
		int needshowImg = rankimgNum % 20;
		string resultpath = string.Empty;
		Vector3 useFulPos = rankNum.transform.localPosition;
		switch (needshowImg) {
		case 0:
		case 1:
		case 2:
			resultpath = ""+(needshowImg + 1)+"_" + (needshowImg + 1);
			useFulPos.x = -60;
			rankNum.transform.localPosition = useFulPos;
			rankNum.sprite = Resources.Load<Sprite> (resultpath);
			rankNum.SetNativeSize ();

//			强制隐藏
			rankNum.transform.GetChild (0).localScale = Vector3.zero;
			break;
		case 19:
			resultpath = "2";
			useFulPos.x = -75;
			rankNum.transform.localPosition = useFulPos;
			rankNum.sprite = Resources.Load<Sprite> (resultpath);
			rankNum.SetNativeSize ();

			resultpath = "0";
			rankNum.transform.GetChild (0).localPosition = Vector3.right * 35;
			rankNum.transform.GetChild (0).localScale = Vector3.one;
			rankNum.transform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> (resultpath);
			rankNum.transform.GetChild (0).GetComponent<Image> ().SetNativeSize ();

			break;
		default:
			if (needshowImg + 1 > 9) {
				resultpath = "1";
				useFulPos.x = -75;
				rankNum.transform.localPosition = useFulPos;
				rankNum.sprite = Resources.Load<Sprite> (resultpath);
				rankNum.SetNativeSize ();

				resultpath = ""+((needshowImg + 1) % 10);
				rankNum.transform.GetChild (0).localPosition = Vector3.right * 31;
				rankNum.transform.GetChild (0).localScale = Vector3.one;
				rankNum.transform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> (resultpath);
				rankNum.transform.GetChild (0).GetComponent<Image> ().SetNativeSize ();

			} else {
				resultpath = "" + (needshowImg + 1) % 10;
				useFulPos.x = -60;
				rankNum.transform.localPosition = useFulPos;
				rankNum.sprite = Resources.Load<Sprite> (resultpath);

				//只能强制隐藏
				rankNum.SetNativeSize ();
				rankNum.transform.GetChild (0).localScale = Vector3.zero;
			}
			break;
		}
	}
}
