/*
 * Holds a snapshot of a photo show board: its mode, ink attributes, current photo id and a
 * transform for each photo id. The indexer gives an identity transform for photos that have no
 * entry.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Norvavan.PhotoShows
{
    public class PhotoShowsBoardState
    {
        public PhotoShowsBoardState()
        {
            AllPhotoStates = new Dictionary<string, PhotoTransformState>(StringComparer.Ordinal);
        }

        public PhotoShowsBoardState(BoardState modeName, InkAttributesInfo inkAttributes, string currentPhotoId, Dictionary<string, PhotoTransformState> allPhotoStates)
        {
            ModeName = modeName;
            InkAttributes = inkAttributes;
            CurrentPhotoId = currentPhotoId;
            // A supplied dictionary is kept by reference along with its own comparer; only a null
            // one is replaced with an empty ordinal dictionary.
            AllPhotoStates = allPhotoStates ?? new Dictionary<string, PhotoTransformState>(StringComparer.Ordinal);
        }

        public BoardState ModeName { get; }

        public InkAttributesInfo InkAttributes { get; }

        public string CurrentPhotoId { get; }

        public Dictionary<string, PhotoTransformState> AllPhotoStates { get; }

        public PhotoTransformState this[string id]
        {
            get
            {
                // A null id throws from Dictionary.TryGetValue rather than returning Identity.
                if (!AllPhotoStates.TryGetValue(id, out var state))
                {
                    return PhotoTransformState.Identity;
                }

                return state;
            }
        }
    }
}
