/*
 * Hosts a local image file as a transformable element. The Source setter gets a PictureAdapter
 * from the shared factory and puts its presenter inside a Border, and later members such as
 * Viewbox, OriginalSize and SaveToFileAsync work through that adapter. Clipping and crop-to-shape
 * act on the Border, while generated frame visuals live in an optional Grid created on demand, and
 * the outline used for shadows and reflections is derived from whichever of these is present.
 * Effects are refreshed on bounds, rotation, load and style changes, but held back while a rotate
 * or scale gesture runs. GetSaveInfo and SetSaveInfo round-trip this state, and static helpers
 * repair unsupported source files and export the cropped, faded or ellipse-clipped image.
 */
namespace Sytazo.Paint.Features.Elements.Images
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using Sytazo.IO;
    using Sytazo.Paint.Features.Storage.SaveInfo;
    using Sytazo.Paint.Images;
    using Sytazo.Paint.Framework;
    using Sytazo.Storage;
    using Sytazo.Windows.Controls;
    using Sytazo.Windows.Media;
    using Sytazo.Windows.Media.Imaging;
    using Sytazo.Windows.Mathematics;
    using Sytazo.Diagnostics.Annotations;
    using Path = System.IO.Path;
    
    [Transform(PermittedTransforms.Move | 
               PermittedTransforms.Rotate | 
               PermittedTransforms.ScaleAlongAxes | 
               PermittedTransforms.ScaleBothAxes)]
    public sealed class Picture : MultimediaElement, ITransformSensitive, ISavable<PictureSaveInfo>, IMask, IElementInitialize, IPermittedTransform
    {
        #region Fields

        /// <summary>
        /// The file currently shown; null until Source is first set, and replaced on every
        /// successful Source assignment.
        /// </summary>
        [CanBeNull]
        private FileInfo _file;
        /// <summary>
        /// Adapter chosen by the factory for the current file type; it supplies the presenter,
        /// original pixel size, normalized viewbox and adapter-specific save data.
        /// </summary>
        [CanBeNull]
        private PictureAdapter _adapter;
        /// <summary>
        /// True between TransformStarted and TransformCompleted; RefreshEffect checks it so effects
        /// are not rebuilt while the element is being rotated or scaled.
        /// </summary>
        private bool _isTransforming;
        private ClippingShape _clippingShape;
        private PicturePresetStyleType _picturePresetStyle = PicturePresetStyleType.None;
        private PictureRahmenInfo _pictureRahmenInfo = new ImageRahmenInfo(PictureRahmenType.Empty, 0);
        /// <summary>
        /// Last geometry passed to GeometryClip, kept so the ClippingShape setter can reapply it
        /// after clearing the ellipse clip; ClearInnerClip resets it to null.
        /// </summary>
        private Geometry _innerClipGeometry;
        /// <summary>
        /// Border that holds the adapter's presenter; clips, fill adaptation and the crop-to-shape
        /// marker are all applied to it rather than to the element itself.
        /// </summary>
        private readonly Border _pictureHost;
        /// <summary>
        /// Grid for style frame visuals, created lazily by GetStyleFrameHost and dropped by
        /// RemoveStyleFrameHost; its presence switches outline and visual-rect calculations onto
        /// the frame children.
        /// </summary>
        private Grid _frameHost;
        private PictureCropToShapeInfo _pictureCropToShapeInfo;
        /// <summary>
        /// Shared by every Picture; the Factory property replaces it and rejects null.
        /// </summary>
        private static PictureFactory _factory = new PictureFactory();
        /// <summary>
        /// Fallback image used by SetSaveInfo when loading the saved source fails; stays null until
        /// SetPlaceHolderImage is called.
        /// </summary>
        private static string _placeHolderImagePath = null;

        #endregion

        /// <summary>
        /// The host Border is added to Children here, before any frame Grid, so it is the first
        /// child and the one Alpha reads.
        /// </summary>
        private Picture()
        {
            _pictureHost = new Border();
            Children.Add(_pictureHost);
            // A size change alters the outline used for effects, and with crop-to-shape the
            // picture fill must be recomputed for the new width and height.
            BoundsChanged += (s, e) =>
            {
                RefreshEffect();
                UpdatePictureFillAdaptation(PicturePresetStyle == PicturePresetStyleType.CroppingWithShape);
            };
            // Rotation changes the rotated bounds that shadows and reflections are projected from,
            // so effects are rebuilt.
            Rotated += (s, e) => 
            {
                RefreshEffect();
            };
            // Effects set before load may have used unmeasured frame children; refreshing after
            // load uses their real actual sizes.
            Loaded += (s, e) =>
            {
                RefreshEffect();
            };

            ElementSaveInfoProvider = this.GetElementSaveInfoProvider<PictureSaveInfo>();
        }

        /// <summary>
        /// A relative name is resolved against the process's current directory by Path.GetFullPath
        /// before the Source checks run, so the file must exist at construction.
        /// </summary>
        public Picture([NotNull] string fileName)
            : this()
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            Source = new Uri(Path.GetFullPath(fileName), UriKind.Absolute);
        }

        [NotNull]
        public override Uri Source
        {
            // Built from the stored file, so the returned Uri is always absolute and points at a
            // local file.
            get { return new Uri(_file.FullName, UriKind.Absolute); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(Source));
                // Only file Uris are accepted; other schemes throw before any state is touched,
                // and a missing file throws FileNotFoundException with the local path.
                if (!value.IsFile)
                    throw new ArgumentException("只允许本地文件作为图片的源。");
                var fileInfo = new FileInfo(value.LocalPath);
                if (!fileInfo.Exists)
                    throw new FileNotFoundException("指定的图片源文件不存在。", value.LocalPath);

                var currentFile = _file?.FullName;
                var oldFile = fileInfo.FullName;
                // Reuse keeps the existing adapter and presenter when the factory says the new
                // path needs the same adapter type, avoiding a teardown of the visual tree.
                var reuseMode = false;

                if (currentFile != null)
                {
                    //  图片适配器已经创建并且适配的类型一致
                    if (_adapter?.Presenter != null && Factory.AreSameAdapterType(_adapter, oldFile))
                    { 
                        reuseMode = true;
                    }
                }

                if (reuseMode)
                {
                    //  文件信息设置一次
                    _file = fileInfo;
                    // The adapter is given the new file so it can reload content itself; no
                    // Terminate or Initialize call happens on this path.
                    _adapter.FileInfo = fileInfo;
                }
                else
                {
                    //  创建新的
                    _pictureHost.Child = null;
                    // The presenter is detached from the Border before the old adapter is
                    // terminated, so no torn-down presenter stays in the visual tree.
                    _adapter?.Terminate();

                    // The file field is updated before the new adapter is created, so if creation
                    // returns null the exception below is raised with the new file already
                    // recorded and the host left empty.
                    _file = fileInfo;
                    _adapter = _factory.CreateAdapter(fileInfo.FullName);
                    if (_adapter != null)
                    {
                        _adapter.Initialize(fileInfo);
                        _pictureHost.Child = _adapter.Presenter;
                    }
                    else
                    {
                        throw new InvalidOperationException($"使用{fileInfo.FullName}创建PictureAdapter时，返回NULL");
                    }
                }

                // FileName is always rewritten from the chosen file; for a file named cat.jpg it
                // becomes cat.
                FileName = Path.GetFileNameWithoutExtension(_file.Name);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException naming this property when Source has never been set.
        /// </summary>
        public Size OriginalSize 
            => GetAdapterWithVerifying().OriginalSize;

        /// <summary>
        /// Expressed in source pixels, while the adapter stores a viewbox normalized to 0..1 of the
        /// original size.
        /// </summary>
        public Rect Viewbox
        {
            get
            {
                var adapter = GetAdapterWithVerifying();
                var r = adapter.Viewbox;
                var size = adapter.OriginalSize;
                // Scales the normalized rectangle up and rounds it; e.g. adapter viewbox (0.25, 0,
                // 0.5, 1) on an 800x600 image gives (200, 0, 400, 600).
                return Round(new Rect(r.X * size.Width, r.Y * size.Height, r.Width * size.Width, r.Height * size.Height));
            }
            set
            {
                var adapter = GetAdapterWithVerifying();
                var originalSize = adapter.OriginalSize;
                // Inverse of the getter: pixel values are divided by the original size, so (200,
                // 0, 400, 600) on 800x600 stores (0.25, 0, 0.5, 1); a zero original dimension
                // would divide by zero.
                adapter.Viewbox = new Rect(value.X / originalSize.Width, value.Y / originalSize.Height, value.Width / originalSize.Width, value.Height / originalSize.Height);
            }
        }

        /// <summary>
        /// True once an adapter exists, i.e. after Source has been set successfully.
        /// </summary>
        public bool IsViewboxEnabled => _adapter != null;

        [Obsolete("图片的不透明度属性由 Alpha 控制，Opacity 属性作为 Element 的通用不透明度控制（如动画）。")]
        public new double Opacity
        {
            // Hides the base Opacity with new, so access through this type goes to Alpha while
            // base-typed access still reaches the element's own opacity.
            get { return Alpha; }
            set { Alpha = value; }
        }

        public double Alpha
        {
            get
            {
                // Reads the first UIElement child, which is the picture host added in the
                // constructor; returns 1 when there are no children.
                return Children.OfType<UIElement>().FirstOrDefault()?.Opacity ?? 1;
            }
            set
            {
                // Writes every child, including the frame Grid when present, so the picture and
                // its frame fade together and the getter's single-child read stays representative.
                foreach (UIElement child in Children)
                {
                    child.Opacity = value;
                }
            }
        }

        public ClippingShape ClippingShape 
        {
            get => _clippingShape;
            set
            {
                // The field is stored before clipping so GetRigidBoundsGeometry and later
                // ClearInnerClip calls see the new shape.
                _clippingShape = value;
                switch (value)
                {
                    case ClippingShape.Ellipse:
                        // Ellipse replaces any inner clip; the recorded inner clip geometry is
                        // kept and only reapplied when switching back to a non-ellipse shape.
                        GeometryClipper.Clip(_pictureHost, new EllipseGeometry(), Size);
                        break;
                    default:
                        GeometryClipper.Clear(_pictureHost);
                        if (_innerClipGeometry != null)
                        {
                            //  根据记录的值设置剪裁
                            InnerClip(_innerClipGeometry);
                        }
                        break;
                }

                // A line frame traces the clipped outline, so it is rebuilt whenever the clip
                // shape changes.
                if (PictureRahmenInfo != null && PictureRahmenInfo.IsLineRahmen)
                {
                    //  如果存在遮罩药重画
                    SetPictureRahmenInfo(PictureRahmenInfo, true);
                }
            } 
        }

        /// <summary>
        /// 获取或设置应用于图片元素的预设效果样式。
        /// </summary>
        public PicturePresetStyleType PicturePresetStyle
        {
            get => _picturePresetStyle;
            set
            {
                _picturePresetStyle = value;
                this.SetPicturePresetStyle(value);
            }
        }

        public PictureRahmenInfo PictureRahmenInfo 
        {
            get => _pictureRahmenInfo;
            set
            {
                // The field is assigned here and SetPictureRahmenInfo assigns it again only when
                // unequal, so the style is always reapplied even for an equal value.
                _pictureRahmenInfo = value;
                SetPictureRahmenInfo(value, true);
            }
        }

        internal PictureCropToShapeInfo PictureCropToShapeInfo
        {
            get => _pictureCropToShapeInfo;
            set
            {
                _pictureCropToShapeInfo = value;
                //  赋值标识给边框
                _pictureHost.SetValue(GeometryClipper.PictureCropToShapeInfoProperty, value);
                if (value != null)
                {
                    //  应用样式
                    PictureStyleGenerator.SetPictureCroppingWithShape(this, _pictureCropToShapeInfo);
                }
            }
        }

        /// <summary>
        /// True only when the current adapter implements IMultiFrameImage; false when no adapter
        /// exists.
        /// </summary>
        public bool IsMultiFrame => _adapter is IMultiFrameImage;

        public bool IsSingleFrameBitmap => _adapter.IsSingleFrameBitmap;

        [Obsolete("已经改名成 DefineOutline。")]
        public override Geometry RigidGeometryDefinition => GetRigidBoundsGeometry();        

        /// <summary>
        /// Returns null when the presenter is not a FlexibleImage.
        /// </summary>
        public ImageSource GetCurrentImage()
            => (_adapter.Presenter as FlexibleImage)?.CurrentImage;

        public async Task SaveToFileAsync(string fileName)
        {
            // Throws InvalidOperationException before any export when Source has never been set.
            switch (GetAdapterWithVerifying())
            {
                case BitmapAdapter _:
                    var src = Source;
                    // The pixel viewbox is rounded to integers because CroppedBitmap takes an
                    // Int32Rect.
                    var viewbox = ConvertToInt32(Viewbox);
                    if (ClippingShape == ClippingShape.Ellipse)
                    {
                        await ExportToEllipseImageFileAsync(
                            exportFileName: fileName,
                            source: src,
                            viewbox: viewbox,
                            opacity: Alpha);
                    }
                    else
                    {
                        // When the viewbox size matches the original within 0.1 pixel and Alpha is
                        // exactly 1, the source file is copied unchanged; only sizes are compared,
                        // not the viewbox offset.
                        if ((Nearly.Equals(OriginalSize, Viewbox.Size, 0.1) && Alpha.Equals(1.0)))
                            await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
                        else
                            await ExportToRectangleImageFileAsync(
                                exportFileName: fileName,
                                source: src,
                                viewbox: viewbox,
                                opacity: Alpha);
                    }
                    break;
                default:
                    // Non-bitmap adapters export by copying the source file as is, ignoring
                    // viewbox, clip and alpha; an existing target is overwritten.
                    await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
                    break;
            }
        }

        public IMultiFrameImage AsMultiFrameImage()
            => _adapter as IMultiFrameImage;

        public override void SetReflection(ReflectionInfo reflectionInfo)
        {
            //  倒影投影为矩形
            var visualRect = base.ElementEffect.GetRotatedBoundGeometry().GetRenderBounds(new Pen());
            var rect = GetVisualRect();
            if (_frameHost != null && _frameHost.Effect is DropShadowEffect dse)
            {
                // A drop shadow on the frame Grid extends beyond the frame by blur radius plus
                // depth on each side; e.g. rect (0,0,100,50) with blur 5 and depth 3 grows by 8 to
                // (-8,-8,116,66).
                var offset = dse.BlurRadius + dse.ShadowDepth;
                rect = new Rect(new Point(rect.X - offset, rect.Y - offset), new Size(rect.Width + 2 * offset, rect.Height + 2 * offset));
            }
            base.ElementEffect.SetReflection(reflectionInfo, visualRect, rect);
        }

        public override void SetShadow(ShadowInfo shadowInfo)
        {
            //  阴影投影为矩形
            var rect = GetVisualRect();
            // Only for a real frame (neither Empty nor CropWithShape) while the preset style is
            // not Empty; a frame of zero line thickness or zero width index casts the shadow from
            // the plain outline.
            if (PictureRahmenInfo.PictureRahmenType != PictureRahmenType.Empty && PictureRahmenInfo.PictureRahmenType != PictureRahmenType.CropWithShape && PicturePresetStyle != PicturePresetStyleType.Empty)
            {
                //  存在边框时判断是否为实线边框，并且厚度为0
                if (PictureRahmenInfo is LineRahmenInfo lineRahmenInfo && Nearly.Equals(lineRahmenInfo.LineRahmenThickness, 0))
                {
                    base.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
                    return;
                }

                //  存在边框时检查边框宽度。
                if (PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo && imageRahmenInfo.ImageRahmenWidthIndex == 0)
                {
                    base.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
                    return;
                }
            }

            // Frame types with a registered shadow offset get a rectangular shadow whose rectangle
            // the offset entry adjusts from the visual rect and current frame info.
            if (PictureStyleGenerator.RahmanShadowOffset.ContainsKey(PictureRahmenInfo.PictureRahmenType))
            {
                rect = PictureStyleGenerator.RahmanShadowOffset[PictureRahmenInfo.PictureRahmenType].Adjust(rect, PictureRahmenInfo);
                base.ElementEffect.SetShadow(new RectangleGeometry(rect), shadowInfo, Rotation, 0, Alpha);
                return;
            }

            // Remaining cases cast the shadow from the outline geometry computed by
            // GetRigidBoundsGeometry.
            base.ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, Alpha);
        }

        public override Geometry DefineOutline(IOutlineDefinetionContext context)
        {
            return GetRigidBoundsGeometry();
        }

        public IElementSaveInfoProvider ElementSaveInfoProvider { get; }

        public PictureSaveInfo GetSaveInfo()
        {
            // Source is converted back through the Uri adapter factory so stored paths can differ
            // from the runtime file path.
            var result = new PictureSaveInfo
                         {
                             Source = PictureUriAdapterFactory.ReverseAdaptUri(Source),
                             PictureName = FileName,
                             Alpha = Alpha,
                             ViewBoxRect = PictureClipSupporter.ToRegion(this.Viewbox, ClippingShape),
                             Style = new PictureStyleSaveInfo
                                     {
                                         //  储存老格式数据，方便新老客户端兼容
                                         OldPicturePresetStyle = this.PicturePresetStyle.Convert(),
                                         //  储存PicturePresetStyle
                                         PicturePresetStyle = this.PicturePresetStyle.ToString(),
                                     }
                            };
            // A null converted source is only logged; the save info is still returned with a null
            // Source.
            if (result.Source == null)
            {
                Log.Error($"[Picture] [GetSaveInfo] Error, Source is null!! {Source} {Source?.LocalPath} {_file?.FullName}");
            }

            result.MetaData = GetPictureMetaData();
            // A frame style is saved only when the frame type is non-Empty and the preset style
            // is Empty.
            if (PictureRahmenInfo.PictureRahmenType != PictureRahmenType.Empty && PicturePresetStyle == PicturePresetStyleType.Empty)
            {
                // Image frames store their width index, line frames store brush and thickness; any
                // other frame type saves no frame style.
                if (PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo)
                {
                    result.Style.PictureRahmenStyle = new PictureRahmenStyleSaveInfo
                                                      {
                                                          RahmenStyle = imageRahmenInfo.PictureRahmenType.ToString(),
                                                          ImageRahmenWidthIndex = imageRahmenInfo.ImageRahmenWidthIndex
                                                      };
                }
                else if (PictureRahmenInfo is LineRahmenInfo lineRahmenInfo)
                {
                    result.Style.PictureRahmenStyle = new PictureRahmenStyleSaveInfo
                                                      {
                                                          RahmenStyle = lineRahmenInfo.PictureRahmenType.ToString(),
                                                          LineRahmenBrush = lineRahmenInfo.LineRahmenBrush,
                                                          LineRahmenThickness = lineRahmenInfo.LineRahmenThickness
                                                      };
                }
            }
            

            if (ElementEffect.ContainReflection)
            {
                // The effects list is created on first use, so it stays null when there is no
                // reflection, shadow or glow; order is reflection, shadow, then glow.
                if (result.Style.Effects == null)
                    result.Style.Effects = new List<EffectSaveInfo>();
                result.Style.Effects.Add(ElementEffect.ReflectionInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainShadow)
            {
                if (result.Style.Effects == null)
                    result.Style.Effects = new List<EffectSaveInfo>();
                result.Style.Effects.Add(ElementEffect.ShadowInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainGlowInfo)
            {
                if (result.Style.Effects == null)
                    result.Style.Effects = new List<EffectSaveInfo>();
                result.Style.Effects.Add(ElementEffect.GlowInfo.GetSaveInfo());
            }

            //  储存图片自定义形状
            if (PictureCropToShapeInfo != null && PicturePresetStyle == PicturePresetStyleType.Empty)
            {
                // The crop shape is saved relative to the current Size, and only while no preset
                // style is active.
                result.Style.Extensions.Add(PictureCropToShapeInfo.ToPictureCroppingWithShapeSaveInfo(Size));
            }

            // The adapter adds its own data last, after all shared picture fields are filled.
            _adapter.AppendSaveInfo(result);

            return result;
        }

        public void SetSaveInfo(PictureSaveInfo info)
        {
            try
            {
                // Saved Uris pass through the adapter factory first; relative results are rejected
                // because the Source setter needs a local absolute path.
                var sourceUri = PictureUriAdapterFactory.AdaptUri(info.Source);
                if (sourceUri != null && !sourceUri.IsAbsoluteUri)
                    throw new InvalidOperationException($"Picture Not Support Relative Uri. {sourceUri.OriginalString}");
                // Source must be set before everything else here: the viewbox, style code and
                // ApplySaveInfo below all need an adapter.
                Source = HandleInvalidSource(sourceUri?.LocalPath);
                FileName = info.PictureName;
                this.CheckSource();
                this.CheckFileName();
            }
            catch (Exception e)
            {
                Log.Error("[Picture] SetSaveInfo Failed", e);
                // On any load failure an existing placeholder is shown and the method returns,
                // skipping viewbox, style, effects, alpha and adapter data; without a placeholder
                // the exception is rethrown.
                if (!string.IsNullOrEmpty(_placeHolderImagePath) && File.Exists(_placeHolderImagePath))
                {
                    Source = new Uri(_placeHolderImagePath);
                    return;
                }
                else
                {
                    throw;
                }
            }

            // Runs after Source so the pixel viewbox can be converted with the new adapter's
            // original size.
            this.SetViewBoxRectByRegion(info.ViewBoxRect);

            if (info.Style != null)
            {
                // A blank string preset means data written without it, so the older enum field is
                // converted instead.
                if (string.IsNullOrWhiteSpace(info.Style.PicturePresetStyle))
                    //  兼容老的数据，PicturePresetStyle需要做类型转换。
                    this.PicturePresetStyle = info.Style.OldPicturePresetStyle.Convert();
                else
                    this.PicturePresetStyle = info.Style.PicturePresetStyle.Convert();
            }

            // Frames are restored only when the preset style resolved to Empty, mirroring
            // GetSaveInfo, which only writes them in that case.
            if (info.Style?.PictureRahmenStyle != null && PicturePresetStyle == PicturePresetStyleType.Empty)
            {
                    //  图片边框
                    var pictureRahmenInfo = PictureRahmenInfo.CreatePictureRahmenInfo(info.Style.PictureRahmenStyle.RahmenStyle);
                    if (pictureRahmenInfo is ImageRahmenInfo imageRahmenInfo)
                    {
                        if (info.Style.PictureRahmenStyle.ImageRahmenWidthIndex.HasValue)
                            imageRahmenInfo.ImageRahmenWidthIndex = info.Style.PictureRahmenStyle.ImageRahmenWidthIndex.Value;
                        PictureRahmenInfo = imageRahmenInfo;
                    }
                    else if (pictureRahmenInfo is LineRahmenInfo lineRahmenInfo)
                    {
                        // Only solid brushes are supported for line frames; anything else,
                        // including null, falls back to white and logs a warning.
                        var lineRahmenBrush = (Brush) info.Style.PictureRahmenStyle.LineRahmenBrush;
                        if (lineRahmenBrush is SolidColorBrush solidColorBrush)
                            lineRahmenInfo.LineRahmenBrush = solidColorBrush;
                        else
                        {
                            lineRahmenInfo.LineRahmenBrush = Brushes.White;
                            Log.Warn("LineRahmenBrush is Not SolidColorBrush, Not Supported, Value is " + (lineRahmenBrush?.ToString() ?? "NULL"));
                        }

                        if (info.Style.PictureRahmenStyle.LineRahmenThickness.HasValue)
                            lineRahmenInfo.LineRahmenThickness = info.Style.PictureRahmenStyle.LineRahmenThickness.Value;
                        PictureRahmenInfo = lineRahmenInfo;
                    }
            }
            else
            {
                // Without a saved frame, a crop-to-shape entry in the save info is restored as
                // both the crop info and a matching line frame.
                if (PicturePresetStyle == PicturePresetStyleType.Empty && PictureCropToShapeInfo.CreateSettingInstance(info, out var pictureCropToShapeInfo))
                {
                    //  赋值自定义形状
                    PictureCropToShapeInfo = pictureCropToShapeInfo;

                    //  赋值边框样式
                    PictureRahmenInfo = pictureCropToShapeInfo.ToLineRahmenInfo();
                }
            }

            //  特效
            if (info.Style?.Effects != null)
            {
                //  清除倒影和阴影
                ElementEffect.RemoveEffect();

                // Later entries of the same kind overwrite earlier ones, since each assigns a
                // single property.
                foreach (var effect in info.Style.Effects)
                {
                    if (effect is ReflectionSaveInfo reflectionSaveInfo)
                        ElementEffect.ReflectionInfo = ReflectionInfo.ConvertFromSaveInfo(reflectionSaveInfo);
                    else if (effect is ShadowSaveInfo shadowSaveInfo)
                        ElementEffect.ShadowInfo = ShadowInfo.GetShadowInfoFromSaveInfo(shadowSaveInfo);
                    else if (effect is GlowSaveInfo glowSaveInfo)
                        ElementEffect.GlowInfo = GlowInfo.GetGlowInfoFromSaveInfo(glowSaveInfo);
                }
            }
            else
            {
                //  对阴影和倒影进行初始化
                ElementEffect.ShadowType = ShadowType.Empty;
                // With no saved effects both shadow and reflection are reset to Empty rather than
                // left from any previous state.
                ElementEffect.ReflectionType = ReflectionType.Empty;
            }
            
            // Alpha and adapter data are applied last, after styles that may have added frame
            // children, so the alpha setter also reaches those children.
            Alpha = info.Alpha;
            _adapter.ApplySaveInfo(info);
        }

        private PictureMetaData GetPictureMetaData()
        {
            // Without an adapter an empty metadata object is returned instead of failing.
            if (_adapter == null)
                return new PictureMetaData();
            return new PictureMetaData
                   {
                       PictureSize = _adapter.OriginalSize,
                       FileSize = _adapter.FileInfo.Length
                   };
        }
        #region ITransformSensitive

        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {
            this._isTransforming = true;

            // Rotation and any kind of scaling invalidate shadow and reflection geometry, so
            // effects are removed for the gesture; moves keep them.
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() || args.PrimaryBehavior == TransformBehavior.ScaleHeight || args.PrimaryBehavior == TransformBehavior.ScaleWidth)
            {
                (ElementEffect)?.RemoveEffect();
            }
        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {
            this._isTransforming = false;

            // Effects are restored for the same behaviours removed at start, after the flag is
            // cleared so later refreshes run again.
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() || args.PrimaryBehavior == TransformBehavior.ScaleHeight || args.PrimaryBehavior == TransformBehavior.ScaleWidth)
            {
                (ElementEffect)?.SetEffect();
            }
        }

        #endregion

        #region IElementInitialize

        void IElementInitialize.OnInitialized(ElementInitializingContext elementInitializeContent)
        {
            // Builds effects once the element has finished initializing.
            RefreshEffect();
        }

        #endregion

        #region IPermittedTransform

        /// <summary>
        /// Matches the set in the Transform attribute on the class.
        /// </summary>
        PermittedTransforms IPermittedTransform.PermittedTransform { get; } = PermittedTransforms.Move                | 
                                                                              PermittedTransforms.Rotate              | 
                                                                              PermittedTransforms.ScaleBothAxes       | 
                                                                              PermittedTransforms.ScaleAlongAxes;

        #endregion

        #region Internal

        /// <summary>
        /// 获取承载图片样式的布局元素。
        /// </summary>
        internal Panel GetStyleFrameHost(bool isCreate = true)
        {
            // Created only on request and appended after the picture host, so frame visuals come
            // after the image in Children.
            if (isCreate && _frameHost == null)
            {
                _frameHost = new Grid();
                Children.Add(_frameHost);
            }

            return _frameHost;
        }

        /// <summary>
        /// 移除样式承载容器。
        /// </summary>
        internal void RemoveStyleFrameHost()
        {
            if (_frameHost != null)
            {
                // Children and effect are cleared before detaching so a later host starts empty;
                // effects are refreshed in every case, even when no host existed.
                _frameHost.Children.Clear();
                _frameHost.Effect = null;
                Children.Remove(_frameHost);
                _frameHost = null;
            }

            RefreshEffect();
        }

        /// <summary>
        /// 清除样式承载容器的内容。
        /// </summary>
        internal void ClearStyleFrameHost()
        {
            if (_frameHost != null)
            {
                // Keeps the Grid attached, so outline and visual-rect code still treats the
                // picture as framed.
                _frameHost.Children.Clear();
                _frameHost.Effect = null;
                RefreshEffect();
            }
        }

        internal FrameworkElement GetCurrentImagePresenter()
        {
            // Throws NullReferenceException when Source has never been set.
            return _adapter.Presenter;
        }

        internal void InnerClip(Geometry geometry)
        {
            // Clips against the element's layout Size and records the geometry for later
            // reapplication.
            GeometryClip(geometry, Size);
        }

        /// <summary>
        /// 内部图片组合形状外观计算。
        /// </summary>
        /// <param name="geometry"></param>
        internal void InnerCroppingWithShape(Geometry geometry)
        {
            if(geometry == null)
                return;
            // A laid-out host uses its render size and applies fill adaptation before clipping;
            // before layout it falls back to the element Size and adapts after clipping.
            var size = _pictureHost.RenderSize;
            if (size.Width > 0 && size.Height > 0)
            {
                UpdatePictureFillAdaptation(true);
                GeometryClip(geometry, size);
            }
            else
            {
                GeometryClip(geometry, Size);
                UpdatePictureFillAdaptation(true);
            }
        }

        internal void ClearInnerClip()
        {
            // Fill adaptation is removed first, then the clip; an ellipse clip shape is restored
            // because it is kept separately from the inner clip.
            UpdatePictureFillAdaptation(false);
            //  剪裁布局元素的内容
            _innerClipGeometry = null;
            GeometryClipper.Clear(_pictureHost);
            if (ClippingShape == ClippingShape.Ellipse)
            {
                GeometryClipper.Clip(_pictureHost, new EllipseGeometry(), Size);
            }
        }

        private Geometry GetRigidBoundsGeometry()
        {
            // With no clip and no frame the outline is the plain layout box, elliptical when
            // ClippingShape is Ellipse.
            if (_pictureHost.Clip == null && _frameHost == null)
            {
                switch (ClippingShape)
                {
                    case ClippingShape.Ellipse:
                        return new EllipseGeometry(new Rect(Size));
                    default:
                        return new RectangleGeometry(new Rect(Size));
                }
            }

            // A clip without frame visuals is the outline itself.
            if (_pictureHost.Clip != null && _frameHost == null)
            {
                return _pictureHost.Clip;
            }

            var rect = GetVisualRect();
            var pathGeometry = GetOutlinePathGeometry();

            //  没有样式自动生成的异形容器，直接返回整体范围大小的矩形Geometry，解决细长异形没有投影的问题
            if (pathGeometry == null && PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo0)
            {
                if (PictureStyleGenerator.RigidBoundsOffset.ContainsKey(PictureRahmenInfo.PictureRahmenType))
                {
                    return PictureStyleGenerator.RigidBoundsOffset[PictureRahmenInfo.PictureRahmenType].GetRigidBoundsGeometry(imageRahmenInfo0, Bounds);
                }

                return new RectangleGeometry(rect);
            }

            if (pathGeometry == null || _pictureHost.Clip == null)
            {
                return new RectangleGeometry(rect);
            }

            if (PictureRahmenInfo is ImageRahmenInfo imageRahmenInfo)
            {
                var pathGeometryClone = pathGeometry.Clone();
                var transformGroup = new TransformGroup();
                // The frame path is enlarged by ten units per width index; e.g. Size 200x100 with
                // index 2 scales by 220/200 = 1.1 and 120/100 = 1.2, then shifts by (-20, -20).
                transformGroup.Children.Add(new ScaleTransform(
                    (Size.Width + imageRahmenInfo.ImageRahmenWidthIndex * 10) / Size.Width,
                    (Size.Height + imageRahmenInfo.ImageRahmenWidthIndex * 10) / Size.Height));
                transformGroup.Children.Add(new TranslateTransform(
                    -imageRahmenInfo.ImageRahmenWidthIndex * 10,
                    -imageRahmenInfo.ImageRahmenWidthIndex * 10));
                pathGeometryClone.Transform = transformGroup;
                // The clone carries the transform so the path geometry owned by the frame visuals
                // is not modified.
                return Geometry.Combine(_pictureHost.Clip, pathGeometryClone, GeometryCombineMode.Union, null);
            }

            if (PictureRahmenInfo is LineRahmenInfo lineRahmenInfo)
            {
                var pathGeometryClone = pathGeometry.Clone();
                var transformGroup = new TransformGroup();
                // Line frames grow by their thickness; e.g. thickness 4 on 200x100 scales by 1.02
                // and 1.04 and shifts by (-4, -4).
                transformGroup.Children.Add(new ScaleTransform(
                    (Size.Width + lineRahmenInfo.LineRahmenThickness) / Size.Width,
                    (Size.Height + lineRahmenInfo.LineRahmenThickness) / Size.Height));
                transformGroup.Children.Add(new TranslateTransform(
                    -lineRahmenInfo.LineRahmenThickness,
                    -lineRahmenInfo.LineRahmenThickness));
                pathGeometryClone.Transform = transformGroup;
                return Geometry.Combine(_pictureHost.Clip, pathGeometryClone, GeometryCombineMode.Union, null);
            }

            return Geometry.Combine(_pictureHost.Clip, pathGeometry, GeometryCombineMode.Union, null);
        }

        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off WPF's clipping to the layout slot, so frames and effects
            // drawn outside the element's bounds stay visible.
            return null;
        }

        /// <summary>
        /// 设置图片边框样式
        /// </summary>
        /// <param name="rahmenInfo">图片边框样式</param>
        /// <param name="clearPresetStyle">清除图片预设样式之前的样式</param>
        internal void SetPictureRahmenInfo(PictureRahmenInfo rahmenInfo, bool clearPresetStyle)
        {
            // The field is only replaced for a different value, so an Equal instance passed in
            // leaves the current object in place.
            if (_pictureRahmenInfo == null || !_pictureRahmenInfo.Equals(rahmenInfo))
                _pictureRahmenInfo = rahmenInfo;

            // When crop-to-shape applies, the current crop info is updated from the line frame and
            // regenerated, which assumes PictureCropToShapeInfo is already set.
            if (PictureCroppingShapeAdapter.IsNeedUseCropToShape(this, PictureRahmenInfo))
            {
                this.PictureCropToShapeInfo.UpdateByLineRahmenInfo(PictureRahmenInfo as LineRahmenInfo);
                PictureStyleGenerator.SetPictureCroppingWithShape(this, this.PictureCropToShapeInfo);
            }
            else
            {
                this.SetPictureRahmenStyle(_pictureRahmenInfo, clearPresetStyle);
            }
        }

        /// <summary>
        /// 刷新图片填充方式。
        /// </summary>
        /// <param name="isEnabled"></param>
        internal void UpdatePictureFillAdaptation(bool isEnabled)
        {
            // Fill adaptation uses the element's Width and Height together with the current crop
            // info.
            if (isEnabled)
                PictureCroppingShapeAdapter.SetPictureFillAdaptation(_pictureHost, new Size(Width, Height), PictureCropToShapeInfo);
            else
                PictureCroppingShapeAdapter.RemovePictureFillAdaptation(_pictureHost);
        }

        #endregion

        #region Private

        private void GeometryClip(Geometry geometry, Size size)
        {
            // The previous clip is cleared before clipping so clips never stack; the geometry is
            // recorded for ClippingShape changes.
            GeometryClipper.Clear(_pictureHost);
            GeometryClipper.Clip(_pictureHost, geometry, size);
            _innerClipGeometry = geometry;
        }

        private PictureAdapter GetAdapterWithVerifying([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling member, so the message names e.g. OriginalSize
            // or Viewbox.
            if (_adapter == null)
                throw new InvalidOperationException($"在设置 Source 之前，{propertyName} 属性或方法无效。");
            return _adapter;
        }

        private void RefreshEffect()
        {
            if (!_isTransforming)
            {
                // Layout of the frame Grid is forced first so effects read current actual sizes of
                // frame children.
                _frameHost?.UpdateLayout();
                ElementEffect?.SetEffect();
            }
        }

        private Rect GetVisualRect()
        {
            if (_frameHost == null)
            {
                // Without frame visuals the rectangle is the bounds size at the origin.
                return new Rect(Bounds.Size);
            }
            var start = new Point(0, 0);
            var size = Size;
            //  通过遍历所有存在的FrameworkElement类型元素，获取所有子元素所覆盖的范围大小
            //  解决过去获取所有FrameworkElement中最大的宽高导致，右下角倒影位置计算不正确的问题
            foreach (var element in FindAllChild(_frameHost.Children))
            {
                // Start takes the most negative margins and size the largest actual dimensions,
                // never smaller than Size; e.g. children with margins -10 and widths 220 on a 200
                // wide picture give x -10, width 220.
                if(element.Margin.Left < start.X)
                    start.X = element.Margin.Left;
                if(element.Margin.Top < start.Y)
                    start.Y = element.Margin.Top;

                if (element.ActualWidth > size.Width)
                    size.Width = element.ActualWidth;
                if (element.ActualHeight > size.Height)
                    size.Height = element.ActualHeight;
            }

            if (PictureRahmenInfo is { PictureRahmenType: PictureRahmenType.RectOverlapFrame })
            {
                var boundsRect = new Rect(start, size);
                // The union is rotated by 174 - 180 = -6 degrees about its centre and replaced by
                // the rotated bounds, centred on the unrotated rectangle by shifting half the
                // growth.
                var rectangleGeometry = new RectangleGeometry(boundsRect)
                {
                    Transform = new RotateTransform(174 - 180, boundsRect.Width / 2, boundsRect.Height / 2)
                };

                var diffX = rectangleGeometry.Bounds.Width - size.Width;
                var diffY = rectangleGeometry.Bounds.Height - size.Height;
                return new Rect(
                    new Point(start.X - diffX / 2, start.Y - diffY / 2),
                    rectangleGeometry.Bounds.Size);
            }
            else
            {
                return new Rect(start, size);
            }
        }

        [CanBeNull]
        private Geometry GetOutlinePathGeometry()
        {
            if (PictureCropToShapeInfo != null)
            {
                // Crop-to-shape wins over frame visuals and yields its stroke geometry for the
                // element's Width and Height.
                return PictureCropToShapeInfo.GetStrokeGeometry(new Size(Width, Height));
            }

            if (_frameHost == null || _frameHost.Children.Count == 0)
            {
                return null;
            }

            Geometry pathGeometry = null;
            //  过去获取的渲染大小只是渲染上的大小，并不是实际占据的大小
            foreach (var children in FindAllChild(_frameHost.Children))
            {
                // When several outline panels exist, the last one in depth-first order wins.
                if (children is OutlinePathPanel outlinePathPanel)
                {
                    pathGeometry = outlinePathPanel.OutlinePath.Data;
                }
            }

            return pathGeometry;
        }

        [Pure]
        private static List<FrameworkElement> FindAllChild(UIElementCollection collection)
        {
            // Depth-first flattening: a panel is added itself and then all its descendants, so
            // nested FrameworkElements are included.
            var result = new List<FrameworkElement>();
            foreach (var item in collection)
            {
                if (item is FrameworkElement frameworkElement)
                {
                    result.Add(frameworkElement);
                }

                if (item is Panel panel)
                {
                    result.AddRange(FindAllChild(panel.Children));
                }
            }
            return result;
        }

        public static void SetPlaceHolderImage(string absolutePath)
        {
            // Accepts any string; SetSaveInfo only uses it when non-empty and the file exists.
            _placeHolderImagePath = absolutePath;
        }

        [NotNull]
        public static PictureFactory Factory
        {
            get { return _factory; }
            set { _factory = value ?? throw new ArgumentNullException(nameof(Factory)); }
        }

        /// <summary>
        /// 修正配置文件中图片路径不合法的图片
        /// </summary>
        /// <param name="file">图片路径</param>
        public static Uri HandleInvalidSource(string file)
        {
            var fileName = file;
            if (!string.IsNullOrEmpty(file))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                // Registered extensions pass through untouched; empty or unregistered ones are
                // repaired or rejected.
                if (IsFileExtensionNeedFix(ext))
                {
                    if (ext == ".wmf" || ext == ".emf" )
                    {
                        // Metafiles are replaced by the path returned from the metafile fixer.
                        fileName = EnhancedGraphicsMetafile.FixEnhancedGraphicsMetafile(file);
                    }
                    else if (string.IsNullOrWhiteSpace(ext) || _factory.MaySupport(ext))
                    {
                        //For png with NULL extension or supported by GDI Photo Decoder.
                        fileName = FixMaySupportFile(file);
                    }
                    else
                    {
                        throw new NotSupportedException($"Unsupported image file found when loading {file}.");
                    }
                }
            }

            // Null or empty input yields null, which the Source setter rejects with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            return new Uri(fileName, UriKind.Absolute);
        }

        /// <summary>
        ///     复制文件为PNG格式
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private static string FixMaySupportFile(string file)
        {
            // The target name comes from GetNewName; File.Copy is called without overwrite, so an
            // existing target makes it throw.
            string newName = GetNewName(file, ".png");
            if (File.Exists(file))
            {
                File.Copy(file, newName);
            }
            else
            {
                throw new FileNotFoundException("File not found when setting picture save info.", file);
            }
            return newName;
        }

        /// <summary>
        ///     检查文件扩展名以确定其是否需要修复
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private static bool IsFileExtensionNeedFix(string ext)
        {
            // An extension needs fixing when empty or not registered with the current factory, so
            // swapping the factory changes which files pass through.
            return string.IsNullOrEmpty(ext) || !_factory.IsRegistered(ext);
        }

        /// <summary>
        ///     获取一个新的不重复的文件名
        /// </summary>
        /// <param name="file"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        /// 该方法支持后台线程调用
        private static string GetNewName(string file, string ext)
        {
            return EnhancedGraphicsMetafile.GetNewName(file, ext);
        }

        private static Rect Round(Rect rect)
        {
            // Rounds each part but keeps a Rect; Math.Round uses banker's rounding, so 2.5 becomes
            // 2 and 3.5 becomes 4.
            return new Rect((int) Math.Round(rect.Left), (int) Math.Round(rect.Top), (int) Math.Round(rect.Width), (int) Math.Round(rect.Height));
        }

        private static Int32Rect ConvertToInt32(Rect rect)
        {
            // Same rounding as Round but into an Int32Rect for CroppedBitmap.
            return new Int32Rect((int)Math.Round(rect.Left), (int) Math.Round(rect.Top), (int) Math.Round(rect.Width), (int) Math.Round(rect.Height));
        }

        private static async Task ExportToEllipseImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
        {
            // Decoding and cropping run on a pool thread; freezing the bitmap lets it be used on
            // the calling thread afterwards.
            BitmapSource bitmap =
                await Task.Run(()=>
                               {
                                   var croppedBitmap = new CroppedBitmap(new BitmapImage(source), viewbox);
                                   croppedBitmap.Freeze();
                                   return croppedBitmap;
                               });

            var size = new Size(viewbox.Width, viewbox.Height);
            var w = viewbox.Width / 2.0;
            var h = viewbox.Height / 2.0;
            // The ellipse is inscribed in the viewbox; e.g. a 300x200 viewbox gives centre
            // (150,100) and radii 150 and 100.
            var rectangle =
                new Rectangle
                {
                    Fill = new ImageBrush(bitmap) {Opacity = opacity},
                    Clip = new EllipseGeometry {Center = new Point(w, h), RadiusX = w, RadiusY = h}
                };

            // Measure and Arrange lay out the detached rectangle so it can be rendered without
            // being shown.
            rectangle.Measure(size);
            rectangle.Arrange(new Rect(size));

            bitmap = rectangle.ToImageSource();
            // Rendering happens on the calling thread, and only the file write moves to a pool
            // thread, overwriting any existing file.
            await Task.Run(()=> bitmap.SaveToFile(exportFileName, true));
        }

        private static async Task ExportToRectangleImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
        {
            if (opacity.Equals(1.0))
            {
                // Full opacity needs no rendering: the cropped bitmap is saved directly,
                // synchronously on the calling thread.
                new CroppedBitmap(new BitmapImage(source), viewbox).SaveToFile(exportFileName, true);
            }
            else
            {
                BitmapSource bitmap =
                    await Task.Run(() =>
                    {
                        var croppedBitmap = new CroppedBitmap(new BitmapImage(source), viewbox);
                        croppedBitmap.Freeze();
                        return croppedBitmap;
                    });
                var size = new Size(viewbox.Width, viewbox.Height);
                // Same path as the ellipse export but without a clip, so only opacity changes the
                // pixels.
                var rectangle = new Rectangle {Fill = new ImageBrush(bitmap) { Opacity = opacity } };
                rectangle.Measure(size);
                rectangle.Arrange(new Rect(size));

                bitmap = rectangle.ToImageSource();
                await Task.Run(() => bitmap.SaveToFile(exportFileName, true));
            }
        }

        #endregion
    }
}
