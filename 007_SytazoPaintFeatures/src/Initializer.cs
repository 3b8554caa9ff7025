/*
 * Registers interface factories with InterfaceCreator and equips a Board with feature services.
 * The parameterless Initialize maps IGroupElement to GroupElement and ISelectionBoxGenerator to
 * SelectionBoxGenerator. The Board overload attaches a performance collector that reports to the
 * debug console, plus an element part adapter manager holding a TextElementLineAdapter.
 */
using System.Collections.Generic;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Partial;
using Sytazo.Paint.Features.Performance;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Partial;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Performance;
using IGroupElement = Sytazo.Paint.Framework.Elements.IGroupElement;

namespace Sytazo.Paint.Features
{
    public class Initializer : IPaintInitializer
    {
        void IPaintInitializer.Initialize()
        {
            InterfaceCreator.RegisterInterfaceInstance<IGroupElement>(
                obj => obj == null ? new GroupElement() : new GroupElement((IEnumerable<Element>)obj));
            InterfaceCreator.RegisterInterfaceInstance<ISelectionBoxGenerator>(() => new SelectionBoxGenerator());
        }

        void IPaintInitializer.Initialize(Board board)
        {
            UIPerformance.SetPerformanceCollector(board, new PerformanceCollector(new DebugConsolePerformanceReporter()));

            ElementPartAdapterManager adapterManager = new ElementPartAdapterManager();
            adapterManager.Add(new TextElementLineAdapter());
            ElementPartAdapterManager.SetElementPartAdapterManager(board, adapterManager);
        }
    }
}
