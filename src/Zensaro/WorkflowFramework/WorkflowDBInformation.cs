namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Information read from a workflow script.
    /// </summary>
    public class WorkflowDBInformation
    {
        public string NAVersion { get; set; }
    }
}
