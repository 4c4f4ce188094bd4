    /// <summary>
    /// Fixed host version number; as a const, it is inlined into callers.
    /// </summary>
    public static class MainClientVersion {
        /// <summary>
        /// 这是主控端的更新版本号，跟host的区别，全局的数字是为了确保服务端热更模块在热更的时候主控端是否也更新。
        /// </summary>
        public const int HostSVNVersion =10000;
    }
