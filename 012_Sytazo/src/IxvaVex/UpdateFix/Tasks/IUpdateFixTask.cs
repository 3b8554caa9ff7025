namespace Sytazo.IxvaVex.UpdateFix.Tasks;

/// <summary>
/// One step of Sia.UpdateFix.exe: Run on a normal start, Uninstall when the product is removed.
/// </summary>
internal interface IUpdateFixTask
{
    void Run(Context context);

    void Uninstall(Context context);
}
