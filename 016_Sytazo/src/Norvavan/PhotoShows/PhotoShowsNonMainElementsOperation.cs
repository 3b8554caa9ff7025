/*
 * Base for operations on a slide's secondary elements, such as inks, that must stay aligned with
 * the slide's main element. The constructor copies the element list, finds the main element and
 * records its transform state. TransformTheNonMainElements later gets the transform change from
 * the calculator and applies it to each element.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Norvavan.PhotoShows;

internal abstract class PhotoShowsNonMainElementsOperation<T> : ElementOperation where T : Element
{
    private readonly Element _mainElement;
    private readonly IList<T> _nonMainElements;
    private readonly ElementTransformDeltaCalculator _transformDeltaCalculator;

    protected PhotoShowsNonMainElementsOperation(string operationId, Slide slide, IEnumerable<T> nonMainElements) :
        base(slide)
    {
        OperationId = operationId;
        // Copied to an array so later changes to the caller's sequence cannot alter what is undone
        // or redone.
        _nonMainElements = nonMainElements.ToArray();
        _mainElement = slide.GetMainElement();
        // With no main element there is no calculator, and the transform step does nothing.
        _transformDeltaCalculator = _mainElement == null ? null : new ElementTransformDeltaCalculator(_mainElement, false);
        _transformDeltaCalculator?.RecordOldState();
    }

    public string OperationId { get; }

    protected IReadOnlyList<T> GetElements() => new ReadOnlyCollection<T>(_nonMainElements);

    protected void TransformTheNonMainElements()
    {
        if (_transformDeltaCalculator is null)
            return;

        Matrix matrix = _transformDeltaCalculator.RecordNewStateAndCalculateTransformFromTheOld();
        foreach (T nonMainElement in _nonMainElements)
            nonMainElement.Transform = nonMainElement.Transform * matrix;
    }
}
