/*
 * Runs a whole session as a host program would. Two simulated bases are plugged in, a three-client
 * class list is saved and listed, the bases are detected, and keypad 9 is paired and renumbered 4.
 * A provider loaded with that class then runs sign-in, a single-choice quiz, a judge quiz and a
 * two-place quick race from simulated presses, and what is printed after the setup comes from the
 * manager's and provider's events. Bases must be plugged before detection and Start, and the
 * provider should be online before any activity starts.
 */
using System;
using System.Threading;
using SunVote;
using Sytazo.Quiz.SunVote;

namespace Sytazo.Quiz.Example
{
    /// <summary>
    /// Runs a class with keypads as a host program does, on the SunVote stand-in: the bases and the
    /// key presses come from SimulatedHardware, and everything printed after them comes from the
    /// library's events.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The same name both saves the list and loads it back; a name with no saved class would
        /// load an empty list.
        /// </summary>
        private const string ClassName = "Class 3A";

        public static void Main()
        {
            // Plugging again with the same id would only replace that base's serial.
            SimulatedHardware.PlugBase(1, "SN-0001");
            SimulatedHardware.PlugBase(2, "SN-0002");

            var manager = new SunVoteQuizManager();
            manager.Setup(ClassName, new[] { new QuizClient("1", "Alice"), new QuizClient("2", "Bob"), new QuizClient("3", "Carol") });
            Console.WriteLine("Classes: " + string.Join(", ", manager.ClassNames));

            manager.StartBaseDetect();
            Console.WriteLine("Bases: " + string.Join(", ", manager.BaseList));

            var keypadIdChanged = new AutoResetEvent(false);
            manager.OnKeypadIdChanged += keyId =>
            {
                Console.WriteLine($"Keypad number: {keyId}");
                keypadIdChanged.Set();
            };
            manager.StartKeypadMatch();
            // Matching starts on the manager's own thread: press until the base pairs the keypad.
            var tries = 0;
            // Each press waits up to 50 ms for the pairing report; after 100 tries, about five
            // seconds, the loop gives up and goes on.
            do
            {
                SimulatedHardware.Press(9, "A");
            }
            while (!keypadIdChanged.WaitOne(50) && ++tries < 100);
            // The paired keypad takes number 4, which OnKeypadIdChanged reports again; keypad 4 is
            // not in the class list, so at sign-in it is named by its number.
            manager.ChangeKeypadId(4);

            var provider = new SunVoteQuizProvider();
            var online = new ManualResetEventSlim();
            provider.OnBaseConnection += (baseId, state) =>
            {
                Console.WriteLine($"Base {baseId} state {state}");
                online.Set();
            };
            provider.OnBusinessFailed += () => Console.WriteLine("The activity did not start");
            provider.OnReceivedSignIn += (sender, e) => Console.WriteLine($"Signed in: {e.Client.UserName}");
            provider.OnReceivedQuizAnswer += (sender, e) => Console.WriteLine($"Answer of {e.Client.UserName}: {string.Join(",", e.Answers)}");
            provider.OnReveivedQuick += (sender, e) => Console.WriteLine($"Quick answer of {e.Client.UserName} after {e.Milliseconds:0.000} ms");
            provider.SetupClient(manager.Load(ClassName));
            provider.Start();
            // The wait's result is ignored; with no base online, the activities below would only
            // raise OnBusinessFailed.
            online.Wait(TimeSpan.FromSeconds(5));

            Console.WriteLine("Sign-in");
            provider.StartSignIn();
            SimulatedHardware.Press(1, "A");
            SimulatedHardware.Press(2, "A");
            SimulatedHardware.Press(3, "A");
            SimulatedHardware.Press(4, "A");
            provider.StopSignIn();

            Console.WriteLine("Single-choice quiz");
            provider.SendQuizToAll(QuizType.Single, OptionsMode.Letter, 4);
            SimulatedHardware.Press(1, "A");
            SimulatedHardware.Press(2, "C");
            SimulatedHardware.Press(3, "A");
            provider.StopQuiz();

            Console.WriteLine("Judge quiz");
            provider.SendQuizToAll(QuizType.Judge);
            SimulatedHardware.Press(1, "1");
            SimulatedHardware.Press(2, "2");
            SimulatedHardware.Press(3, "1");
            provider.StopQuiz();

            Console.WriteLine("Quick-answer race for two");
            // Only the first two presses count, here keypads 3 and 1, so keypad 2 gets no report.
            provider.StartQuick(2);
            SimulatedHardware.Press(3, "A");
            SimulatedHardware.Press(1, "A");
            SimulatedHardware.Press(2, "A");
            provider.StopQuick();

            // Closing the provider takes its base offline, so OnBaseConnection prints once more
            // with state 0.
            provider.Close();
            manager.Close();
        }
    }
}
