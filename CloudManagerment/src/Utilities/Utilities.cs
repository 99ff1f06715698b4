namespace CloudManagerment.Utilities
{
    /// <summary>
    /// 程序只引用这个命名空间；引用要有一个类型才能解析
    /// </summary>
    internal static class UtilitiesNamespace
    {
    }
}
