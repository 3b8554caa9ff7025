/*
 * Buffers stylus points per device until a stroke's points are taken. Points for device id -1 go
 * to a single mouse buffer, and points for other ids go to a per-id dictionary entry created on
 * first use. PopStrokePointDetails hands back a buffer and forgets it, so the next collect for
 * that id starts empty. RemoveCollectStrokePointDetail discards a buffer without returning it.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks {
    internal class WritingInkRecorder {
        private StrokePointCollection MouseStrokePointDetailsList { get; set; }
        private Dictionary<int, StrokePointCollection> StrokePointDetailsList { get; } = new Dictionary<int, StrokePointCollection>();

        /// <summary>
        /// Returns null when nothing was collected for the id; for the mouse, a second call in a
        /// row also returns null.
        /// </summary>
        public StrokePointCollection PopStrokePointDetails(int id) {
            if (IsMouse(id)) {
                StrokePointCollection list = MouseStrokePointDetailsList;
                MouseStrokePointDetailsList = null;
                return list;
            }

            StrokePointCollection collection;
            if (StrokePointDetailsList.TryGetValue(id, out collection)) {
                StrokePointDetailsList.Remove(id);
            }

            return collection;
        }

        /// <summary>
        /// Keys the points by the device id from the stroke info.
        /// </summary>
        public void CollectStrokePointDetails(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo) {
            CollectStrokePointDetails(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId, stylusPointCollectionInfo.StylusPlugInCollection);
        }

        public void CollectStrokePointDetails(int id, StylusPointCollection stylusPlugInCollection) {
            if (IsMouse(id)) {
                if (MouseStrokePointDetailsList == null) {
                    MouseStrokePointDetailsList = new StrokePointCollection();
                }

                AddStrokePointCollection(MouseStrokePointDetailsList, stylusPlugInCollection);
            }
            else {
                StrokePointCollection strokePointCollection;
                if (!StrokePointDetailsList.TryGetValue(id, out strokePointCollection)) {
                    strokePointCollection = new StrokePointCollection();
                    StrokePointDetailsList[id] = strokePointCollection;
                }

                AddStrokePointCollection(strokePointCollection, stylusPlugInCollection);
            }
        }

        private static bool IsMouse(int id) {
            return id == -1;
        }

        /// <summary>
        /// Copies the batch point by point, appending after any earlier batches in the same buffer.
        /// </summary>
        private static void AddStrokePointCollection(StrokePointCollection strokePointCollection, StylusPointCollection stylusPointCollection) {
            foreach (StylusPoint stylusPoint in stylusPointCollection) {
                strokePointCollection.Add(stylusPoint);
            }
        }

        /// <summary>
        /// Removing an id that has no buffer does nothing.
        /// </summary>
        public void RemoveCollectStrokePointDetail(int strokeInfoStylusDeviceId) {
            if (IsMouse(strokeInfoStylusDeviceId)) {
                MouseStrokePointDetailsList = null;

                return;
            }

            StrokePointDetailsList.Remove(strokeInfoStylusDeviceId);
        }
    }
}
