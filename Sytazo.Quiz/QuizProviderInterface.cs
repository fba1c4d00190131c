using System;
using System.Collections.Generic;

namespace Sytazo.Quiz
{
    /// <summary>
    /// Multiple is declared, but the SunVote provider starts nothing for it.
    /// </summary>
    public enum QuizType
    {
        /// <summary>
        /// 判断题
        /// </summary>
        Judge,

        /// <summary>
        /// 单选题
        /// </summary>
        Single,

        /// <summary>
        /// 多选题
        /// </summary>
        Multiple
    }

    /// <summary>
    /// Activities share one slot: starting sign-in, a question or a race stops whatever is running,
    /// so the Stop methods all end the current activity.
    /// </summary>
    public interface IQuizProvider
    {
        /// <summary>
        /// 终端信息
        /// </summary>
        IList<QuizClient> Clients { get; }

        /// <summary>
        /// 课堂答题的启动
        /// </summary>
        void Start();

        /// <summary>
        /// 课堂答题的关闭
        /// </summary>
        void Close();

        /// <summary>
        /// 开启签到
        /// </summary>
        void StartSignIn();

        /// <summary>
        /// 中止签到
        /// </summary>
        void StopSignIn();

        /// <summary>
        /// 配置终端
        /// </summary>
        /// <param name="clients">需要使用的终端</param>
        void SetupClient(IList<QuizClient> clients);

        /// <summary>
        /// 发送答题 <see cref="QuizType.Judge"/>
        /// </summary>
        /// <param name="quizType">题目类型</param>
        void SendQuizToAll(QuizType quizType);

        /// <summary>
        /// 发送答题 <see cref="QuizType.Single"/> <seealso cref="QuizType.Multiple"/>
        /// </summary>
        /// <param name="quizType">题目类型</param>
        /// <param name="optionsNumber">选项个数</param>
        void SendQuizToAll(QuizType quizType, int optionsNumber);

        /// <summary>
        /// 发送答题 <see cref="QuizType.Single"/> <seealso cref="QuizType.Multiple"/>
        /// </summary>
        /// <param name="quizType">题目类型</param>
        /// <param name="optionsMode">选项表示形式</param>
        /// <param name="optionsNumber">选项个数</param>
        void SendQuizToAll(QuizType quizType, SunVote.OptionsMode optionsMode, int optionsNumber);

        /// <summary>
        /// 中止答题
        /// </summary>
        void StopQuiz();

        /// <summary>
        /// 开启抢答
        /// </summary>
        /// <param name="quickNumber">抢答人数</param>
        void StartQuick(int quickNumber);

        /// <summary>
        /// 中止抢答
        /// </summary>
        void StopQuick();

        /// <summary>
        /// 收到终端签到的事件
        /// </summary>
        event EventHandler<ReveivedSignInEventArgs> OnReceivedSignIn;

        /// <summary>
        /// 收到终端答题的事件
        /// </summary>
        event EventHandler<ReceivedQuizAnswerEventArgs> OnReceivedQuizAnswer;

        /// <summary>
        /// 收到终端抢答的事件
        /// </summary>
        event EventHandler<ReveivedQuickEventArgs> OnReveivedQuick;
    }
}
