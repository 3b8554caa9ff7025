namespace Sytazo.IxvaVex.Foundation.BusinessApi
{
    /// <summary>
    /// The namespace is imported by the PPT assistant; no member of it is used yet.
    /// </summary>
    internal static class BusinessApiNamespace
    {
    }
}
