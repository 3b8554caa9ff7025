/*
 * Stores a group element as a list of child element records. The group can be enumerated directly
 * over those children, and a null list enumerates as empty. An optional internal link ties the
 * record to the runtime group it came from and to the elements reorganized from that group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

// ReSharper disable once CheckNamespace

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <inheritdoc cref="ElementSaveInfo" />
    [SaveInfoContract("Group", Description = "组合元素")]
    public class GroupSaveInfo : ElementSaveInfo, IEnumerable<ElementSaveInfo>
    {
        /// <summary>
        ///     组合的元素
        /// </summary>
        [SaveInfoMember(
            "Elements",
            Description = "组合的元素",
            IsRequired = true,
            IsDeltaSupported = false)]
        public IList<ElementSaveInfo> Elements { get; set; }

        /// <summary>
        ///     已重构的元素源
        /// </summary>
        [CanBeNull]
        internal GroupElementReorganizedElementSource ReorganizedElementSource { get; set; }

        /// <inheritdoc />
        protected override ElementSaveInfo CloneElement()
        {
            // Cloning rewrites Elements in place and returns this same instance. A null list is
            // left untouched.
            if (Elements != null)
            {
                for (var i = 0; i < Elements.Count; i++)
                {
                    // Each child is replaced by its own clone, so nested groups are cloned
                    // recursively. A null entry would throw here.
                    Elements[i] = Elements[i].Clone();
                }
            }

            return this;
        }

        IEnumerator<ElementSaveInfo> IEnumerable<ElementSaveInfo>.GetEnumerator()
        {
            // When Elements is null, an empty enumerator is returned, so a foreach over the group
            // simply does nothing.
            return Elements?.GetEnumerator() ?? new List<ElementSaveInfo>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path uses the same null fallback, with an empty array in place of an
            // empty list.
            return Elements?.GetEnumerator() ?? Array.Empty<ElementSaveInfo>().GetEnumerator();
        }
    }

    /// <summary>
    /// Pairs an original group element with the list of elements reorganized from it. Both values
    /// are set once in the constructor and are read-only afterwards.
    /// </summary>
    internal class GroupElementReorganizedElementSource
    {
        public GroupElementReorganizedElementSource(
            GroupElement originGroupElement, IReadOnlyList<Element> reorganizedElementList)
        {
            OriginGroupElement = originGroupElement;
            ReorganizedElementList = reorganizedElementList;
        }

        public GroupElement OriginGroupElement { get; }

        public IReadOnlyList<Element> ReorganizedElementList { get; }
    }
}
