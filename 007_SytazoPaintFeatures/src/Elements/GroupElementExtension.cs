/*
 * Deletes elements from inside a group on a slide and returns an undoable operation for the
 * change. It snapshots the group's save info, passes the removal and the slide update to
 * DeleteElementsFromSlide, then builds one of three operation shapes from the element that call
 * returns.
 */
using Sytazo.Paint.Features.Storage.SaveInfo;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements {
    /// <summary>
    /// 组合图元扩展语法
    /// </summary>
    public static class GroupElementExtension {
        /// <summary>
        /// 删除组合内部的图元
        /// </summary>
        /// <param name="slide">幻灯片</param>
        /// <param name="groupElement">要删除的组合图元</param>
        /// <param name="elements">要从组合中删除删除的图元。如果此值为null，则删除组合内部的所有图元。</param>
        public static Sytazo.Documents.IOperation DeleteGroupInnerElements(
            this Sytazo.Paint.Framework.Slide slide,
            GroupElement groupElement,
            IEnumerable<Paint.Framework.Element> elements = null) {
            if (null == elements)
                elements = groupElement.InnerSelections;

            // The list is built once, so the same elements drive the deletion and are stored in
            // the scatter info.
            var elementsEnumerable = elements.ToList();
            // This snapshot is taken before anything is deleted, and it is the "before" state that
            // every returned operation carries.
            var groupInfo = groupElement.GetSaveInfo();
            var target = GroupElementExtention.DeleteElementsFromSlide(groupElement, slide, elementsEnumerable);

            if (target != null) {
                // If the group comes back as itself, a before/after property delta is enough; any
                // other non-null target means the group was replaced on the slide.
                if (target == groupElement) {
                    // 位置、大小没有发生改变。仅属性发生改变的情况
                    var groupInfoDone = groupElement.GetSaveInfo();
                    return new ElementsDeltaOperation(slide, groupElement, (Sytazo.Paint.Framework.ElementSaveInfo)groupInfo, (Sytazo.Paint.Framework.ElementSaveInfo)groupInfoDone);
                }

                // 复合元素，位置、大小发生改变
                return new GroupElementScatterOperation(slide, groupElement,
                    new GroupElementScatterInfo(elementsEnumerable, target, groupInfo));
            }

            // 全部删除，特殊处理
            var optPropertyChanged = new ElementsDeltaOperation(slide, groupElement, (Sytazo.Paint.Framework.ElementSaveInfo)groupInfo, (Sytazo.Paint.Framework.ElementSaveInfo) groupInfo);
            // A null target means nothing of the group remains, so the result pairs a delta whose
            // before and after states are the same with a removal of the group.
            var optRemove = new RemoveElementsOperation(slide, groupElement);
            return new ElementCombinationOperation(slide, new Sytazo.Documents.IOperation[] { optPropertyChanged, optRemove });
        }
    }
}
