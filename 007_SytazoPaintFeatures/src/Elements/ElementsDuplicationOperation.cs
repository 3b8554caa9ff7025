/*
 * Undoable duplication of elements on a slide: it keeps the original elements, their copies, and
 * source/copy pairs whose animations move to the copy. Redo hands each pair's animations from
 * source to copy, lets only the copy be cloned, adds every copy to the slide and then redoes the
 * recorded level moves. Undo runs those steps backwards in reverse order: it undoes the level
 * moves first, returns the animations and clone flags, clears the selection and removes the copies
 * last.
 */
using System.Collections.Generic;
using Sytazo.Linq;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    public class ElementsDuplicationOperation : ElementOperationBase
    {
        public LevelMoveResultCollection LevelMoveResultCollection { get; }
        protected IList<Element> Source { get; set; }

        protected IList<Element> Target { get; set; }
        protected IList<(Element First, Element Second)> Animations { get; set; }

        /// <summary>
        /// Resolved once per operation; when it is null the animation hand-over is skipped and only
        /// the clone flags change.
        /// </summary>
        private readonly IElementAnimationProvider _provider = InterfaceCreator.GetInterfaceInstance<IElementAnimationProvider>();

        /// <summary>
        /// Source, Target and Animations are copied into new lists, so later edits to the caller's
        /// lists don't change what redo and undo act on.
        /// </summary>
        public ElementsDuplicationOperation(Slide slide, IList<Element> source, IList<Element> target, IList<(Element First, Element Second)> animations, LevelMoveResultCollection levelMoveResultCollection)
            : base(slide.Id)
        {
            LevelMoveResultCollection = levelMoveResultCollection;
            Source = new List<Element>(source);
            Target = new List<Element>(target);
            Animations = new List<(Element First, Element Second)>(animations);
        }

        protected override void OnRedo()
        {
            Animations.ForEach(
                pair =>
                {
                    var (source, target) = pair;
                    if (_provider is not null)
                    {
                        var animations = _provider.GetAnimations(source);
                        // Each animation is given the copy as its Owner before it is added to the
                        // copy; afterwards the collection GetAnimations returns for the source is
                        // cleared.
                        foreach (var animation in animations)
                        {
                            animation.Owner = target;
                        }

                        _provider.AddAnimations(target, animations);
                        _provider.GetAnimations(source).Clear();
                    }

                    target.SetCanClone(true);
                    source.SetCanClone(false);
                });
            // The copies are already on the slide when LevelMoveResultCollection.Redo runs; undo
            // mirrors this by undoing the level moves before the copies are removed.
            GetSlide().Add(Target);
            LevelMoveResultCollection.Redo();
        }

        protected override void OnUndo()
        {
            var slide = GetSlide();
            LevelMoveResultCollection.Undo();
            Animations.ForEach(
                pair =>
                {
                    var (source, target) = pair;
                    if (_provider is not null)
                    {
                        var animations = _provider.GetAnimations(target);
                        foreach (var animation in animations)
                        {
                            animation.Owner = source;
                        }

                        _provider.AddAnimations(source, animations);
                        _provider.GetAnimations(target).Clear();
                    }

                    source.SetCanClone(true);
                    target.SetCanClone(false);
                });
            // The selection is cleared before the copies leave the slide.
            slide.TryUnselect();
            slide.Remove(Target);
        }
    }
}
