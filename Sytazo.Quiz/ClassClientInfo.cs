using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.Quiz
{
    /// <summary>
    /// 班级终端配置
    /// </summary>
    [DataContract(Name = "Class")]
    public class ClassClientInfo
    {
        /// <summary>
        /// 班级名称
        /// </summary>
        [DataMember(Name = "Name")]
        public string ClassName { get; set; }

        /// <summary>
        /// 班级的终端信息
        /// </summary>
        [DataMember(Name = "Clients")]
        public IList<QuizClient> Clients { get; set; }
    }
}
