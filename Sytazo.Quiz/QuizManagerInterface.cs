using System;
using System.Collections.Generic;

namespace Sytazo.Quiz
{
    public interface IQuizManager
    {
        /// <summary>
        /// 班级名称列表
        /// </summary>
        IList<string> ClassNames { get; }

        /// <summary>
        /// 加载特定班级配置
        /// </summary>
        /// <param name="className">班级名称</param>
        /// <returns>班级的终端</returns>
        IList<QuizClient> Load(string className);

        /// <summary>
        /// 保存班级终端配置
        /// </summary>
        /// <param name="className">班级名称</param>
        /// <param name="clients">班级的终端</param>
        void Setup(string className, IList<QuizClient> clients);

        /// <summary>
        /// 获取总班级配置
        /// </summary>
        /// <returns></returns>
        IList<ClassClientInfo> GetClassInfos();

        /// <summary>
        /// 移除某一班级配置
        /// </summary>
        /// <param name="className">班级名称</param>
        void RemoveClassInfo(string className);
    }
   

    public interface ISunVoteQuizManager : IQuizManager
    {
        /// <summary>
        /// 键盘号有变化
        /// </summary>
        event Action<int> OnKeypadIdChanged;

        event Action OnBaseDetected;
        /// <summary>
        /// 开始基站侦测
        /// </summary>
        void StartBaseDetect();

        /// <summary>
        /// Serial numbers of the bases found so far, with no duplicates.
        /// </summary>
        List<string> BaseList { get; set; }

        /// <summary>
        /// 更改键盘Id
        /// </summary>
        /// <param name="keyId"></param>
        void ChangeKeypadId(int keyId);

        /// <summary>
        /// 开始键盘匹配
        /// </summary>
        void StartKeypadMatch();

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();
    }
}
