// Stand-in for Sytazo.Windows.Input.DelegatedCommandBinding (the maker's WPF library): a command
// binding that also names the command a button uses for it.
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public class DelegatedCommandBinding : CommandBinding
    {
        public ICommand? DelegatedCommand { get; set; }
    }
}
