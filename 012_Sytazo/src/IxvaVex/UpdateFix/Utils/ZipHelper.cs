/*
 * Extracts zip archives with SharpZipLib's FastZip. It gathers scan-failure events and thrown
 * exceptions into one list and throws them as a single AggregateException. The Try overloads turn
 * that into a bool with the exception in an out parameter. Overloads without an overwrite argument
 * use Always. ToOverWrite maps the local overwrite enum onto FastZip's and also falls back to
 * Always.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Sytazo.IxvaVex.UpdateFix.Utils;

public static class ZipHelper
{
    public static bool TryExtractZip(string zipFileName, string targetDirectory, string fileFilter, out Exception exception)
    {
        return TryExtractZip(zipFileName, targetDirectory, ZipOverwrite.Always, fileFilter, out exception);
    }

    public static bool TryExtractZip(string zipFileName, string targetDirectory, ZipOverwrite overwrite,
        string fileFilter, out Exception exception)
    {
        // Left null on success, so callers can check it without checking the bool.
        exception = null;
        try
        {
            ExtractZip(zipFileName, targetDirectory, overwrite, fileFilter);
            return true;
        }
        catch (Exception e)
        {
            exception = e;
            return false;
        }
    }

    public static void ExtractZip(string zipFileName, string targetDirectory, string fileFilter)
    {
        ExtractZip(zipFileName, targetDirectory, ZipOverwrite.Always, fileFilter);
    }
    public static void ExtractZip(string zipFileName, string targetDirectory, ZipOverwrite overwrite,
        string fileFilter)
    {
        var exceptions = new List<Exception>();
        var events = new FastZipEvents();

        void OnFailure(object sender, ScanFailureEventArgs e)
        {
            // Stops extraction at the first directory or file failure and records that failure.
            e.ContinueRunning = false;
            exceptions.Add(e.Exception);
        }

        try
        {
            events.DirectoryFailure += OnFailure;
            events.FileFailure += OnFailure;
            // No password and an empty directory filter; the two false flags are FastZip's
            // restoreDateTime and allowParentTraversal options, so extracted files take the
            // extraction time and no entry may be written outside targetDirectory.
            new FastZip(events).ExtractZip(zipFileName, targetDirectory, overwrite.ToOverWrite(),null,
                fileFilter,"",false,false);
        }
        catch (Exception ex)
        {
            // A thrown exception joins any failures already recorded by events, so both are
            // reported together.
            exceptions.Add(ex);
        }
        finally
        {
            // Handlers are detached in finally whether or not extraction throws.
            events.DirectoryFailure -= OnFailure;
            events.FileFailure -= OnFailure;
        }
        // An empty list means success. Otherwise all collected exceptions are thrown at once.
        if (exceptions.Any())
        {
            throw new AggregateException(exceptions);
        }
    }
    
    public static FastZip.Overwrite ToOverWrite(this ZipOverwrite value)
    {
        return value switch
        {
            ZipOverwrite.Prompt => FastZip.Overwrite.Prompt,
            ZipOverwrite.Always => FastZip.Overwrite.Always,
            ZipOverwrite.Never => FastZip.Overwrite.Never,
            _ => FastZip.Overwrite.Always
        };
    }
}
