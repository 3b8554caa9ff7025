/*
 * Deletes elements inside a group and keeps the slide in step with the result: the group either
 * stays, is replaced by another element, or disappears.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements
{
    public static class GroupElementExtention
    {
        public static Paint.Framework.Element DeleteElementsFromSlide(
            this GroupElement groupElement, 
            Paint.Framework.Slide slide,
            IEnumerable<Paint.Framework.Element> elements)
        {
            if (groupElement == null) throw new ArgumentNullException("groupElement");
            if (slide == null) throw new ArgumentNullException("slide");
            if (elements == null) throw new ArgumentNullException("elements");

            var target = groupElement.DeleteElements(elements);
            // The group answered with itself, so the slide is left untouched.
            if (groupElement.Equals(target))
            {
                return target;
            }

            // Any other result takes the group's place on the slide; a null result only removes
            // the group.
            slide.Remove(groupElement);
            if (target != null)
            {
                slide.Add(target);
            }

            return target;
        }
    }
}
