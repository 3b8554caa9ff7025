// Stand-in for the maker's Win32 wrapper: which computer name GetComputerNameEx returns.
namespace Sytazo
{
    public enum COMPUTER_NAME_FORMAT
    {
        ComputerNameDnsHostname = 1,
    }
}
