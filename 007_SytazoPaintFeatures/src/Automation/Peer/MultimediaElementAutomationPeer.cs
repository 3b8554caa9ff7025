/*
 * Gives an automation client a name for a multimedia element: its file name, or the element's Name
 * when FileName is null.
 */
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.Automation.Peer
{
    public class MultimediaElementAutomationPeer : ElementAutomationPeer
    {
        public MultimediaElementAutomationPeer(MultimediaElement owner) : base(owner)
        {
        }

        protected override string GetNameCore()
        {
            var fileElement = (MultimediaElement) Owner;
            return fileElement.FileName ?? fileElement.Name;
        }
    }
}
