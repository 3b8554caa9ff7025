namespace Sytazo.IxvaVex.Foundation.Versioning
{
    /// <summary>
    /// The namespace is imported by the PPT assistant; no member of it is used yet.
    /// </summary>
    internal static class VersioningNamespace
    {
    }
}
