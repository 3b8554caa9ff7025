namespace Sytazo.IxvaVex.UpdateFix.Utils;

/// <summary>
/// What ZipHelper does with a file that already exists in the target folder.
/// </summary>
public enum ZipOverwrite
{
    Prompt,
    Always,
    Never
}
