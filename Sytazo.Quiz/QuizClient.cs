using System;
using System.Runtime.Serialization;

namespace Sytazo.Quiz
{
    /// <summary>
    /// 学生终端
    /// </summary>
    [DataContract]
    public class QuizClient
    {
        /// <summary>
        /// 键盘号码
        /// </summary>
        [DataMember(Name = "Id")]
        public string Id { get; set; }
        /// <summary>
        /// 学生的姓名
        /// </summary>
        [DataMember(Name = "UserName")]
        public string UserName
        {
            // A null or empty name falls back to the keypad number, so callers always get
            // something to show as long as Id is set.
            get { return !String.IsNullOrEmpty(_userName) ? _userName : Id; }
            set { _userName = value; }
        }

        /// <summary>
        /// Serialization still goes through the UserName getter, so a nameless client is saved with
        /// its Id as its name.
        /// </summary>
        private string _userName;

        /// <summary>
        /// 初始化一个不具有学生姓名的终端
        /// </summary>
        public QuizClient()
        {
        }

        /// <summary>
        /// 初始化一个具有学生姓名的终端
        /// </summary>
        /// <param name="id">键盘号码</param>
        /// <param name="userName">学生姓名</param>
        public QuizClient(string id, string userName)
        {
            Id = id;
            UserName = userName;
        }
    }
}
