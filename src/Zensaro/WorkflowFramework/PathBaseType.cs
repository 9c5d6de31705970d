namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// The base folders that a configured relative path may name.
    /// </summary>
    public enum PathBaseType
    {
        COMMONAPPLICATIONDATA,
        PROGRAMFILES,
        TEMP
    }
}
