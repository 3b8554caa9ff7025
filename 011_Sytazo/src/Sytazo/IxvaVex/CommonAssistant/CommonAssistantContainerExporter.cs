/*
 * Declares an empty public sealed class with no members.
 */
namespace Sytazo.IxvaVex.CommonAssistant
{
    public sealed class CommonAssistantContainerExporter
    {
    }
}
