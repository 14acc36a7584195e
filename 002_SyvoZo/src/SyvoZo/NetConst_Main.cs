namespace SyvoZo
{
    public static class NetConst
    {
        /// <summary> 特定会话ID:默认主数据 </summary>
        public const string SessionID_Main = "sessionID";
        /// <summary> 特定会话ID:获取 </summary>
        public const string SessionID_Get = "GetSessionID";
        public const string Echo = "Echo";
        public const string Close = "Close";
        public const string Error = "Error";
    }
    /// <summary>
    /// Main is 0; Move takes the next value, 1.
    /// </summary>
    public enum NetChannel
    {
        /// <summary>
        /// 主数据
        /// </summary>
        Main = 0,

        /// <summary>
        /// 运动数据
        /// </summary>
        Move
    }

    public enum NetWay
    {
        /// <summary>
        /// 正式
        /// </summary>
        Formal,

        /// <summary>
        /// 开发
        /// </summary>
        Develop,
        /// <summary>
        /// 离线
        /// </summary>
        Offline,
    }
}
