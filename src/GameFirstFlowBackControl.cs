/*
 * Logs an analytics event when one of the assigned level-load buttons is clicked during the
 * first-time guide. On register, and only while the guide is not over for the current guide index,
 * each button's click callback is replaced with OnButtonClick. That handler ignores any target
 * other than the main scene. It maps the clicked object's name to the event parameter.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// 挂故事阅读页的相关按键脚本，返回选择场景
/// </summary>
public class GameFirstFlowBackControl : GameView
{
    [SerializeField]
    private GameLoadLevelButtonView[] btns;

    [Inject]
    public  GameData gameData { get; set;}

    [Inject]
    public GamePluginManager pluginManager { get; set;}

    [Inject]
    public  TabTale.Zenmenia.GameRecordStateModel recordStateModel { get; set;}

    protected override void OnRegister()
    {
        base.OnRegister();
        if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
        {
            foreach (var item in btns)
            {
                item.OnButtonClick = OnButtonClick;
            }
        }
    }

    void OnButtonClick(GameSceneID id,GameObject go)
    {
        if (id != GameSceneID.MainScene)
            return;
        string para1 = string.Empty;
        Debug.LogWarning ("------------" + go.name);
        
        if (go.name.Equals ("Home"))
			para1 = "Home";
		else if (go.name.Equals ("BubbleBg"))
			para1 = "ThoughtBubble";
		else if (go.name.Equals ("Next"))
			para1 = "V";

        // Names other than Home, BubbleBg and Next leave para1 empty, so nothing is logged.
        if (para1.Equals(string.Empty))
            return;
        pluginManager.LogEvent ("First_Time_Flow_2_Return_To_Selection_After_DU", "Clicked", para1);
    }
}
