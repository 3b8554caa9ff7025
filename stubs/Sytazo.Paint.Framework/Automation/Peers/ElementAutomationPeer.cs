// Stand-in for Sytazo.Paint.Framework.Automation.Peers.ElementAutomationPeer (the maker's whiteboard framework).
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class ElementAutomationPeer : FrameworkElementAutomationPeer
    {
        public ElementAutomationPeer(Element owner) : base(owner)
        {
        }
    }
}
