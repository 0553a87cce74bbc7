namespace TelleRo.Dto.Dal.LongRunningTasks
{
    /// <summary>
    /// A task's status id (1 when created).
    /// </summary>
    public enum DbLongRunningTaskStatus : long
    {
    }
}
