using System;
using System.IO;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game through the host, with its own save folder and its log captured.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter m_Log = new StringWriter();
        readonly TextWriter m_Console = Console.Out;

        public GameRun()
        {
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", m_SaveDir);
            Console.SetOut(m_Log);
            Host.Start();
        }

        public string Log { get { return m_Log.ToString(); } }

        /// <summary>Starts the game again on the same save folder, as a second launch.</summary>
        public void Restart() { Host.Start(); }

        /// <summary>Marks the product bought, as only a test's own call may.</summary>
        public static void Buy(GameProductID product)
        {
            ((BillingService)Host.Get<IBillingService>()).CompleteTestPurchase(Host.Get<StoreData>().GetProductKey(product));
        }

        /// <summary>A returning player: the tutorial is over.</summary>
        public static void EndGuide()
        {
            Host.Get<GameRecordStateModel>().curGuideIndex = Host.Get<GameData>().GuideNum;
        }

        /// <summary>The log has no exception or error from the game.</summary>
        public void AssertClean()
        {
            Assert.DoesNotContain("Exception: ", Log);
            Assert.DoesNotContain("Error: ", Log);
        }

        public void Dispose()
        {
            Engine.Reset();
            Console.SetOut(m_Console);
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            if (Directory.Exists(m_SaveDir)) Directory.Delete(m_SaveDir, true);
        }
    }
}
