/*
 * Persists the player's game record: counters, first-time flags, tutorial steps, achievement
 * lists, per-scene tallies and free-form key/value data, all held in the GameRecordData instance
 * _data inherited from StateModel. Nearly every setter and mutator writes to _data and calls Save
 * straight away, so each assignment persists on its own. A second store sits inside _data.SaveStr
 * as JSON: JsData parses it once and caches the tree, SetData edits that tree, and StateSave
 * writes it back before saving. AppIsNewInstalled compares the stored app version with the running
 * bundle version and records the new one when it has moved forward.
 */
using UnityEngine;
using System;
using TabTale;
using LitJson;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Reads return live _data values; a caller that changes a returned list or the JsData tree
    /// directly must still trigger a Save for the change to persist.
    /// </summary>
    public class GameRecordStateModel : StateModel<GameRecordData>
    {
        public GameRecordStateModel()
        {

        }
        #region exchange
        public bool getCanRateus()
        {
            return _data.canRateUs; 
        }

        /// <summary>
        /// With pCanSave false the change stays in memory only, so a caller can batch it with later
        /// edits; it is written out by the next Save from any other setter.
        /// </summary>
        public void setCanRateus(bool pCanRateus, bool pCanSave)
        {
            _data.canRateUs = pCanRateus;
            if (pCanSave)
            {
                this.Save();
            }
        }
        #endregion


        /// <summary>
        /// Parsed from SaveStr only on the first read and then reused, so later changes to SaveStr
        /// made elsewhere are not seen; edits go through this tree and StateSave serializes it
        /// back.
        /// </summary>
        public JsonData JsData
        {
            get
            {
                if (m_JsData == null)
                {
                    m_JsData = JsonMapper.ToObject(_data.SaveStr);
                }
                return m_JsData;
            }
        }

        /// <summary>
        /// Cache behind JsData; null until the first read.
        /// </summary>
        JsonData m_JsData;

        /// <summary>
        /// Reading this has a side effect: when the stored version is older, it stores the running
        /// version and saves, so it is true only on the first read after an update or first
        /// install. Example: stored null and running "2.0" compares "" with "2", which cannot both
        /// parse as numbers, so string comparison gives below zero and true; a second read compares
        /// "2.0" with "2.0" and returns false.
        /// </summary>
        public bool AppIsNewInstalled
        {
            get
            {
                // Dot-separated parts are compared numerically, so "1.10" is newer than "1.9".
                bool result = CompareVersions(_data.appVersion, TallenorCurrentBundleVersion.version) < 0;
                // The stored version only moves forward; a stored version newer than the running
                // build is left as it is and the property reads false.
                if (result)
                {
                    _data.appVersion = TallenorCurrentBundleVersion.version;
                    Save();
                }
                return result;
            }
        }

        /// <summary>
        /// Returns below zero, zero or above zero as a is older than, equal to or newer than b,
        /// decided by the first dot-separated part that differs.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            // Null becomes an empty string, which splits into a single empty part.
            string[] pa = (a ?? string.Empty).Split('.');
            string[] pb = (b ?? string.Empty).Split('.');
            int n = Math.Max(pa.Length, pb.Length);
            for (int i = 0; i < n; i++)
            {
                // The shorter version is padded with "0", so "1.2" and "1.2.0" compare equal.
                string sa = i < pa.Length ? pa[i] : "0";
                string sb = i < pb.Length ? pb[i] : "0";
                int na, nb;
                int c;
                // Only when both parts parse as integers are they compared numerically; otherwise
                // the texts go to culture-sensitive string.Compare, so part "2b" against "3"
                // compares as text and "2b" sorts first.
                if (int.TryParse(sa, out na) && int.TryParse(sb, out nb))
                {
                    c = na.CompareTo(nb);
                }
                else
                {
                    c = string.Compare(sa, sb);
                }
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        public string AppVersion
        {
            get
            {
                return _data.appVersion;
            }
        }

        /// <summary>
        /// Like the other plain counters and flags here, each assignment saves at once; totalTime++
        /// therefore reads, adds one and triggers one Save.
        /// </summary>
        public int totalTime
        {
            get
            {
                return _data.totalTime;
            }
            set
            {
                _data.totalTime = value;
                Save();
            }
        }

        public int totalSessionNum
        {
            get
            {
                return _data.totalSessionNum;
            }
            set
            {
                _data.totalSessionNum = value;
                Save();
            }
        }

        public int totalPurchaseNum
        {
            get
            {
                return _data.totalPurchaseNum;
            }
            set
            {
                _data.totalPurchaseNum = value;
                Save();
            }
        }

        public int dressSceneTimes
        {
            get
            {
                return _data.dressSceneTimes;
            }
            set
            {
                _data.dressSceneTimes = value;
                Save();
            }
        }

        //新增变量
        public int showTimes
        {
            get
            {
                return _data.showTimes;
            }
            set
            {
                _data.showTimes = value;
                Save();
            }
        }
        //舞台表演剩余的星星数
        public int currentStar
        {
            get
            {
                return _data.currentStar;
            }
            set
            {
                _data.currentStar = value;
                Save();
            }
        }
        //舞台表演最大的星星数
        public int maxStar
        {
            get
            {
                return _data.maxStar;
            }
            set
            {
                _data.maxStar = value;
                Save();
            }
        }
        //粉丝数量
        public int fansValue
        {
            get
            {
                return _data.fansValue;
            }
            set
            {
                _data.fansValue = value;
                Save();
            }
        }
        //排名
        public int rankValue
        {
            get
            {
                return _data.rankValue;
            }
            set
            {
                _data.rankValue = value;
                Save();
            }
        }
        //上一次的排名
        public int lastRank
        {
            get
            {
                return _data.lastRank;
            }
            set
            {
                _data.lastRank = value;
                Save();
            }
        }


        public int EnterSceneCountWithRankPopClose
        {
            get
            {
                return _data.EnterSceneCountWithRankPopClose;
            }
            set
            {
                _data.EnterSceneCountWithRankPopClose = value;
                Save();
            }
        }


        public int RankPopShowLevel
        {
            get
            {
                return _data.RankPopShowLevel;
            }
            set
            {
                _data.RankPopShowLevel = value;
                Save();
            }
        }


        public int restaurantSceneTimes
        {
            get
            {
                return _data.restaurantSceneTimes;
            }
            set
            {
                _data.restaurantSceneTimes = value;
                Save();
            }
        }

        public int makeupSceneTimes
        {
            get
            {
                return _data.makeupSceneTimes;
            }
            set
            {
                _data.makeupSceneTimes = value;
                Save();
            }
        }
        public int ropeJumpSceneTimes
        {
            get
            {
                return _data.ropeJumpSceneTimes;
            }
            set
            {
                _data.ropeJumpSceneTimes = value;
                Save();
            }
        }
        public int BalanceSceneTimes
        {
            get
            {
                return _data.balanceSceneTimes;
            }
            set
            {
                _data.balanceSceneTimes = value;
                Save();
            }
        }
        public int SpineSceneTimes
        {
            get
            {
                return _data.SpineSceneTimes;
            }
            set
            {
                _data.SpineSceneTimes = value;
                Save();
            }
        }

        public bool FirstRestaurantClickNextButton
        {
            get
            {
                return _data.firstRestaurantClickNextButton;
            }
            set
            {
                _data.firstRestaurantClickNextButton = value;
                Save();
            }
        }

        public bool FirstPhotoNextButton
        {
            get
            {
                return _data.firstPhotoNextButton;
            }
            set
            {
                _data.firstPhotoNextButton = value;
                Save();
            }
        }


        public bool isFirstFlow
        {
            get
            {
                return _data.isFirstFlow;
            }
            set
            {
                _data.isFirstFlow = value;
                Save();
            }
        }

        public DateTime CloseAppTime
        {
            get { return _data.CloseAppTime; }
            // The assigned value is ignored: the setter always stores the current local time from
            // DateTime.Now, then saves.
            set
            {
                _data.CloseAppTime = DateTime.Now;
                Save();
            }
        }


        public int PermissionRequestFlag
        {
            get
            {
                return _data.permissionRequestFlag;
            }
            set
            {
                _data.permissionRequestFlag = value;
                Save();
            }
        }


        public bool CanShowAds
        {
            get { return _data.canShowRv; }
            set
            {
                _data.canShowRv = value;
                Save();
            }
        }

        /// <summary>
        /// True while the enum's name does not yet appear in the ';'-joined firstEnterScenes
        /// string, meaning the scene has not been marked entered.
        /// </summary>
        public bool firstEnterScene(Enum pSceneId)
        {
            return !_data.firstEnterScenes.Contains(pSceneId.ToString());
        }

        /// <summary>
        /// Marks a scene entered (pIsFirst false, the default) or makes it first-time again
        /// (pIsFirst true); only a change of state edits the string and saves. Example: from ";A",
        /// SetFirstEnteredScene(B) gives ";A;B", then SetFirstEnteredScene(A, true) gives ";B".
        /// </summary>
        public void SetFirstEnteredScene(Enum pSceneId, bool pIsFirst = false)
        {
            if (pIsFirst && !firstEnterScene(pSceneId))
            {
                // Removal depends on each entry being stored with a leading ';', as the append
                // below writes it.
                _data.firstEnterScenes = _data.firstEnterScenes.Replace(";" + pSceneId.ToString(), string.Empty);
                Save();
            }
            else if (!pIsFirst && firstEnterScene(pSceneId))
            {
                _data.firstEnterScenes += ";" + pSceneId.ToString();
                Save();
            }
        }

        public string EnteredScenesString
        {
            get
            {
                return _data.firstEnterScenes;
            }
        }

        public string GetFinishedPhotoGestureTips()
        {
            return _data.finishedPhotoGestureTips;
        }

        /// <summary>
        /// Appends with a leading ';' and no duplicate check, so passing the same tip twice stores
        /// it twice.
        /// </summary>
        public void SetFinishedPhotoGestureTips(string pGestureTip)
        {
            _data.finishedPhotoGestureTips += ";" + pGestureTip;
            Save();
        }

        //点js Next才算用过RateUs
        public bool firstMainEndRateUsUsed
        {
            get
            {
                return _data.firstMainEndRateUsUsed;
            }
            set
            {
                _data.firstMainEndRateUsUsed = value;
                Save();
            }
        }


        public DateTime nextDailyTime
        {
            get { return _data.dailyTime; }
            set
            {
                _data.dailyTime = value;
                Save();
            }
        }

        public bool firstMsgShowed
        {
            get
            {
                return _data.firstMsgShowed;
            }
            set
            {
                _data.firstMsgShowed = value;
                Save();
            }
        }

        public bool firstNextTowMsgShowed
        {
            get
            {
                return _data.firstMsgTwoNextShowed;
            }
            set
            {
                _data.firstMsgTwoNextShowed = value;
                Save();
            }
        }

        public bool dailyInvitationShowed
        {
            get
            {
                return _data.dailyInvitationShoed;
            }
            set
            {
                _data.dailyInvitationShoed = value;
                Save();
            }
        }

        public bool firstTrainingJumpingTipShowed
        {
            get
            {
                return _data.firstTrainingJumpingTipShowed;
            }
            set
            {
                _data.firstTrainingJumpingTipShowed = value;
                Save();
            }
        }
        public bool firstTrainingRotateTipShowed
        {
            get
            {
                return _data.firstTrainingRotateTipShowed;
            }
            set
            {
                _data.firstTrainingRotateTipShowed = value;
                Save();
            }
        }
        public bool firstTrainingRorateBreakTipShowed
        {
            get
            {
                return _data.firstTrainingRorateBreakTipShowed;
            }
            set
            {
                _data.firstTrainingRorateBreakTipShowed = value;
                Save();
            }
        }
        //第 几 次通关，影响3星和2星的条件
        public int ShowCompleteTimes
        {
            get { return _data.showCompleteTimes; }
            set
            {
                _data.showCompleteTimes = value;
                // Sets the star cap from the completion count: 0 or 1 gives 2, and any other
                // value, including negatives, gives 3. Example: setting 1 makes maxStar 2; the
                // next increment to 2 raises it to 3.
                switch (value)
                {
                    case 0:
                        _data.maxStar = 2;
                        break;
                    case 1:
                        _data.maxStar = 2;
                        break;
                    default:
                        _data.maxStar = 3;
                        break;
                }
                // One Save persists both showCompleteTimes and the new maxStar.
                Save();
            }
        }

        //第 几 次看广告，影响total_Stars的显示
        public int ShowVideoTotalNum
        {
            get { return _data.showVideoTotalNum; }
            set
            {
                _data.showVideoTotalNum = value;
                Save();
            }
        }

        //演出部分的新手指引 
        public int ShowTeachStep
        {
            get { return _data.showTeachStep; }
            set
            {
                _data.showTeachStep = value;
                Save();
            }
        }

        public int GetCharacterRecordIndex
        {
            get { return _data.characterRecordIndex; }
            set
            {
                _data.characterRecordIndex = value;
                Save();
            }
        }

        /// <summary>
        /// List getters here return _data's own list, so adding to or removing from it changes the
        /// record without saving; assigning a list through the setter does save.
        /// </summary>
        public List<string> GetCharacterRecordDataList
        {
            get { return _data.characterRecordList; }
            set
            {
                _data.characterRecordList = value;
                Save();
            }
        }

        public List<string> GetCharacterFaceRecordList
        {
            get { return _data.characterFaceRecordList; }
            set
            {
                _data.characterFaceRecordList = value;
                Save();
            }
        }

        public int IsGodOrReset
        {
            get { return _data.isGodOrReset; }
            set
            {
                _data.isGodOrReset = value;
                Save();
            }
        }

        public List<string> ShowRecordList
        {
            get { return _data.showRecordList; }
            set
            {
                _data.showRecordList = value;
                Save();
            }
        }
        /// <summary>
        /// Appends to the same list ShowRecordList returns and saves; duplicates are kept.
        /// </summary>
        public void AddShowRecordData(string pTargetData)
        {
            _data.showRecordList.Add(pTargetData);
            Save();
        }
        /// <summary>
        /// pIndex must be within 0 to Count-1; otherwise List.RemoveAt throws
        /// ArgumentOutOfRangeException and Save does not run.
        /// </summary>
        public void RemoveShowRecordData(int pIndex)
        {
            _data.showRecordList.RemoveAt(pIndex);
            Save();
        }

        public List<string> RankVideoList
        {
            get { return _data.rankVideoList; }
            set
            {
                _data.rankVideoList = value;
                Save();
            }
        }

        public string PlayerRankVideo
        {
            get { return _data.playerRankVideo; }
            set
            {
                _data.playerRankVideo = value;
                Save();
            }
        }

        public List<string> dressupAchievementsList
        {
            get { return _data.dressupAchievementsList; }
            set
            {
                _data.dressupAchievementsList = value;
                Save();
            }
        }

        public List<string> makeupAchievementsList
        {
            get { return _data.makeupAchievementsList; }
            set
            {
                _data.makeupAchievementsList = value;
                Save();
            }
        }

        public List<int> danceMovesAchievementsList
        {
            get { return _data.danceMovesAchievementsList; }
            set
            {
                _data.danceMovesAchievementsList = value;
                Save();
            }
        }

        public List<int> crewsAchievementsList
        {
            get { return _data.crewsAchievementsList; }
            set
            {
                _data.crewsAchievementsList = value;
                Save();
            }
        }

        //共演的小团队中，选择哪个组
        public int curCrewGroupIndex
        {
            get { return _data.crewGroupIndex; }
            set
            {
                _data.crewGroupIndex = value;
                Save();
            }
        }

        public List<int> curCrewSkinColorIndex
        {
            get { return _data.crewSkinColorIndex; }
            set
            {
                _data.crewSkinColorIndex = value;
                Save();
            }
        }


        public List<GameSceneID> recordListOfAnim
        {
            get { return _data.recordListOfAnim; }
            set
            {
                _data.recordListOfAnim = value;
                Save();
            }
        }

        public bool NeedShowTrainGuide
        {
            get { return _data.needShowTrainsceneGuide; }
            set
            {
                _data.needShowTrainsceneGuide = value;
                Save();
            }
        }

        public int curGuideIndex
        {
            get { return _data.guideIndex; }
            set
            {
                _data.guideIndex = value;
                Save();
            }
        }

        public bool HaveRegist
        {
            get { return _data.haveRegist; }
            set
            {
                _data.haveRegist = value;
                Save();
            }
        }

        /// <summary>
        /// Keyed by the enum name; a missing key is first added at 0, so the first call leaves the
        /// count at 1.
        /// </summary>
        public void AddSceneComplteCount(GameSceneID id)
        {
            if (!_data.SceneCompletCount.ContainsKey(id.ToString()))
            {
                _data.SceneCompletCount.Add(id.ToString(), 0);
            }

            _data.SceneCompletCount[id.ToString()]++;
            Save();
        }

        /// <summary>
        /// An unseen scene also gets a 0 entry here, but nothing is saved; the entry is written out
        /// by the next Save.
        /// </summary>
        public int GetSceneComplteCount(GameSceneID id)
        {
            if (!_data.SceneCompletCount.ContainsKey(id.ToString()))
            {
                _data.SceneCompletCount.Add(id.ToString(), 0);
            }

            return _data.SceneCompletCount[id.ToString()];
        }

        //UsageRecording 记录通关时长
        public int DurationTime
        {
            get { return _data.durationTime; }
            set
            {
                _data.durationTime = value;
                Save();
            }
        }

        /// <summary>
        /// Each SetData overload writes into the cached JSON tree under key, replacing any existing
        /// value, then StateSave serializes the whole tree into SaveStr and saves.
        /// </summary>
        public void SetData(string key, bool value)
        {
            JsData[key] = value;
            StateSave();
        }

        public void SetData(string key, int value)
        {
            JsData[key] = value;
            StateSave();
        }

        public void SetData(string key, float value)
        {
            JsData[key] = value;
            StateSave();
        }

        public void SetData(string key, string value)
        {
            JsData[key] = value;
            StateSave();
        }

        /// <summary>
        /// A missing key gives false. The value is turned back into JSON text and parsed, so it
        /// must have been stored with the bool overload: a stored string serializes with quotes and
        /// bool.Parse throws FormatException.
        /// </summary>
        public bool GetBool(string key)
        {
            if (!CCTool.JSContainsKey(JsData, key))
            {
                return false;
            }
            string str = JsData[key].ToJson();
            return bool.Parse(str);
        }

        /// <summary>
        /// A missing key gives 0. int.Parse needs whole-number text, so a value whose JSON text is,
        /// for example, 1.5 throws FormatException instead of converting.
        /// </summary>
        public int GetInt(string key)
        {
            if (!CCTool.JSContainsKey(JsData, key))
            {
                return 0;
            }
            string str = JsData[key].ToJson();
            return int.Parse(str);
        }

        /// <summary>
        /// A missing key gives 0; a value stored with the int overload also parses here, since its
        /// JSON text is a valid float.
        /// </summary>
        public float GetFloat(string key)
        {
            if (!CCTool.JSContainsKey(JsData, key))
            {
                return 0;
            }
            string str = JsData[key].ToJson();
            // Parses with the invariant culture to match JSON number text such as "1.5".
            return float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A missing key gives an empty string; ToString rather than ToJson returns a stored string
        /// without JSON quotes.
        /// </summary>
        public string GetString(string key)
        {
            if (!CCTool.JSContainsKey(JsData, key))
            {
                return string.Empty;
            }
            string str = JsData[key].ToString();
            return str;
        }

        /// <summary>
        /// Uses the same key test as the getters, so a caller can tell a stored false, 0 or empty
        /// string from an absent key.
        /// </summary>
        public bool HasKey(string key)
        {
            if (!CCTool.JSContainsKey(JsData, key))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must follow every edit of JsData: the tree exists only in memory until it is serialized
        /// into SaveStr here and Save persists _data.
        /// </summary>
        protected void StateSave()
        {
            _data.SaveStr = JsData.ToJson();
            Save();
        }

        public string GirlHairColor
        {
            get
            {

                return _data.girlHairColor;

            }
            set
            {
                _data.girlHairColor = value;
                Save();
            }
        }

        public string HaveUseEffectPack
        {
            get
            {

                return _data.haveUseEffectPack;

            }
            set
            {
                _data.haveUseEffectPack = value;
                Save();
            }
        }


        public int styleLevel
        {
            get { return _data.styleLevel; }
            set
            {
                _data.styleLevel = value;
                Save();
            }
        }

        public float styleProgress
        {
            get { return _data.styleProgress; }
            set
            {
                _data.styleProgress = value;
                Save();
            }
        }

        public int fitnessLevel
        {
            get { return _data.fitnessLevel; }
            set
            {
                _data.fitnessLevel = value;
                Save();
            }
        }

        public float fitnessProgress
        {
            get { return _data.fitnessProgress; }
            set
            {
                _data.fitnessProgress = value;
                Save();
            }
        }


        public int danceLevel
        {
            get { return _data.danceLevel; }
            set
            {
                _data.danceLevel = value;
                Save();
            }
        }

        public float danceProgress
        {
            get { return _data.danceProgress; }
            set
            {
                _data.danceProgress = value;
                Save();
            }
        }

        public List<int> designDanceStepDataList
        {
            get { return _data.designDanceStepDataList; }
            set
            {
                _data.designDanceStepDataList = value;
                Save();
            }
        }


        /// <summary>
        /// Read-only lookup: an unseen scene returns 0 without adding an entry, unlike
        /// GetSceneComplteCount.
        /// </summary>
        public int GetEnterSceneStarNum(GameSceneID sceneId)
        {
            string sceneIdStr = sceneId.ToString();

            
            if (_data.enterSceneStarNumDic.ContainsKey(sceneIdStr))
            {

                return _data.enterSceneStarNumDic[sceneIdStr];
            }

            return 0;
        }
        /// <summary>
        /// Starts an unseen scene at 1 and otherwise adds one, then saves.
        /// </summary>
        public void AddEnterSceneStarNum(GameSceneID sceneId)
        {
            string sceneIdStr = sceneId.ToString();

            if (_data.enterSceneStarNumDic.ContainsKey(sceneIdStr))
            {
                _data.enterSceneStarNumDic[sceneIdStr]++;
            }
            else
            {
                _data.enterSceneStarNumDic.Add(sceneIdStr, 1);
            }
            Save();
        }

        /// <summary>
        /// Drops every scene's count, so each reads 0 again until it is added to.
        /// </summary>
        public void ClearEnterSceneStarNums()
        {
            _data.enterSceneStarNumDic.Clear();
            Save();
        }
    }
}
