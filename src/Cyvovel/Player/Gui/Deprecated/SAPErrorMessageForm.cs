/*
 * A popup message form that lays out its inherited controls from resources and then points its
 * link at a fixed help page.
 */
using System.Windows.Forms;
using WeltaRa.Browser;

namespace Cyvovel.Player.Gui.Deprecated
{
    public partial class SAPErrorMessageForm : Deprecated.PopupMessageForm
    {
        public SAPErrorMessageForm()
        {
            InitializeComponent();
            this.Url = new CyvovelUrl("https://success.vendor.example/56280178", false);
        }
    }
}
