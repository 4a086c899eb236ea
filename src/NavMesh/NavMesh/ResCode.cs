namespace NavMesh.NavMesh
{
    /// <summary>
    /// 导航加载返回码。
    /// </summary>
    public enum NavResCode
    {
        /// <summary>
        /// 正常返回
        /// </summary>
        Success =0,

        /// <summary>
        /// 失败。
        /// </summary>
        Failed = -1,

        /// <summary>
        /// 没有找到节点配置。
        /// </summary>
        NotFindDt = -2,

        /// <summary>
        /// 没有找到路径文件。
        /// </summary>
        FileNotExist = -3,

        /// <summary>
        /// 版本不匹配。
        /// </summary>
        VersionNotMatch = -4
    }

    /// <summary>
    /// 多边形求交返回码
    /// </summary>
    public enum PolyResCode
    {
        /// <summary>
        /// 正常返回
        /// </summary>
        Success = 0,
        /// <summary>
        /// 错误：输入为空
        /// </summary>
        ErrEmpty = -1,
        /// <summary>
        /// 两多边形不相交
        /// </summary>
        ErrNotCross = -2,
        /// <summary>
        /// 错误：相交线段数量与预计不符合
        /// </summary>
        ErrCrossNum = -3,
        /// <summary>
        /// 目标点在障碍外面
        /// </summary>
        ErrNotInside = -4
    }
}
