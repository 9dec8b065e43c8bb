namespace AppService.Helper
{
    /// <summary>
    /// Result of checking the iTunes install: not installed, file missing, version too old, or
    /// usable.
    /// </summary>
    public enum ENUM_ITUNES_STATUS
    {
        /// <summary>
        /// 没有安装
        /// </summary>
        NONE,
        /// <summary>
        /// 没有文件
        /// </summary>
        FILE_NOT_EXIST,
        /// <summary>
        /// 版本低
        /// </summary>
        LOW,
        /// <summary>
        /// 正常
        /// </summary>
        NORMAL
    }
}
