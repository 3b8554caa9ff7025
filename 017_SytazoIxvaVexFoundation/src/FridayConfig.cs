/*
 * Holds the Friday app keys; EventReporterBuilder chooses between the main key and the test key.
 */
using Sytazo.Diagnostics.Applications;

namespace Sytazo.IxvaVex.Foundation;

public class FridayConfig
{
    public static string FridayKey { get; } = "<friday-app-key>";

    public static string FridayDebugKey { get; } = "<friday-debug-app-key>";

    public static string FridayTestKey { get; } = "<friday-test-app-key>";
}
