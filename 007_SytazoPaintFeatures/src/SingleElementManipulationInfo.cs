/*
 * Holds the element under an element manipulation, its permitted transforms and starting rotation,
 * and whether rotation has crossed its threshold.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
  internal class SingleElementManipulationInfo
  {
    public Element Element
    {
      get;
      set;
    }

    public PermittedTransforms PermittedTransforms
    {
      get;
      set;
    }

    public double OriginalRotation
    {
      get;
      set;
    }

    public bool HasRotatingStarted
    {
      get;
      set;
    }
  }
}
