using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    [JsonObject]
    class AwardedMedalMessage
    {
        [JsonProperty("id")] public string? Id { get; set; }

        /// <summary>
        /// Defaults to an empty list so a payload without "medals" still gives a usable collection.
        /// </summary>
        [JsonProperty("medals")] public IList<Medal> Medals { get; set; } = new List<Medal>();
    }


    [JsonObject]
    class Medal
    {
        [JsonProperty("type")] public string? MedalType { get; set; }
    }


    [JsonObject]
    class ChangePhotoShowsStateMessage
    {
        /// <summary>
        /// The enum is sent as a camel-cased string, for example WindowState.Maximized becomes
        /// "maximized", not a number.
        /// </summary>
        [JsonProperty("windowState")]
        [JsonConverter(typeof(StringEnumConverter), true)]
        public WindowState WindowState { get; set; }
    }


    [JsonObject]
    class ClearAnnotationsMessage
    {
        [JsonProperty("action")]
        public string Action { get; set; } = string.Empty;
    }


    [JsonObject]
    class EnlargePhotoMessage
    {
        [JsonProperty("id")] public string? Id { get; set; }
    }


    [JsonObject]
    class PhotoMessage
    {
        private string? _extension;
        [JsonProperty("id")] public string? Id { get; set; }

        [JsonProperty("downloadUrl")] public string? DownloadUrl { get; set; }

        [JsonProperty("extension")]
        public string? Extension
        {
            get => _extension;
            // Prepends a dot only when one is missing, so "jpg" and ".jpg" both become ".jpg";
            // null stays null. The check is ordinal, so case does not matter for a dot.
            set => _extension = value?.StartsWith(".", System.StringComparison.OrdinalIgnoreCase) == false ? "." + value : value;
        }

        [JsonProperty("w")] public int PhotoWidth { get; set; }

        [JsonProperty("h")] public int PhotoHeight { get; set; }
    }


    [JsonObject]
    class PhotoShowsVersionMessage
    {
        [JsonProperty("protocol")] public int Protocol { get; set; }
    }



    [JsonObject]
    class PhotosUploadCompletedMessage
    {
        [JsonProperty("type")] public int DownloadType { get; set; }

        /// <summary>
        /// Defaults to an empty list, so a payload without "images" yields no photos rather than
        /// null.
        /// </summary>
        [JsonProperty("images")] public IList<PhotoMessage> Photos { get; set; } = new List<PhotoMessage>();
    }


    [JsonObject]
    class ReplyMessage
    {
        [JsonProperty("code")] public int Code { get; set; }
        [JsonProperty("reason")] public string Reason { get; set; } = string.Empty;
    }


    [JsonObject]
    class ReplySyncStateMessage
    {
        /// <summary>
        /// Serialized as "exit"; true reports that the slideshow has been exited.
        /// </summary>
        [JsonProperty("exit")]
        public bool IsExit { get; set; }

        [JsonProperty("windowState")]
        [JsonConverter(typeof(StringEnumConverter), true)]
        public WindowState WindowState { get; set; }

        [JsonProperty("id")]
        public string? Id { get; set; }

        /// <summary>
        /// Null and an empty list are different values here; null is serialized as a null "states"
        /// field.
        /// </summary>
        [JsonProperty("states")]
        public IList<PhotoState>? PhotoStates { get; set; }

        [JsonProperty("annotation")]
        public AnnotationState? AnnotationStates { get; set; }

        /// <summary>
        /// Defaults to nine zeros so the array is never null when the sync reply is built without a
        /// transform.
        /// </summary>
        [JsonProperty("transform")]
        public double[] Transform { get; set; } = new double[9];
    }


    [JsonObject]
    public class PhotoState
    {
        [JsonProperty("id")]
        public string? Id { get; set; }
        [JsonProperty("rotation")]
        public int Rotation { get; set; }
    }

    [JsonObject]
    public class AnnotationState
    {
        /// <summary>
        /// Sent as a camel-cased name rather than the numeric value of BoardStateNames.
        /// </summary>
        [JsonProperty("state")]
        [JsonConverter(typeof(StringEnumConverter), true)]
        public BoardStateNames State { get; set; }

        [JsonProperty("color")]
        public string? Color { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

    }


    [JsonObject]
    class SetAnnotationPenMessage
    {
        [JsonProperty("width")] public int Width { get; set; }

        [JsonProperty("color")] public string Color { get; set; } = string.Empty;
    }


    [JsonObject]
    class StartupPhotoShowsMessage
    {
        [JsonProperty("type")] public int DownloadType { get; set; }

        [JsonProperty("images")] public IList<PhotoMessage> Photos { get; set; } = new List<PhotoMessage>();
    }


    [JsonObject]
    class TransformPhotoMessage
    {
        [JsonProperty("id")] public string? Id { get; set; }

        [JsonProperty("rotation")] public int Rotation { get; set; }

        /// <summary>
        /// Defaults to nine zeros so a message without "transform" still deserializes to a
        /// nine-element array.
        /// </summary>
        [JsonProperty("transform")] public double[] Transform { get; set; } = new double[9];
    }


    [JsonObject]
    class UndoRedoAnnotationMessage
    {
        [JsonProperty("type")] public int Type { get; set; }
        [JsonProperty("action")]
        public string Action { get; set; } = string.Empty;
    }


    [JsonObject]
    class UpdateAnnotationPositionMessage
    {
        /// <summary>
        /// Short JSON keys ("p", "t", "x", "y") keep per-stroke position updates small, since they
        /// are sent often.
        /// </summary>
        [JsonProperty("p")] public IList<AnnotationPosition>? AnnotationPositions { get; set; }
    }


    [JsonObject]
    public class AnnotationPosition
    {
        [JsonProperty("t")] public byte Type { get; set; }

        [JsonProperty("x")] public int X { get; set; }

        [JsonProperty("y")] public int Y { get; set; }

        [JsonProperty("attributes")] public InkAttributes? InkAttributes { get; set; }

        [JsonProperty("ink")] public string Ink { get; set; } = string.Empty;
    }


    [JsonObject]
    public class InkAttributes
    {
        [JsonProperty("width")] public int Width { get; set; }

        [JsonProperty("color")] public string Color { get; set; } = string.Empty;
    }
}
