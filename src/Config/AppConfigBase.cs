namespace LanvoRo.Config
{
    /// <summary>
    /// What the shared path helpers need from an app's configuration.
    /// </summary>
    public abstract class AppConfigBase
    {
        public abstract string AppName { get; }
    }
}
