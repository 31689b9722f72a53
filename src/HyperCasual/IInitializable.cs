namespace HyperCasual
{
    /// <summary>
    /// Settings assets that SettingsObject initializes when it first loads them.
    /// </summary>
    public interface IInitializable
    {
        bool IsInitialized { get; }

        void Init();
    }
}
