using System.Windows.Controls;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 组合选择框的角控件
    /// </summary>
    public class CombinedSelectionBoxCorner : Control
    {
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // Passes the control's Name so automation tools can tell the corners of one box apart.
            return new SelectionBoxCornerAutomationPeer(this, base.Name);
        }
    }
}
