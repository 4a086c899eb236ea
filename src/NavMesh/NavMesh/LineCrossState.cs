namespace NavMesh.NavMesh
{
    /// <summary>
    /// Values are implicit 0 to 3, so reordering the members changes any stored or compared
    /// integers.
    /// </summary>
    public enum LineCrossState
    {
        COLINE,     //共线
        PARALLEL,   //平行
        CROSS,      //相交
        NOT_CROSS   //不相交
    }

    /// <summary>
    /// 返回结果，为了方便阅读理解，将三角形指待查询多边形，将多边形指当前障碍的边，点指当前的关键点。
    /// </summary>
    public enum PointSide
    {
        /// <summary>
        /// ON_LINE is 0 and therefore the default result.
        /// </summary>
        ON_LINE,    //在边上
        LEFT_SIDE,  //在左边
        RIGHT_SIDE  //在右边
    }
}
