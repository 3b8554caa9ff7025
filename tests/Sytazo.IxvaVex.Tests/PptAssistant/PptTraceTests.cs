using Sytazo.IO;
using Sytazo.IxvaVex.PptAssistant;
using Sytazo.IxvaVex.Tests.Foundation;

namespace Sytazo.IxvaVex.Tests.PptAssistant;

// Log.Writer is process-wide: this runs in the collection that runs alone.
[Collection(FoundationCollection.Name)]
public class PptTraceTests
{
    [Fact]
    public void TracesGoToTheLogTaggedAtTheirLevelAndStopAfterTenThousandADay()
    {
        var previous = Log.Writer;
        var entries = new List<(LogLevel Level, string Message)>();
        Log.Writer = (level, message, _) => entries.Add((level, message));
        try
        {
            var listener = new PptAssistantDefaultTracerListener();
            listener.Trace("[Error]", "x", "A", "B");
            listener.Trace("[Custom]", "y");
            for (var i = 0; i < 10000; i++)
            {
                listener.Trace("[Debug]", "n");
            }
        }
        finally
        {
            Log.Writer = previous;
        }

        Assert.Equal((LogLevel.Error, "[PPTAssistant] [A][B]x" + Environment.NewLine), entries[0]);
        Assert.Equal((LogLevel.Info, "[PPTAssistant] y" + Environment.NewLine), entries[1]);
        Assert.Equal(10000, entries.Count);
    }
}
