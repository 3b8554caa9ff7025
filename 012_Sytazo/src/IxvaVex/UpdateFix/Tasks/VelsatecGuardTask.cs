/*
 * Task whose Run and Uninstall both do nothing.
 */
namespace Sytazo.IxvaVex.UpdateFix.Tasks;

internal class VelsatecGuardTask : IUpdateFixTask
{
    public void Run(Context context)
    {
    }

    public void Uninstall(Context context) { }
}
