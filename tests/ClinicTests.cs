/*
 * Plays the clinic scene through Host. Use taps a tool, or drags it from the tray to the patient,
 * then samples the patient's animator 32 times per simulated second and collects the treatment
 * states it passes through. The tests compare those states with the tool used, and read GameData's
 * scene value and used-item list, the tray's height and each tool's Done marker. They also check
 * what a locked or unlocked entry logs and which hair the patient wears. Each test enters through
 * SpaTests.Enter, with the clinic's product bought or not, and ends with run.AssertClean.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The clinic: the eight tools used on the patient, the treatments they play and
    /// their stars, the tray, the win, and what leaving resets; the patient's hair and the lock over
    /// the scene.</summary>
    public class ClinicTests
    {
        /// <summary>
        /// This is fetched again on every use.
        /// </summary>
        static GameData Data { get { return Host.Get<GameData>(); } }

        /// <summary>
        /// These are the animator state names that Use watches for; this order is the order in
        /// which states found in the same sample are added.
        /// </summary>
        static readonly string[] States = { "Smile", "Spray", "IceBag", "Injection", "Pill", "Stethoscope", "Thermometer", "Win" };

        /// <summary>
        /// The tests expect -420 once the first row is done and -300 when only the second row is
        /// done.
        /// </summary>
        static float TrayY { get { return Host.Find("ClinicTray").transform.localPosition.y; } }

        /// <summary>Uses the tool (a tap, or a drag from the tray to the patient, or by dx, dy) and
        /// gives the treatment states that the patient plays within the seconds.</summary>
        static List<string> Use(string tool, float seconds = 4f, float dx = float.NaN, float dy = 0f)
        {
            // These are world positions: a drag by their difference ends with the tool over the
            // patient's position.
            Vector3 from = Host.Find("ClinicTray/" + tool).transform.position;
            Vector3 patient = Host.Find("PatientArea").transform.position;
            // These two are tapped, not dragged, so any dx and dy given for them are ignored.
            if (tool == "Pill" || tool == "Perspective")
                Host.Tap("ClinicTray/" + tool);
            else if (float.IsNaN(dx))
                Host.Drag("ClinicTray/" + tool, patient.x - from.x, patient.y - from.y);
            else
                Host.Drag("ClinicTray/" + tool, dx, dy);
            var seen = new List<string>();
            // With 4 seconds this takes 128 samples; a state that starts and ends between two
            // samples is not seen.
            for (float t = 0f; t < seconds; t += 1f / 32f)
            {
                AnimatorStateInfo state = Host.Find("Stooge_0").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                // Each state is recorded once, at the first sample that shows it, so the list
                // keeps the order of first appearance.
                seen.AddRange(States.Where(s => state.IsName(s) && !seen.Contains(s)));
                Host.Wait(1f / 32f);
            }
            return seen;
        }

        static string PatientHair()
        {
            // Single throws unless exactly one child's name starts with "hair_".
            return Host.Find("Stooge_0").transform.Cast<Transform>().Select(t => t.name).Single(n => n.StartsWith("hair_"));
        }

        [Fact]
        public void EachToolPlaysItsTreatmentAndGivesItsStarsAndAfterEightThePatientWinsAndLeavingResets()
        {
            using (var run = new GameRun())
            {
                SpaTests.Enter(GameSceneID.Clinic, GameProductID.Clinic, true);
                string[] tools = { "Corron", "IceBag", "Spray", "Perspective", "Injector", "Termomete", "Pill", "Stethoscope" };
                // The state expected for each tool is at the same index as the tool.
                string[] states = { "Smile", "IceBag", "Smile", "Smile", "Injection", "Thermometer", "Pill", "Stethoscope" };
                for (int i = 0; i < tools.Length; i++)
                {
                    // The last tool gets 6 seconds so that the Win state after its treatment falls
                    // within the sampling.
                    List<string> seen = Use(tools[i], i < 7 ? 4f : 6f);
                    Assert.Contains(states[i], seen);
                    Assert.True(Host.Find(tools[i] + "/Done").activeSelf);
                    if (i == 3)
                    {
                        // The first row done: the tray goes down to the second.
                        Assert.Equal(-420f, TrayY);
                        // Four tools done give 52, thirteen for each tool; five give 65 in the
                        // next test, and all eight end at 100.
                        Assert.Equal(52f, Data.GetSceneValue(GameSceneID.Clinic));
                    }
                    if (i == 7)
                        Assert.Equal("Win", seen.Last());
                }
                Assert.Equal(-420f, TrayY);
                Host.Wait(10f);
                Assert.Equal(100f, Data.GetSceneValue(GameSceneID.Clinic));
                Assert.Equal(tools.Length, Data.listClinicUsedItems.Count);

                // The bubble (after the star popup) sends to the spa, as the stars are not full.
                Data.OpenBubbleAni.Dispatch();
                Assert.Equal(GameSceneID.Spa, Host.Find("Next").GetComponent<GameLoadLevelButtonView>().targetSceneId);
                Assert.Equal(GameLocalization.Get("txt_clinic_message"), Host.Find("NextText").GetComponent<Text>().text);

                MapTests.SaveAvatar();
                Host.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
                // The wait covers the loading of the map before the reset is checked.
                Host.Wait(7f);
                Assert.Empty(Data.listClinicUsedItems);
                Assert.Equal(0f, Data.GetSceneValue(GameSceneID.Clinic));
                Assert.Null(Host.Find("Stooge_0"));
                Assert.True(Host.Find("MainCharacter").activeInHierarchy);
                run.AssertClean();
            }
        }

        [Fact]
        public void WhileATreatmentPlaysOrOnceUsedNoToolTakesATouchAToolLetGoOffThePatientDoesNothingAndTheSecondRowFirstLeavesTheTrayUp()
        {
            using (var run = new GameRun())
            {
                SpaTests.Enter(GameSceneID.Clinic, GameProductID.Clinic, true);
                // A drag of 100 to the left ends off the patient: no state plays, and the tool is
                // not marked Done.
                Assert.Empty(Use("IceBag", 1f, -100f, 0f));
                Assert.False(Host.Find("ClinicTray/IceBag").transform.Find("Done").gameObject.activeSelf);

                // The ice bag's treatment plays: the pill is not reached until it ends.
                Use("IceBag", 0.5f);
                Assert.False(Host.Tap("ClinicTray/Pill"));
                Assert.Contains("Host: ClinicTray/Pill takes no touch", run.Log);
                Host.Wait(4f);
                // Only the ice bag is counted: the refused tap on the pill left no trace.
                Assert.Equal(new[] { GameClinicItemId.IceBag }, Data.listClinicUsedItems);

                foreach (string tool in new[] { "Injector", "Termomete", "Pill", "Stethoscope" })
                    Use(tool, 5f);
                // Only second-row tools, plus the ice bag, were used: the first row is not
                // finished, so the tray stays at -300.
                Assert.Equal(-300f, TrayY);

                // A tool once used takes no more touch: it gives no second treatment.
                Assert.False(Host.Tap("ClinicTray/Pill"));
                Assert.False(Host.Drag("ClinicTray/IceBag", -100f, 0f));
                Host.Wait(4f);
                // Five tools at thirteen each give 65: the refused tap and drag added nothing.
                Assert.Equal(65f, Data.GetSceneValue(GameSceneID.Clinic));
                run.AssertClean();
            }
        }

        [Fact]
        public void ThePatientWearsThePlayersSalonHairOrADefaultOneAndTheClinicOpensBehindItsLock()
        {
            using (var run = new GameRun())
            {
                // The last argument false enters with the clinic not bought, so the lock mask
                // opens over the scene and the default hair shows.
                SpaTests.Enter(GameSceneID.Clinic, GameProductID.Clinic, false);
                Assert.Contains("Analytics: Doctor_entry_locked", run.Log);
                Assert.Contains("Modality: open UIPrefabs/SceneLockMaskPerfab", run.Log);
                Assert.Equal("hair_002_1", PatientHair());

                // The saved hair list is set before the restart, and the restarted clinic dresses
                // the patient from it.
                Host.Get<GameRecordStateModel>().GetCharacterRecordDataList = new List<string> { "hair_003_2" };
                run.Restart();
                SpaTests.Enter(GameSceneID.Clinic, GameProductID.Clinic, true);
                Assert.Contains("Analytics: Doctor_entry_unlocked", run.Log);
                Assert.Equal("hair_003_2", PatientHair());
                run.AssertClean();
            }
        }
    }
}
