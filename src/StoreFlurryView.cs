/*
 * Reports store analytics events through the plugin manager. On Start it attaches purchase and
 * click callbacks to every StoreItemButton below it. While the guide is unfinished at the
 * final-score step, it also logs a store-open event with the summed score. Purchases log
 * On_Purchase tagged with the current scene, and product clicks log a store event whose name and
 * fields depend on whether the final score is showing. Each First_Time_Flow event is flagged in
 * recordStateModel, so it is sent at most once while that key exists.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// 分析店铺埋点
/// </summary>
public class StoreFlurryView : GameView
{
    /// <summary>
    /// The main controller model that has all the popups and panels defined
    /// </summary>
    [Inject]
    public GameMainController mainController { get; set; }

    /// <summary>
    /// 关卡数据
    /// </summary>
    [Inject]
    public GameData gameData { get; set; }

    /// <summary>
    /// 游戏记录数据
    /// </summary>
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    /// <summary>
    /// 插件管理器
    /// </summary>
    [Inject]
    public GamePluginManager pluginManager{ get; set; }

    #region Unity lifecycle

    protected override void OnRegister()
    {
        base.OnRegister();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    #endregion
    
    void Start()
    {
        // Only StoreItemButtons present under this object when Start runs get the callbacks, and
        // the assignments replace any earlier ones.
        StoreItemButton[] items = GetComponentsInChildren<StoreItemButton>();
        foreach (var item in items)
        {
            item.afterPurchased = AfterPurchased;
            item.onClick = OnProductClick;
        }
        //guide未结束，并且处于voteresult
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex) && gameData.curDanceStep == DanceStep.ShowFinalScore)
        {
            // Sum of the three category scores; for example, 30 + 40 + 50 is logged as "120".
            int score = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
            pluginManager.LogEvent("VotingResults_Store_Open", "Score", score.ToString());
            // The stored key lets this first-time event fire only while the key is absent from
            // recordStateModel.
            if (!recordStateModel.HasKey("First_Time_Flow_VotingResults_Store_Open"))
            {
                recordStateModel.SetData("First_Time_Flow_VotingResults_Store_Open", 1);
                pluginManager.LogEvent("First_Time_Flow_VotingResults_Store_Open");
            }
        }
    }

    private void AfterPurchased()
    {
        SendPurchasedFlurry();
    }

    /// <summary>
    /// 发送点击后的埋点内容
    /// </summary>
    private void SendPurchasedFlurry()
    {
        string sceneName = string.Empty;
      
        // Maps the scene to a label; the Show scene splits on whether the final score is
        // displayed.
        switch (gameData.CurSceneID)
        {
            case GameSceneID.MainScene:
                sceneName = "map_votingVideo";
                break;
            case GameSceneID.Show:
                sceneName = gameData.curDanceStep == DanceStep.ShowFinalScore ? "contest_results" : "contest_votingVideo";
                break;
            case GameSceneID.Dance:
                sceneName = "Dance";
                break;
        }

        // Scenes not listed leave the name empty, so no purchase event is logged from them.
        if (string.IsNullOrEmpty(sceneName))
        {
            return;
        }

        var dic = new System.Collections.Generic.Dictionary<string, object>();
        dic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        dic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        dic.Add("Scene_Name", sceneName);

        pluginManager.LogEvent("On_Purchase",dic);
    }

    private void OnProductClick(CCButton pItem)
    {
        if (gameData.curDanceStep == DanceStep.ShowFinalScore)
        {
            var dic = new System.Collections.Generic.Dictionary<string, object>();
            dic.Add("Clicks", "full_version");
            dic.Add("Game_Duration", recordStateModel.totalTime.ToString());
            dic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
            // Score is added as an int here, while the other fields are strings.
            int score = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
            dic.Add("Score", score);
            
            pluginManager.LogEvent("VotingResults_Store", dic);
            // Logged only while the guide is unfinished and before the flag key exists.
            if (!gameData.isGuideOver(recordStateModel.curGuideIndex) && !recordStateModel.HasKey("First_Time_Flow_VotingResults_Store_Click_FullVersion"))
            {
                recordStateModel.SetData("First_Time_Flow_VotingResults_Store_Click_FullVersion", 1);
                pluginManager.LogEvent("First_Time_Flow_VotingResults_Store_Click_FullVersion");
            }
        }
        else
        {
            // Outside the final-score step the event is VotingVideo_Store and carries no score.
            var dic = new System.Collections.Generic.Dictionary<string, object>();
            dic.Add("Clicks", "full_version");
            dic.Add("Game_Duration", recordStateModel.totalTime.ToString());
            dic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
            
            pluginManager.LogEvent("VotingVideo_Store", dic);
            if (!gameData.isGuideOver(recordStateModel.curGuideIndex) && !recordStateModel.HasKey("First_Time_Flow_VotingVideo_Store_Click_FullVersion"))
            {
                recordStateModel.SetData("First_Time_Flow_VotingVideo_Store_Click_FullVersion", 1);
                pluginManager.LogEvent("First_Time_Flow_VotingVideo_Store_Click_FullVersion");
            }
        }
    }
}
