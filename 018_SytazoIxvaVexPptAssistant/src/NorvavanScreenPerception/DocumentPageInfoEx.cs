/*
 * Pairs a server page record with the document id it was registered under, plus per-page trigger
 * and result flags.
 */
using Taldevan.DocumentPerception.Communication;

namespace Sytazo.IxvaVex.PptAssistant.NorvavanScreenPerception;

internal class DocumentPageInfoEx
{
    public required DocumentPageInfo PageInfo { get; init; }

    public required string RuntimeDocumentId { get; init; }

    public bool HasTriggerPerception { get; set; } = false;

    public bool HasPerceptionResult { get; set; } = false;
}
