/*
 * Checks the SunVote manager and provider against simulated hardware that the whole process
 * shares. Base 1 is plugged before each test, and each test closes what it opened, so no base
 * stays online for the next one. StartProvider is the common setup for the activity tests. A
 * simulated press reaches the provider's handlers on the calling thread, so lists can be checked
 * right after the presses; only keypad matching and the base coming online are waited for, bounded
 * by Wait.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SunVote;
using Sytazo.Quiz.SunVote;
using Xunit;

namespace Sytazo.Quiz.Tests
{
    /// <summary>
    /// The manager and the provider on the SunVote stand-in, with one base plugged in and key
    /// presses simulated. Every test closes what it opened, so no base stays online for the next.
    /// </summary>
    public class SunVoteTests
    {
        /// <summary>
        /// Upper bound on each wait, so a failing test ends instead of hanging.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        public SunVoteTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test.
            SimulatedHardware.PlugBase(1, "SN-0001");
        }

        /// <summary>
        /// Starts a provider with the given class list and waits until its base is online.
        /// </summary>
        private static SunVoteQuizProvider StartProvider(params QuizClient[] clients)
        {
            var provider = new SunVoteQuizProvider();
            var online = new ManualResetEventSlim();
            // The handler is added before Start so the online report cannot be missed.
            provider.OnBaseConnection += (baseId, state) => online.Set();
            provider.SetupClient(clients);
            provider.Start();
            // Failing here keeps a test from running activities with no base online, where they
            // would only report failure.
            Assert.True(online.Wait(Wait));
            return provider;
        }

        [Fact]
        public void BaseDetectionListsEachBaseOnceAndReportsEveryReply()
        {
            var manager = new SunVoteQuizManager();
            var detected = 0;
            manager.OnBaseDetected += () => detected++;

            manager.StartBaseDetect();
            // A second detection reports every reply again but adds no duplicate serial, so
            // detected reaches 2 while BaseList keeps one entry.
            manager.StartBaseDetect();
            manager.Close();

            Assert.Equal(new[] { "SN-0001" }, manager.BaseList);
            Assert.Equal(2, detected);
        }

        [Fact]
        public void KeypadMatchingReportsThePressedKeypadThenItsNewNumberUntilClosed()
        {
            var manager = new SunVoteQuizManager();
            var keypadIds = new BlockingCollection<int>();
            manager.OnKeypadIdChanged += keypadIds.Add;
            manager.StartKeypadMatch();

            // Matching starts on the manager's own thread: press until the base pairs the keypad.
            int keypadId;
            var tries = 0;
            // Up to 100 presses, 50 ms apart, before keypadId is checked.
            do
            {
                SimulatedHardware.Press(7, "A");
            }
            while (!keypadIds.TryTake(out keypadId, 50) && ++tries < 100);
            Assert.Equal(7, keypadId);

            // TryTake has no timeout here, so the new number must already be reported when
            // ChangeKeypadId returns.
            manager.ChangeKeypadId(21);
            Assert.True(keypadIds.TryTake(out keypadId));
            Assert.Equal(21, keypadId);

            manager.Close();
            manager.ChangeKeypadId(22);
            Assert.Empty(keypadIds);
        }

        [Fact]
        public void StartFindsAndConnectsTheBaseAndCloseDisconnectsIt()
        {
            var provider = new SunVoteQuizProvider();
            var detected = 0;
            var connections = new BlockingCollection<(int, int)>();
            var logs = new ConcurrentQueue<string>();
            provider.OnBaseDetected += () => detected++;
            provider.OnBaseConnection += (baseId, state) => connections.Add((baseId, state));
            provider.OnLog += logs.Enqueue;

            provider.Start();
            // Start detects base 1 and brings it online as state 1; Close reports the same base
            // with state 0.
            Assert.True(connections.TryTake(out var connection, Wait));
            Assert.Equal((1, 1), connection);
            Assert.Equal(1, detected);

            provider.Close();
            Assert.True(connections.TryTake(out connection, Wait));
            Assert.Equal((1, 0), connection);
            Assert.Contains("QuizProvider Start", logs);
            Assert.Contains("QuizProvider Close", logs);
        }

        [Fact]
        public void SignInNamesEachKeypadFromTheClassListOrByItsNumberUntilStopped()
        {
            var provider = StartProvider(new QuizClient("5", "Alice"));
            var signIns = new List<QuizClient>();
            provider.OnReceivedSignIn += (sender, e) => signIns.Add(e.Client);

            provider.StartSignIn();
            SimulatedHardware.Press(5, "A");
            // Keypad 9 is not in the class list, so its client takes the number as both id and
            // name.
            SimulatedHardware.Press(9, "B");
            provider.StopSignIn();
            // After StopSignIn this press is dropped.
            SimulatedHardware.Press(5, "C");
            provider.Close();

            Assert.Equal(new[] { "5", "9" }, signIns.Select(c => c.Id));
            Assert.Equal(new[] { "Alice", "9" }, signIns.Select(c => c.UserName));
        }

        [Fact]
        public void QuizzesGiveOneAnswerPerKeyAndReplaceTheRunningActivity()
        {
            var provider = StartProvider(new QuizClient("5", "Alice"));
            var answers = new List<string>();
            var signIns = 0;
            provider.OnReceivedQuizAnswer += (sender, e) => answers.Add(e.Client.UserName + ":" + string.Join(",", e.Answers));
            provider.OnReceivedSignIn += (sender, e) => signIns++;

            provider.StartSignIn();
            // Sending a quiz replaces the running sign-in, so the press below counts as an answer
            // and signIns stays 0.
            provider.SendQuizToAll(QuizType.Judge);
            SimulatedHardware.Press(5, "A");
            provider.SendQuizToAll(QuizType.Single, 4);
            // A two-key answer comes back as one answer per key, "B,D".
            SimulatedHardware.Press(5, "BD");
            // A multiple-choice quiz starts nothing, so the single-choice one goes on.
            provider.SendQuizToAll(QuizType.Multiple);
            SimulatedHardware.Press(5, "C");
            provider.StopQuiz();
            SimulatedHardware.Press(5, "D");
            provider.Close();

            Assert.Equal(0, signIns);
            Assert.Equal(new[] { "Alice:A", "Alice:B,D", "Alice:C" }, answers);
        }

        [Fact]
        public void QuickRaceReportsOnlyTheFirstPressesWithTheMillisecondsSinceItsStart()
        {
            var provider = StartProvider();
            var quick = new List<ReveivedQuickEventArgs>();
            provider.OnReveivedQuick += (sender, e) => quick.Add(e);

            // total starts before the race, and sinceStart just after it; the presses wait until
            // 20 ms have passed. Each reported time, counted from the race's start, must lie
            // between 20 ms and total's reading, for example presses at 21 ms with total at 23 ms.
            var total = Stopwatch.StartNew();
            provider.StartQuick(2);
            var sinceStart = Stopwatch.StartNew();
            SpinWait.SpinUntil(() => sinceStart.ElapsedMilliseconds >= 20);
            SimulatedHardware.Press(3, "A");
            SimulatedHardware.Press(4, "B");
            // This third press is past the limit of two, so keypad 5 is not reported.
            SimulatedHardware.Press(5, "C");
            var totalMilliseconds = total.Elapsed.TotalMilliseconds;
            provider.StopQuick();
            provider.Close();

            Assert.Equal(new[] { "3", "4" }, quick.Select(e => e.Client.Id));
            Assert.All(quick, e => Assert.InRange(e.Milliseconds, 20, totalMilliseconds));
        }

        [Fact]
        public void AnActivityStartedWithNoBaseOnlineReportsFailure()
        {
            var provider = new SunVoteQuizProvider();
            var failed = 0;
            provider.OnBusinessFailed += () => failed++;

            // No provider was started, so no base is online and StartSignIn raises
            // OnBusinessFailed once.
            provider.StartSignIn();

            Assert.Equal(1, failed);
        }
    }
}
