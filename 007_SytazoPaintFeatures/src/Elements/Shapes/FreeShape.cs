/*
 * Holds a free-form path shape whose geometry lives in a FreeShapeRenderer. The renderer is filled
 * either by parsing saved path mini-language text or by rebuilding from KeyPoints plus
 * LegacyBezierInfos. Loading parses the text once, then decides whether the path is simple enough
 * to expose as editable key points. Otherwise the parsed geometry is kept and only rescaled to the
 * saved size. Edits go through RedrawGeometry, which rebuilds the path from the key points, moves
 * them so the bounds start at the origin, and resizes the shape; a cache of the last rendered
 * points and a loading flag let it skip needless rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Elements.Shapes
{
	public class FreeShape : LineShapeBase
	{
		/// <summary>
		/// False when the loaded path has more than 200 points, several figures, no closed figure
		/// or an unsupported segment; KeyPoints is then empty and the path changes only by
		/// whole-geometry scaling.
		/// </summary>
		public bool IsEditSupport { get; private set; } = true;

		public FreeShape()
		{
			IsGeometryCacheSupported = false;
		}

		/// <summary>
		/// True only while SetGeometrySaveInfo assigns the parsed key points, so
		/// ConvertLegacyBezierInfosToPathData just caches them and keeps the parsed path instead of
		/// rebuilding it.
		/// </summary>
		bool _isRenderingFromSaveInfo;

		[Obsolete("BezierInfos 属性不能满足完全路径解析的需要，如果仍要使用，请改为 LegacyBezierInfos。")]
		public BezierInfos BezierInfos => LegacyBezierInfos;

		/// <summary>
		/// BezierIndexList holds the KeyPoints index of each curve's start anchor, and BezierTypes
		/// at the same position says whether the next two or three points form a quadratic or cubic
		/// segment.
		/// </summary>
		public BezierInfos LegacyBezierInfos { get; set; }

		private readonly FreeShapeRenderer _renderer = new FreeShapeRenderer();

		/// <summary>
		/// Copy of the key points last turned into path data; AreKeyPointsEqualsToCache compares
		/// against it to skip rebuilding.
		/// </summary>
		private readonly List<System.Windows.Point> _keyPointsCache = new List<System.Windows.Point>();

		public bool HasMultipleSegments => _renderer.PathGeometry.Figures.Count > 1;

		/// <summary>
		/// Saves the renderer's current path as text, so a reload through SetGeometrySaveInfo
		/// reproduces it even when editing is off.
		/// </summary>
		public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
		{
			var customGeometry = new CustomGeometry
			{
				GeometryType = ShapeType.ToString(),
				Path = new Path
				{
					Value = _renderer.GetPathData(),
				},
			};
			return customGeometry;
		}

		public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
		{
			if (saveInfo.Geometry == null)
				return;

			// Any geometry type other than CustomGeometry makes this cast throw
			// InvalidCastException; a null geometry already returned above.
			var pathData = ((CustomGeometry)saveInfo.Geometry).Path.Value;

			if (string.IsNullOrWhiteSpace(pathData))
				throw new InvalidOperationException("Path of freeShape is empty.");

			// Parsing replaces the renderer's path; BaseGeometry and IsClosed are then read from
			// that result.
			MiniLanguageParser.Visit(pathData, _renderer);
			BaseGeometry = _renderer.PathGeometry;

			IsClosed = _renderer.HasClosedSegments;

			const int MaxPointsupported = 200;
			// Example: a two-figure icon or an open stroke keeps its parsed geometry but gets no
			// key points.
			if (_renderer.TotalPointCount > MaxPointsupported || HasMultipleSegments || !_renderer.HasClosedSegments)
			{
				// 数据量太大，不提供编辑功能
				IsEditSupport = false;
				LegacyBezierInfos = new BezierInfos();
				KeyPoints = new System.Windows.Media.PointCollection();
			}
			else
			{
				if (TryConvertPathDataToLegacyBezierInfos(out var keyPoints, out var info))
				{
					IsEditSupport = true;

					_isRenderingFromSaveInfo = true;
					LegacyBezierInfos = info;
					KeyPoints = new System.Windows.Media.PointCollection(keyPoints);
					_isRenderingFromSaveInfo = false;
				}
				else
				{
					IsEditSupport = false;
					LegacyBezierInfos = new BezierInfos();
					KeyPoints = new System.Windows.Media.PointCollection();
				}
			}

			// NOTE: 在保存信息里面，数据必须等比例缩放。

			if (!IsEditSupport)
			{
				var oldSize = BaseGeometry.Bounds.Size;
				var newSize = new System.Windows.Size(saveInfo.Width, saveInfo.Height);

				// Rescaling is skipped when the parsed bounds are about 0 by 0 or already within
				// 0.25 of the saved size. Example: bounds 100 by 50 saved as 200 by 100 give
				// ratios 2 and 2; a zero bound dimension counts as 1, so a 120 by 0 line saved as
				// 240 by 3 gives ratios 2 and 3.
				if (!Nearly.Equals(oldSize, default(System.Windows.Size), 1e-05) && !Nearly.Equals(oldSize, newSize, 0.25))
				{
					var oldWidth = oldSize.Width == 0 ? 1 : oldSize.Width;
					var oldHeight = oldSize.Height == 0 ? 1 : oldSize.Height;
					var widthRatio = newSize.Width / oldWidth;
					var heightRatio = newSize.Height / oldHeight;

					// 开启溢出的保护。单个点等比放大超过 100 倍，放大点间的距离，会导致出现曲线样式。
					// 据观察，当点之间的距离超过 0.3 时，绘制出的线有问题
					// 但是点之间的而距离，只要在原有的基础上放大 100 倍，就会达到 0.3。
					// 0.3 / 100 = 0.003，考虑到万一输出出来的点都位于原点附近，所以将0.003改为 0
					const double ThresholdRatio = 100;
					const double BezierControlPointThreshold = 0;
					var visitorDecorator = new GeometryScalingVisitorDecorator(_renderer, widthRatio, heightRatio, new System.Windows.Point(0, 0));

					if (widthRatio > ThresholdRatio || heightRatio > ThresholdRatio)
					{
						// The threshold is set before re-parsing so the path is rebuilt under it,
						// and cleared after scaling so it affects only this load.
						_renderer.TooCloseThreshold = BezierControlPointThreshold;
						MiniLanguageParser.Visit(pathData, _renderer);
					}

					// A clone is enumerated so the visitor reads a separate copy while writing
					// through the renderer it wraps; the (0, 0) origin anchors scaling at the
					// top-left.
					PathGeometryEnumerator.Visit(_renderer.PathGeometry.Clone(), visitorDecorator);
					_renderer.TooCloseThreshold = null;
				}

				// The size follows the resulting bounds, not the saved width and height, so
				// differences under 0.25 stay as parsed.
				SetSize(BaseGeometry.Bounds.Size.Width, BaseGeometry.Bounds.Size.Height);
				SetTextLocationInfo();
			}
		}

		public override void RefreshKeyPoints()
		{
			if (!IsEditSupport)
			{
				// 当不支持编辑时，直接返回，路径数据记录在 BaseGeometry 中
				return;
			}

			RedrawGeometry();
		}

		/// <summary>
		/// Scales the path by new/old size ratios around the old centre; a size within 1e-05 of the
		/// current bounds returns without invalidating. Example: bounds 50 by 20 resized to 100 by
		/// 20 give ratios 2 and 1.
		/// </summary>
		public void RefreshSize(double width, double height)
		{
			var oldSize = BaseGeometry.Bounds.Size;
			var newSize = new System.Windows.Size(width, height);

			if (Nearly.Equals(oldSize, newSize, 1e-05))
			{
				return;
			}

			double oldWidth = oldSize.Width == 0 ? 1 : oldSize.Width;
			double oldHeight = oldSize.Height == 0 ? 1 : oldSize.Height;
			var widthRatio = width / oldWidth;
			var heightRatio = height / oldHeight;

			var transform = new GeometryScalingVisitorDecorator(_renderer, widthRatio, heightRatio, new System.Windows.Point(oldWidth / 2, oldSize.Height / 2));

			PathGeometryEnumerator.Visit(_renderer.PathGeometry.Clone(), transform);

			SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
			SetTextLocationInfo();
			InvalidateVisual();
		}

		public override void RedrawGeometry()
		{
			// Rebuilds the path from the current key points unless they nearly equal the cached
			// copy (tolerance 0.001).
			ConvertLegacyBezierInfosToPathData(KeyPoints, LegacyBezierInfos);
			BaseGeometry = _renderer.PathGeometry;
			IsClosed = _renderer.HasClosedSegments;

			CorrectGeometry();

			// 修正几何路径之后，会影响到 KeyPoints 的值
			// 所以这里再强行执行一遍 Convert，以确保路径数据和 KeyPoints 一致
			ConvertLegacyBezierInfosToPathData(KeyPoints, LegacyBezierInfos);

			// 重绘线条时，需要同时更新图形的长宽
			SetSize(BaseGeometry.Bounds.Size.Width, BaseGeometry.Bounds.Size.Height);
			SetTextLocationInfo();
			InvalidateVisual();
		}

		public override string GetShapePath()
		{
			return _renderer.GetPathData();
		}

		/// <summary>
		/// 修正线条路径。
		/// 当几何路径的边界不在原点时，记录偏移量，
		/// 并将所有 KeyPoints 平移回原点
		/// </summary>
		private void CorrectGeometry()
		{
			// OffsetXy is reset on every call, so bounds already at the origin (within 0.0001)
			// clear an earlier offset. Example: bounds starting at (5, 3) are recorded and every
			// key point moves by (-5, -3).
			var offsetPoint = BaseGeometry.Bounds.Location;
			OffsetXy = default;
			if (Math.Abs(offsetPoint.X) >= 0.0001 || Math.Abs(offsetPoint.Y) >= 0.0001)
			{
				OffsetXy = BaseGeometry.Bounds.Location;
				for (int i = 0; i < KeyPoints.Count; i++)
				{
					KeyPoints[i] = new System.Windows.Point(
						KeyPoints[i].X - OffsetXy.X,
						KeyPoints[i].Y - OffsetXy.Y);
				}
			}
		}

		public override void SetSymmetry()
		{
			IsMirror = !IsMirror;
			if (IsEditSupport)
			{
				SetKeypointsSymmetry();
			}
			else
			{
				// Non-editable paths have no key points to mirror, so the whole geometry is scaled
				// by -1 horizontally around the centre of its bounds.
				var pathSize = ((System.Windows.Media.Geometry)_renderer.PathGeometry).Bounds.Size;
				var transform = new GeometryScalingVisitorDecorator(_renderer, -1, 1, new System.Windows.Point(pathSize.Width / 2, pathSize.Height / 2));

				PathGeometryEnumerator.Visit(_renderer.PathGeometry.Clone(), transform);
			}

			RedrawGeometry();
		}

		private void CachePoints(IList<System.Windows.Point> keyPoints)
		{
			_keyPointsCache.Clear();

			foreach (var keyPoint in keyPoints)
			{
				_keyPointsCache.Add(keyPoint);
			}
		}

		/// <summary>
		/// True only when counts match and each point nearly equals its cached counterpart.
		/// </summary>
		private bool AreKeyPointsEqualsToCache(IList<System.Windows.Point> keyPoints)
		{
			if (_keyPointsCache.Count != keyPoints.Count)
				return false;

			for (int i = 0; i < KeyPoints.Count; i++)
			{
				if (!Nearly.Equals(_keyPointsCache[i], keyPoints[i], 0.001))
					return false;
			}

			return true;
		}

		[Obsolete]
		private bool TryConvertPathDataToLegacyBezierInfos(out List<System.Windows.Point> keyPoints, out BezierInfos bezierInfos)
		{
			keyPoints = new List<System.Windows.Point>();
			bezierInfos = new BezierInfos();

			foreach (var figure in _renderer.PathGeometry.Figures)
			{
				keyPoints.Add(figure.StartPoint);
				bezierInfos.StartIndex.Add(0);

				foreach (var segment in figure.Segments)
				{
					if (segment is System.Windows.Media.LineSegment lineSegment)
					{
						keyPoints.Add(lineSegment.Point);
					}
					else if (segment is System.Windows.Media.BezierSegment bezierSegment)
					{
						bezierInfos.BezierIndexList.Add(keyPoints.Count - 1);
						bezierInfos.BezierTypes.Add(BezierType.CubicBezier);

						keyPoints.Add(bezierSegment.Point1);
						keyPoints.Add(bezierSegment.Point2);
						keyPoints.Add(bezierSegment.Point3);
					}
					else if (segment is System.Windows.Media.QuadraticBezierSegment quadraticBezierSegment)
					{
						bezierInfos.BezierIndexList.Add(keyPoints.Count - 1);
						bezierInfos.BezierTypes.Add(BezierType.QuadraticBezier);

						keyPoints.Add(quadraticBezierSegment.Point1);
						keyPoints.Add(quadraticBezierSegment.Point2);
					}
					else
					{
						// Not supported.
						keyPoints.Clear();

						bezierInfos.BezierIndexList.Clear();
						bezierInfos.BezierTypes.Clear();
						bezierInfos.ControlIndex.Clear();
						bezierInfos.StartIndex.Clear();

						return false;
					}
				}
			}

			// 去掉首尾相同的点
			if (keyPoints.Count > 1)
			{
				// Exact equality is used; the dropped closing point is restored by
				// ConvertLegacyBezierInfosToPathData, which wraps a curve end past the last index
				// to index 0.
				if (keyPoints[0].Equals(keyPoints[keyPoints.Count - 1]))
					keyPoints.RemoveAt(keyPoints.Count - 1);
			}

			return true;
		}

		/// <summary>
		/// Emits M to the first point, then L for each plain point, or Q or C when the index starts
		/// a curve, skipping the control points it consumed, then Z when closed. Example: [p0, p1,
		/// a, b] with a curve at 1 gives L p1, then j+3 is 4, past the end, so C a b p0 closes on
		/// p0.
		/// </summary>
		private void ConvertLegacyBezierInfosToPathData(IList<System.Windows.Point> keyPoints, BezierInfos bezierInfos)
		{
			if (_isRenderingFromSaveInfo)
			{
				// 当从保存信息中读取到信息恢复时，直接使用原来的数据
				CachePoints(keyPoints);
				return;
			}

			if (AreKeyPointsEqualsToCache(keyPoints))
				return;

			CachePoints(keyPoints);

			_renderer.Start();

			// With fewer than two points the renderer is started and completed with no figure.
			if (keyPoints.Count > 1)
			{
				_renderer.M(keyPoints[0]);

				for (int j = 0; j < keyPoints.Count - 1; j++)
				{
					if (bezierInfos.BezierIndexList.Contains(j))
					{
						var pathIndex = bezierInfos.BezierIndexList.IndexOf(j);
						if (bezierInfos.BezierTypes[pathIndex] == BezierType.QuadraticBezier)
						{
							var index = j + 2 >= keyPoints.Count ? 0 : j + 2;
							_renderer.Q(keyPoints[j + 1], keyPoints[index]);
							j++;
						}
						else
						{
							var index = j + 3 >= keyPoints.Count ? 0 : j + 3;
							_renderer.C(keyPoints[j + 1], keyPoints[j + 2], keyPoints[index]);
							j += 2;
						}
					}
					else
					{
						_renderer.L(keyPoints[j + 1]);
					}
				}

				if (IsClosed)
				{
					_renderer.Z();
				}
			}

			_renderer.Complete();
		}
	}
}
