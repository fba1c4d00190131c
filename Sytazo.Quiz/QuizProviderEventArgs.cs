using System;
using System.Collections.Generic;

namespace Sytazo.Quiz
{
    /// <summary>
    /// 学生回答答案的事件参数
    /// </summary>
    public class ReceivedQuizAnswerEventArgs : EventArgs
    {
        /// <summary>
        /// 回答问题的终端
        /// </summary>
        public QuizClient Client { get; private set; }

        /// <summary>
        /// 终端选择的答案
        /// </summary>
        public IList<string> Answers { get; private set; }

        /// <summary>
        /// 初始化学生回答答案的事件参数
        /// </summary>
        /// <param name="client">回答问题的终端</param>
        /// <param name="answers">终端选择的答案</param>
        public ReceivedQuizAnswerEventArgs(QuizClient client, IList<string> answers)
        {
            // Answers holds one entry per character the keypad sent, in the order sent.
            Client = client;
            Answers = answers;
        }
    }

    /// <summary>
    /// 终端抢答的事件参数
    /// </summary>
    public class ReveivedQuickEventArgs : EventArgs
    {
        /// <summary>
        /// 抢答的终端
        /// </summary>
        public QuizClient Client { get; private set; }

        /// <summary>
        /// 回答耗费的时间
        /// </summary>
        public double Milliseconds { get; private set; }

        /// <summary>
        /// 初始化终端抢答的事件参数
        /// </summary>
        /// <param name="client">抢答的终端</param>
        /// <param name="milliseconds">反应耗费的时间</param>
        public ReveivedQuickEventArgs(QuizClient client, double milliseconds)
        {
            // For quick-answer races this is the keypad time multiplied by 1000.
            Client = client;
            Milliseconds = milliseconds;
        }
    }

    /// <summary>
    /// 终端签到的事件参数
    /// </summary>
    public class ReveivedSignInEventArgs : EventArgs
    {
        /// <summary>
        /// 签到的终端
        /// </summary>
        public QuizClient Client { get; private set; }

        /// <summary>
        /// 初始化终端签到的事件参数
        /// </summary>
        /// <param name="client">签到的终端</param>
        public ReveivedSignInEventArgs(QuizClient client)
        {
            // Client is built from the key number, with the student's name when the class list has
            // one.
            Client = client;
        }
    }
}
