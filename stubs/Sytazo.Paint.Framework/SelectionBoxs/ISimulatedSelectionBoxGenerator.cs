// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.ISimulatedSelectionBoxGenerator (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISimulatedSelectionBoxGenerator
    {
        bool IsSimulated { get; }

        ISimulatedSelectionBoxGenerator GetSimulatedGeneratorCopy();
    }
}
