/*
 * Base for aligners that work from the integer-precision bounds of the elements chosen by Filter.
 * Subclasses read those bounds through ElementBoundsList after preparation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
	public abstract class LengthAligner : AlignerBase
	{
		/// <summary>
		/// This list stays empty unless exactly one element is being operated on.
		/// </summary>
		protected ReadOnlyCollection<IntegerPreciseRect> ElementBoundsList { get; private set; }

		protected sealed override void PrepairCore(Slide slide,
			ICollection<Element> staticElements,
			ICollection<Element> operatingElements)
		{
			// With one operating element, each filtered element's bounds are checked and converted
			// by PreciseFactory.
			IList<IntegerPreciseRect> tempList = operatingElements.Count != 1
				? new IntegerPreciseRect[0]
				: Filter(staticElements, operatingElements)
					.Select(GetAndCheckBounds)
					.Select(x => PreciseFactory.Convert(x))
					.ToList();
			ElementBoundsList = new ReadOnlyCollection<IntegerPreciseRect>(tempList);
		}

		/// <summary>
		/// A bad rectangle only throws in debug mode; otherwise it is logged and still returned,
		/// and so still used.
		/// </summary>
		private Rect GetAndCheckBounds(Element element)
		{
			var bounds = element.Outline.GetExternalBounds();
			// Catches an empty rectangle, or one whose top or bottom corners coincide.
			if (bounds.IsEmpty || (bounds.TopLeft.Equals(bounds.TopRight) || bounds.BottomLeft.Equals(bounds.BottomRight)))
			{
				if (DebuggingProperties.IsDebug)
				{
					throw new InvalidOperationException($"仅Debug下抛出，当前画布中存在宽或高非法的元素， 类型 {element?.GetType()}, 宽 {bounds.Width} 高 {bounds.Height}");
				}
				else
				{
					Tracer.Error($"存在宽或高非法的元素， 类型为 {element?.GetType()}, ({bounds.Left},{bounds.Top}), {bounds.Width} * {bounds.Height}");
				}
			}

			return bounds;
		}
		
		/// <summary>
		/// By default, all static elements are kept, and operatingElements is not used.
		/// </summary>
		protected virtual IEnumerable<Element> Filter(ICollection<Element> staticElements, ICollection<Element> operatingElements)
		{
			return staticElements;
		}
	}
}
