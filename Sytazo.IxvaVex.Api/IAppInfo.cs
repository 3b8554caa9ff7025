namespace Sytazo.IxvaVex
{
    /// <summary>
    /// What the program's assembly says about itself; the indexer reads its AssemblyMetadata.
    /// </summary>
    public interface IAppInfo
    {
        string this[string key] { get; }

        string ProductName { get; }

        string Version { get; }

        string Company { get; }
    }
}
