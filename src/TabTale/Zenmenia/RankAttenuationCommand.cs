using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One rank drop for a week away: the fans fall to what the level below theirs needs, so the
    /// rank that the map takes from the fans is one lower. At the lowest level they stay.
    /// </summary>
    public class RankAttenuationCommand : Command
    {
        [Inject] public GameData gameData { get; set; }
        [Inject] public GameRecordStateModel recordStateModel { get; set; }

        public override void Execute()
        {
            for (int i = gameData.getLevelCount() - 1; i > 0; i--)
            {
                if (recordStateModel.fansValue >= gameData.getLevelNum(i))
                {
                    recordStateModel.fansValue = gameData.getLevelNum(i - 1);
                    break;
                }
            }
        }
    }
}
