// Stand-in for Microsoft.WindowsAPICodePack.Net: a network as Windows names it.
namespace Microsoft.WindowsAPICodePack.Net
{
    public class Network
    {
        public Network(string name) => Name = name;

        public string Name { get; }
    }
}
