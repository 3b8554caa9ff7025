// Stand-in for Sytazo.Paint.Framework.SelectionBoxAutomationPeer (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework
{
    public class SelectionBoxAutomationPeer : FrameworkElementAutomationPeer
    {
        public SelectionBoxAutomationPeer(FrameworkElement owner) : base(owner)
        {
        }
    }
}
