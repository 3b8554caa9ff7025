// Stand-in for Sytazo.Paint.Framework.Automation.Peers.SelectionBoxCornerAutomationPeer (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Automation.Peers;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class SelectionBoxCornerAutomationPeer : FrameworkElementAutomationPeer
    {
        private readonly string _name;

        public SelectionBoxCornerAutomationPeer(FrameworkElement owner, string name) : base(owner) => _name = name;

        protected override string GetNameCore() => _name;
    }
}
