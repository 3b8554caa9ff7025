/*
 * Soft pen slide writing keeps the hard pen slide mode's behaviour but uses a dynamic renderer
 * whose live stroke tip comes from SoftPenInkStrokeTipBuilder.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks {
    public class SoftPenSlideDynamicRenderer : DynamicRenderer {
        public SoftPenSlideDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas) {
        }

        public override InkStrokeTipBuilder GetInkStrokeTipBuilder() {
            return new SoftPenInkStrokeTipBuilder();
        }
    }

    public class SoftPenSlideWritingMode : HardPenSlideWritingMode, IPenMode {
        protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas) {
            return new SoftPenSlideDynamicRenderer(inkCanvas);
        }
    }
}
