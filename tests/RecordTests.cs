/*
 * Checks that the player record survives a restart of the game. Each test takes
 * GameRecordStateModel from Host, changes it, calls run.Restart, and reads the new instance to see
 * which values came back. The first start reports a new install exactly once, and the session
 * count goes up by one per start. Keyed values read back with their type, and missing keys read as
 * 0, false or an empty string. Scene counts and first-entry flags are kept per GameSceneID.
 */
using Play;
using TabTale;
using TabTale.Zenmenia;
using Xunit;

namespace Tests
{
    /// <summary>The persistent player record.</summary>
    public class RecordTests
    {
        [Fact]
        public void ValuesSetThroughTheModelAreReadBackByTheNextStart()
        {
            using (var run = new GameRun())
            {
                Assert.Equal("CoverPage", UnityEngine.Engine.activeScene);
                var record = Host.Get<GameRecordStateModel>();
                // AppIsNewInstalled is true only on its first read in the first start; the very
                // next read in the same run already gives false.
                Assert.True(record.AppIsNewInstalled);
                Assert.False(record.AppIsNewInstalled);
                record.totalSessionNum = 3;
                record.SetData("intronStepKey", 1);
                record.SetData("HomeEditNameTip", true);
                record.SetData("name", "Zoe");
                record.setCanRateus(false, true);

                // After Restart, Host hands out a new record (NotSame below), so every value
                // checked afterwards has come back from storage rather than from the old object.
                run.Restart();
                var again = Host.Get<GameRecordStateModel>();
                Assert.NotSame(record, again);
                Assert.False(again.AppIsNewInstalled);
                Assert.Equal(4, again.totalSessionNum); // the second start counted its session
                Assert.Equal(1, again.GetInt("intronStepKey"));
                Assert.True(again.GetBool("HomeEditNameTip"));
                Assert.Equal("Zoe", again.GetString("name"));
                Assert.True(again.HasKey("name"));
                Assert.False(again.getCanRateus());
                run.AssertClean();
            }
        }

        [Fact]
        public void MissingKeysReadAsDefaultsAndAValueKeptOnlyInMemoryIsNotSaved()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                Assert.False(record.HasKey("absent"));
                Assert.Equal(0, record.GetInt("absent"));
                Assert.False(record.GetBool("absent"));
                Assert.Equal(string.Empty, record.GetString("absent"));
                Assert.True(record.getCanRateus());
                // With false as the second argument, the change is expected to be gone after the
                // restart: getCanRateus reads true again.
                record.setCanRateus(false, false);

                run.Restart();
                Assert.True(Host.Get<GameRecordStateModel>().getCanRateus());
            }
        }

        [Fact]
        public void CompletedShowsRaiseTheStarsToReachAndScenesAreCounted()
        {
            using (var run = new GameRun())
            {
                var record = Host.Get<GameRecordStateModel>();
                // maxStar starts at 2 and stays 2 after one completed show. It becomes 3 at two
                // completed shows, and that value is still 3 after the restart.
                Assert.Equal(2, record.maxStar);
                record.ShowCompleteTimes = 1;
                Assert.Equal(2, record.maxStar);
                record.ShowCompleteTimes = 2;
                Assert.Equal(3, record.maxStar);

                Assert.Equal(0, record.GetSceneComplteCount(GameSceneID.Spa));
                record.AddSceneComplteCount(GameSceneID.Spa);
                record.AddSceneComplteCount(GameSceneID.Spa);
                record.AddEnterSceneStarNum(GameSceneID.Dress);
                Assert.True(record.firstEnterScene(GameSceneID.Dress));
                record.SetFirstEnteredScene(GameSceneID.Dress);
                Assert.False(record.firstEnterScene(GameSceneID.Dress));

                run.Restart();
                var again = Host.Get<GameRecordStateModel>();
                Assert.Equal(2, again.GetSceneComplteCount(GameSceneID.Spa));
                Assert.Equal(1, again.GetEnterSceneStarNum(GameSceneID.Dress));
                Assert.Equal(3, again.maxStar);
                Assert.False(again.firstEnterScene(GameSceneID.Dress));
                // Passing true marks the scene as not yet entered again. ClearEnterSceneStarNums
                // then sets the Dress star count back to 0.
                again.SetFirstEnteredScene(GameSceneID.Dress, true);
                Assert.True(again.firstEnterScene(GameSceneID.Dress));
                again.ClearEnterSceneStarNums();
                Assert.Equal(0, again.GetEnterSceneStarNum(GameSceneID.Dress));
            }
        }
    }
}
