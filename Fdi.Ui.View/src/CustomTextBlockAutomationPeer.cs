/*
 * Automation peer for a TextBlock whose IsControlElementCore always returns true, so automation
 * clients see it as a control element.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Fdi.Ui.View
{
  class CustomTextBlockAutomationPeer : TextBlockAutomationPeer
  {
    public CustomTextBlockAutomationPeer(TextBlock owner) : base(owner) { }

    protected override bool IsControlElementCore()
    {
      return true;
    }
  }
}
