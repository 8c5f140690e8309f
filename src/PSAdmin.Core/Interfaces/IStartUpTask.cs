namespace PSAdmin.Core.Interfaces
{
    /// <summary>
    /// Run once at start-up by the bootstrapper when enabled.
    /// </summary>
    public interface IStartUpTask
    {
        bool IsEnabled { get; }
        void Execute();
    }
}
