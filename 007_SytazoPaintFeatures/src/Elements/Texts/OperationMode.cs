/*
 * Text operation mode: normal (0) or transform (1).
 */
namespace Sytazo.Paint.Features.Elements.Texts
{
    public enum OperationMode
    {
        Normal = 0,
        Transform = 1
    }
}
