namespace Sytazo.IxvaVex.Api.TransferFunctions
{
    /// <summary>
    /// The namespace is imported by the guard and updater code; no member of it is used yet.
    /// </summary>
    internal static class TransferFunctionNames
    {
    }
}
