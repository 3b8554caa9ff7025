using Sytazo.Composition;

namespace Sytazo.IxvaVex.Utils.Logging;

/// <summary>
/// The program's container, installed as Container.Current by the Foundation startup.
/// </summary>
public class MefContainerAdapter : Container
{
}
