/*
 * Drives a SunVote base for classroom sign-in, quizzes and quick answers, and turns its callbacks
 * into the IQuizProvider events. Start opens the connection and asks for model info. The
 * model-info callback then reopens the connection on the reported base, and the online callback
 * releases BaseOnLine. Activities go through ActivateQuiz, which keeps the stop action of the
 * current activity so the Stop methods can end it. Key callbacks are matched to clients through
 * the list given to SetupClient.
 */
using SunVote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Sytazo.Quiz.SunVote
{
    public partial class SunVoteQuizProvider : IQuizProvider
    {
        /// <summary>
        /// The field is static, so all provider instances share it. It starts signalled, so
        /// ActivateQuiz does not block before any base has reported online.
        /// </summary>
        private static readonly ManualResetEvent BaseOnLine = new ManualResetEvent(true);
        private const int DefaultQuizOptionNumber = 4;
        private readonly BaseConnectionClass _connection;
        private readonly BaseManageClass _baseManageClass;
        /// <summary>
        /// Never set, so it starts at 0 and failed starts are not retried; once used up it stays
        /// spent for later activities.
        /// </summary>
        private int _retryTimes;

        private string _baseIds = "";
        
        public IList<QuizClient> Clients { get; private set; }
        public event Action OnBaseDetected;
        public event Action<int, int> OnBaseConnection;
        public event Action<string> OnLog;
        public event Action OnBusinessFailed;

        public event EventHandler<ReveivedSignInEventArgs> OnReceivedSignIn;
        public event EventHandler<ReceivedQuizAnswerEventArgs> OnReceivedQuizAnswer;
        public event EventHandler<ReveivedQuickEventArgs> OnReveivedQuick;

        /// <summary>
        /// Creates the connection and a base manager on it, and attaches the four handlers.
        /// </summary>
        public SunVoteQuizProvider()
        {
            _connection = new BaseConnectionClass();
            _baseManageClass = new BaseManageClass { BaseConnection = _connection };
            _connection.OnBaseOnLine += _connection_OnBaseOnLine;
            _connection.OnReceiveKeyValue += _connection_OnReceiveKeyValue;
            _connection.OnReceiveString += _connection_OnReceiveString;
            _baseManageClass.OnGetModelInfo += _baseManageClass_OnGetModelInfo;
        }

        public void Start()
        {
            _connection.Open(1, "0");
            _baseManageClass.GetModelInfo(0);
            OnLog?.Invoke("QuizProvider Start");
        }

        public void Close()
        {
            _connection.Close();
            OnLog?.Invoke("QuizProvider Close");
        }

        public void StopSignIn()
        {
            _activeQuiz?.Stop();
        }

        public void SetupClient(IList<QuizClient> clients)
        {
            Clients = clients;
            OnLog?.Invoke("SetupClient");
        }
        /// <summary>
        /// This overload and the next fill in 4 options and letter mode, then call the overload
        /// that takes OptionsMode.
        /// </summary>
        public void SendQuizToAll(QuizType quizType)
        {
            SendQuizToAll(quizType, DefaultQuizOptionNumber);
        }
        public void SendQuizToAll(QuizType quizType, int optionsNumber)
        {
            SendQuizToAll(quizType, OptionsMode.Letter, optionsNumber);
        }

        public void StopQuiz()
        {
            _activeQuiz?.Stop();
        }

        public void StopQuick()
        {

            _activeQuiz?.Stop();
        }

        private void ActivateQuiz(Func<string> startFunc, Func<string> stopFunc)
        {
            // Any previous activity is stopped before the new one starts. A start result of "0"
            // means success, and other results are retried while the counter allows. For example,
            // with _retryTimes at 2 and results "5", "5", "0", the start succeeds on the third
            // try. Whatever the outcome, the stop action is kept, so a later Stop still calls it.
            BaseOnLine.WaitOne();
            _activeQuiz?.Stop();
            var errorCode = startFunc.Invoke();
            while (errorCode != "0" && _retryTimes-- > 0)
            {
                errorCode = startFunc.Invoke();
            }
            if (errorCode != "0")
            {
                OnBusinessFailed?.Invoke();
            }
            _activeQuiz = new ActiveQuiz(stopFunc);
        }

        class ActiveQuiz
        {
            private readonly Func<string> _stopFunc;

            public ActiveQuiz(Func<string> stopFunc)
            {
                _stopFunc = stopFunc;
            }

            public void Stop()
            {
                _stopFunc.Invoke();
            }
        }
        private void RaiseReceivedSignIn(int clientId)
        {
            OnReceivedSignIn?.Invoke(this, new ReveivedSignInEventArgs(GetClientById(clientId)));
        }

        private void RaiseReceivedQuizAnswer(int clientId, string answerString)
        {
            // Each character of the answer becomes one entry, so "AC" gives ["A", "C"].
            OnReceivedQuizAnswer?.Invoke(this, new ReceivedQuizAnswerEventArgs(GetClientById(clientId),
                answerString.Select(keyChar => keyChar.ToString()).ToList()));
        }

        private void RaiseReveivedQuick(int clientId, double milliseconds)
        {
            OnReveivedQuick?.Invoke(this, new ReveivedQuickEventArgs(GetClientById(clientId), milliseconds));
        }

        private QuizClient GetClientById(int clientId)
        {
            // Returns a new client rather than one from Clients. The id is the keypad number, and
            // the name comes from the first configured client whose Id parses to that number. For
            // example, keypad 7 with no match gives Id "7" and a null name, so UserName reads "7".
            // Each configured Id must parse as an int.
            return new QuizClient(clientId.ToString(), Clients.FirstOrDefault(c => int.Parse(c.Id) == clientId)?.UserName);
        }

        void _connection_OnBaseOnLine(int baseid, int state)
        {
            OnBaseConnection?.Invoke(baseid, state);
            // The event is released whatever state the base reports.
            BaseOnLine.Set();
            OnLog?.Invoke($"BaseOnLine baseid:{baseid} state:{state}");
        }

        void _baseManageClass_OnGetModelInfo(int baseid, int model, int hver, int sver, string serial)
        {

            _baseIds = baseid.ToString();
            OnBaseDetected?.Invoke();
            // Opening the reported base runs on a new thread, so this callback returns at once.
            var thread = new Thread(() =>
            {
                _connection.Open(1, _baseIds);
            });
            thread.Start();

            OnLog?.Invoke($"BaseModelInfo baseid:{baseid} hSerial:{serial}");
        }

        void _connection_OnReceiveKeyValue(string tag, int keyId, int keyValue, string keyTime)
        {
            // Every key-value report is raised as a sign-in; the tag, the value and the time are
            // not used.
            RaiseReceivedSignIn(keyId);
        }

        private void _connection_OnReceiveString(string tag, int keyId, string keyValue, double keyTime)
        {
            RaiseReceivedQuizAnswer(keyId, keyValue);
        }

    }
}
