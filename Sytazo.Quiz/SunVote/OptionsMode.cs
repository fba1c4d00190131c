namespace Sytazo.Quiz.SunVote
{
    /// <summary>
    /// 选项表示
    /// </summary>
    public enum OptionsMode
    {
        /// <summary>
        /// 字母选项 如：ABCD
        /// </summary>
        Letter,
        /// <summary>
        /// 数字选项 如：1234
        /// </summary>
        Number
    }

}
