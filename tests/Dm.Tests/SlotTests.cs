/*
 * Tests of JSlot with its compute, wins and module components. The constructor builds them by hand
 * between Engine.BeginLoad and EndLoad: 4 reels, 10 symbol templates, 6 spin points, and audio
 * clips of set lengths. Each test spins fixed 3-row × 4-reel grids and steps at 45 frames per
 * second through StepUntil. The slot's events record spin-done amounts, wins-begin amounts and
 * wins-done counts. Console output is captured for each test, and Dispose fails it if any line
 * starts with "Exception:".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    public class SlotTests : IDisposable
    {
        /// <summary>
        /// One frame at 45 frames per second, so 45 steps are one second.
        /// </summary>
        const float Frame = 1 / 45f;
        readonly TextWriter console = Console.Out;
        readonly StringWriter log = new StringWriter();
        readonly JSlot slot;
        readonly JSlotCompute compute;
        readonly DmSlotWins wins;
        readonly DmGameModule module;
        /// <summary>
        /// Amounts reported by OnSpinDone and OnPlayingWinsBegin, in the order they arrive.
        /// </summary>
        readonly List<int> spinDone = new List<int>(), winsBegin = new List<int>();
        int winsDone;

        public SlotTests()
        {
            // Redirecting first also captures exceptions logged while the world is built.
            Console.SetOut(log);
            Engine.Reset();
            Engine.BeginLoad();
            var mgr = new GameObject("GameMgr").AddComponent<DmGameMgr>();
            new GameObject("EventMgr").AddComponent<JEventMgr>();
            Inactive("Refs").AddComponent<DmRefs>().inGameActivity = Inactive("InGame").AddComponent<DmActivityInGame>();
            var root = new GameObject("Module0");
            module = root.AddComponent<DmGameModule>();
            mgr.gameModules = new[] { module };
            mgr.gameModuleUIs = new DmGameModuleUI[1];
            var spinPoints = module.spinIndicator = Child("SpinPoints", root).AddComponent<DmSpinPointMgr>();
            // Six spin points, each with an Animator.
            spinPoints.spinPoints = Enumerable.Range(0, 6).Select(i => Child("Point", spinPoints.gameObject).AddComponent<Animator>()).ToList();

            var go = Child("Slot", root);
            slot = module.slot = go.AddComponent<JSlot>();
            compute = go.AddComponent<JSlotCompute>();
            compute.slotWinSpin = new JSlotWinSpin();
            wins = go.AddComponent<DmSlotWins>();
            var deligate = go.AddComponent<DmSlotDeligate>();
            // Unlike the machine tests' preset boards, currentResult is set to -1 here.
            go.AddComponent<DmSlotSetup>().currentResult = -1;
            module.slotGame = go.AddComponent<DmSlotGame>();
            for (int i = 0; i < 4; i++) Child("Reel" + i, go).AddComponent<JSlotReel>();
            slot.symbolPrefabs = Enumerable.Range(0, 10).Select(i => Template("Symbol" + i, typeof(JSlotSymbol))).ToList();
            // The reel-stop clip lasts 0.5 s (22050 samples at 44100 Hz).
            slot.content.reelStopAudio = Audio(go, 0.5f);
            // With a bet of 100, the event amounts are credits times 100: 52 becomes 5200.
            slot.slotCredits.machineBet = 100;

            deligate.spinningBarrels = Objects(go, 2);
            deligate.winBarrels = Objects(go, 5);
            wins.winLinePrefab = Template("WinLine");
            wins.winContainer = Child("Wins", go).transform;
            wins.dmWinLines = Objects(go, 3).ToArray();
            wins.symbolFXContainers = Objects(go, 10);
            wins.fullWins = Objects(go, 10);
            // Ten null entries, one for each symbol.
            wins.symbolx3Audio = new List<AudioSource>(new AudioSource[10]);
            wins.symbolx4Audio = new List<AudioSource>(new AudioSource[10]);
            // A 60 s win-line clip.
            wins.winLineAudio = Audio(go, 60f);
            wins.fx00CherryFireworks = new List<GameObject>();
            wins.fx02WatermelonFireworks = new List<GameObject>();
            wins.winCreditTextUI = Child("Credit", go);
            wins.translucentReelScreen = Child("Screen", go);
            Engine.EndLoad();

            // Handlers are added after EndLoad, so only events from the tests themselves are
            // recorded.
            slot.OnSpinDone += (won, lines) => spinDone.Add(won);
            slot.OnPlayingWinsBegin += (amount, l, data) => winsBegin.Add(amount);
            slot.OnPlayingWinsDone += () => winsDone++;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            // Restores the console before checking, so a failure here still leaves later output
            // intact.
            Assert.Empty(log.ToString().Split('\n').Where(line => line.StartsWith("Exception:")));
        }

        static GameObject Inactive(string name) { var go = new GameObject(name); go.SetActive(false); return go; }
        static GameObject Template(string name, params Type[] components) { var go = new GameObject(name, components); go.SetActive(false); return go; }
        static GameObject Child(string name, GameObject parent) { var go = new GameObject(name); go.transform.SetParent(parent.transform, false); return go; }
        static List<GameObject> Objects(GameObject parent, int count) { return Enumerable.Range(0, count).Select(i => Child("Fx" + i, parent)).ToList(); }

        static AudioSource Audio(GameObject parent, float seconds)
        {
            var source = Child("Audio", parent).AddComponent<AudioSource>();
            source.clip = AudioClip.Create("clip", (int)(seconds * 44100), 1, 44100, false);
            return source;
        }

        /// <summary>
        /// Steps frame by frame until done returns true, failing after 10 simulated seconds (450
        /// frames) by default.
        /// </summary>
        static void StepUntil(Func<bool> done, float seconds = 10f)
        {
            for (float t = 0; !done(); t += Frame)
            {
                Assert.True(t < seconds, "timed out");
                Engine.Step(Frame);
            }
        }

        /// <summary>
        /// As SpinReelKeepsTheSlotBusyUntilItsReelsLand checks, result row r lands at symbols[r +
        /// 1] of the reel.
        /// </summary>
        int Symbol(int reel, int row) { return slot.reels[reel].symbols[row].GetComponent<JSlotSymbol>().symbolIndex; }

        [Fact]
        public void WinningGridPaysLinesTwoAndThreeAndEndsOnlyWhenSkippable()
        {
            Engine.Step(Frame);
            slot.SpinWithResult(new int[,] { { 1, 3, 1, 3 }, { 0, 0, 6, 6 }, { 0, 0, 0, 0 } }, false);
            StepUntil(() => slot.State != JSlotState.kSpinning);

            Assert.Equal(new[] { 5200 }, spinDone);
            Assert.Equal(new[] { 5200 }, winsBegin);
            Assert.Equal(52, compute.slotWinSpin.totalWon);
            Assert.Equal(new[] { (1, 2), (2, 50) }, compute.lineResultData.Select(w => (w.lineNumber, w.paid)));
            Assert.True(wins.fullWins[0].activeSelf);

            // Calling this while wins are still unskippable does nothing. Only the call after the
            // slot turns skippable ends them, once.
            slot.NotifyPlayingWinsDone();
            Assert.Equal(JSlotState.kPlayingWinsUnskippable, slot.State);
            StepUntil(() => slot.State == JSlotState.kPlayingWinsSkippable);
            slot.NotifyPlayingWinsDone();

            Assert.Equal(JSlotState.kIdle, slot.State);
            Assert.Equal(1, winsDone);
            Assert.False(wins.fullWins[0].activeSelf);
        }

        [Fact]
        public void LosingGridGoesStraightToIdleAndASetRowIsScoredLater()
        {
            Engine.Step(Frame);
            // No line matches, so the slot goes idle with a win of 0 and no wins-begin event.
            slot.SpinWithResult(new int[,] { { 1, 2, 3, 4 }, { 2, 3, 4, 5 }, { 3, 4, 5, 6 } }, false);
            StepUntil(() => slot.State != JSlotState.kSpinning);

            Assert.Equal(JSlotState.kIdle, slot.State);
            Assert.Equal(new[] { 0 }, spinDone);
            Assert.Empty(winsBegin);

            // A row set from the top takes the place of the symbols it replaces.
            float[] Heights() => slot.reels.Select(r => (float)Math.Round(r.symbols[1].transform.localPosition.y, 3)).ToArray();
            float[] heights = Heights();
            // Setting row 1 to the same symbols leaves every reel's symbol at the same height.
            slot.SetSymbols(1, slot.reels.Select(r => r.symbols[1].GetComponent<JSlotSymbol>().symbolIndex).ToArray());
            Assert.Equal(heights, Heights());
            // Four symbol-5s on row 2 give a single line-1 win of 200 credits with 4 matches,
            // reported as 20000.
            slot.SetSymbols(2, new[] { 5, 5, 5, 5 });
            slot.CalculateWins();

            Assert.Equal(new[] { 20000 }, winsBegin);
            var win = Assert.Single(compute.lineResultData);
            Assert.Equal((1, 200, 4), (win.lineNumber, win.paid, win.matches));
            Assert.StartsWith("BlueFish 4", win.setName);
            Assert.Equal(JSlotState.kPlayingWinsUnskippable, slot.State);
        }

        [Fact]
        public void SpinReelKeepsTheSlotBusyUntilItsReelsLand()
        {
            Engine.Step(Frame);
            // Reels 1 and 2 are not spun, so they must keep the same symbol objects.
            var untouched = slot.reels[1].symbols.Concat(slot.reels[2].symbols).ToList();
            bool landed = false;
            int[] column0 = null;
            slot.OnSpinDone += (won, lines) => landed = Enumerable.Range(0, 3).All(r =>
                Symbol(0, r + 1) == column0[r] && Symbol(3, r + 1) == slot.suppliedResult[r, 3]);

            slot.SpinReel(0);
            // Column 0 is copied right after its SpinReel call. Reel 0 is checked against that
            // copy, and reel 3 against suppliedResult as it is when the spin finishes.
            column0 = Enumerable.Range(0, 3).Select(r => slot.suppliedResult[r, 0]).ToArray();
            slot.SpinReel(3);
            slot.Spin();
            Assert.Equal(JSlotState.kSpinning, slot.State);
            StepUntil(() => slot.State != JSlotState.kSpinning);
            // One extra second without a second OnSpinDone shows that the spin completes once.
            for (int i = 0; i < 45; i++) Engine.Step(Frame);

            Assert.Single(spinDone);
            Assert.True(landed);
            Assert.Equal(untouched, slot.reels[1].symbols.Concat(slot.reels[2].symbols));
        }

        [Fact]
        public void FrozenSlotIsNotAutoSpunByItsModule()
        {
            // One spin point would start a spin on the next frame.
            module.spinIndicator.IncreaseSpinCount();
            slot.SetFreezed(true);
            // While frozen, 45 frames pass with the slot idle and the point kept.
            for (int i = 0; i < 45; i++) Engine.Step(Frame);
            Assert.Equal(JSlotState.kIdle, slot.State);
            Assert.Equal(1, module.spinIndicator.spinCount);

            // Once unfrozen, the next frame starts the spin and spends the point.
            slot.SetFreezed(false);
            Engine.Step(Frame);
            Assert.Equal(JSlotState.kSpinning, slot.State);
            Assert.Equal(0, module.spinIndicator.spinCount);
        }
    }
}
