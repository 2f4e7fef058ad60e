/*
 * Shows a message popup built on the player form template, with an optional retry button and an
 * optional link. The constructor builds the controls, applies the button images, then lets the
 * base template place the buttons. load fills in the text, shows or hides the retry button and the
 * link, and stores the link target in Url. The close and retry buttons set the form's DialogResult
 * and close it. The link handler opens a browser through the BrowserConnector singleton. Every
 * handler logs exceptions instead of letting them escape the UI event.
 */
using WeltaRa.Browser;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
namespace Cyvovel.Player.Gui.Deprecated
{
    public class PopupMessageForm : Cyvovel.Player.Gui.Done.PlayerFormTemplate
    {
        private IContainer components;
        protected EvleVio.Controls.PButton btnRetry;
        protected EvleVio.Controls.PButton btnClose;
        protected Label lblMsg;
        protected EvleVio.Controls.PButton pButton1;
        protected LinkLabel linkToCyvovel;
        /// <summary>
        /// Only load assigns this, and the link handler reads it, so it persists across repeated
        /// load calls on the same form.
        /// </summary>
        protected CyvovelUrl Url { get; set; }
        public PopupMessageForm()
        {
            // InitializeComponent creates the buttons, so it must run before images and layout are
            // applied to them.
            this.InitializeComponent();
            this.InitBtnImages();
            base.LocateButtons();
        }
        /// <summary>
        /// A null title keeps the current caption. An empty or null path leaves Url as an earlier
        /// call set it, because Url is never cleared here.
        /// </summary>
        public void load(string message, string title, string relativePath, bool showLink, bool addRetryBtn)
        {
            this.lblMsg.Text = message;
            if (title != null)
            {
                base.Text = title;
                this.FormTitle = title;
            }
            // Both visibilities are set on every call, so a later load can hide a retry button or
            // link that an earlier call showed.
            this.btnRetry.Visible = addRetryBtn;
            this.linkToCyvovel.Visible = showLink;
            if (!string.IsNullOrEmpty(relativePath))
            {
                // Each non-empty path replaces the previous target.
                this.Url = new CyvovelUrl(relativePath, true);
            }
        }
        public void load(string message, string title, bool showLink, bool addRetryBtn)
        {
            // Passing a null path means this overload never changes Url.
            this.load(message, title, null, showLink, addRetryBtn);
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Callers using ShowDialog receive OK from the close button, which lets them tell
                // it apart from Retry.
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
            catch (Exception exception)
            {
                // The logger belongs to the base template.
                logger.ErrorException("error handling event", exception);
            }
        }
        private void btnRetry_Click(object sender, EventArgs e)
        {
            try
            {
                // Callers that showed the form with ShowDialog receive Retry as the result, and
                // Close then ends the form.
                base.DialogResult = DialogResult.Retry;
                base.Close();
            }
            catch (Exception exception)
            {
                logger.ErrorException("error handling event", exception);
            }
        }
        private void linkToCyvovel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Url is assigned only when load received a non-empty path. With none, this line
                // throws and the handler just logs the error.
                if (this.Url.IsRelative)
                {
                    BrowserConnector.getInstance().openBrowserFromPopupMsgForm(this.Url.Url);
                }
                else
                {
                    BrowserConnector.getInstance().openBrowserFromPopupMsgFormNonRelative(this.Url.Url);
                }
            }
            catch (Exception exception)
            {
                logger.ErrorException("error handling event", exception);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each SetChildIndex(..., 0) moves a control to the front, so settings_Btn, which is
        /// called last, ends up topmost in the z-order.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Cyvovel.Player.Gui.Deprecated.PopupMessageForm));
            this.btnRetry = new EvleVio.Controls.PButton();
            this.btnClose = new EvleVio.Controls.PButton();
            this.lblMsg = new Label();
            this.pButton1 = new EvleVio.Controls.PButton();
            this.linkToCyvovel = new LinkLabel();
            base.SuspendLayout();
            this.btnX.FlatAppearance.BorderSize = 0;
            componentResourceManager.ApplyResources(this.btnX, "btnX");
            this.btnMin.FlatAppearance.BorderSize = 0;
            componentResourceManager.ApplyResources(this.btnMin, "btnMin");
            this.settings_Btn.FlatAppearance.BorderSize = 0;
            componentResourceManager.ApplyResources(this.settings_Btn, "settings_Btn");
            this.btn_pushpin.FlatAppearance.BorderSize = 0;
            this.collapse_btn.FlatAppearance.BorderSize = 0;
            componentResourceManager.ApplyResources(this.collapse_btn, "collapse_btn");
            componentResourceManager.ApplyResources(this.btnRetry, "btnRetry");
            this.btnRetry.BackColor = Color.Transparent;
            this.btnRetry.BackgroundImageSize = EvleVio.Controls.BtnBackgroundImgSize.Medium;
            this.btnRetry.FlatAppearance.BorderSize = 0;
            this.btnRetry.ForeColor = Color.FromArgb(32, 73, 131);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.UseVisualStyleBackColor = false;
            this.btnRetry.Click += new EventHandler(btnRetry_Click);
            componentResourceManager.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.BackgroundImageSize = EvleVio.Controls.BtnBackgroundImgSize.Medium;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.ForeColor = Color.FromArgb(32, 73, 131);
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(btnClose_Click);
            componentResourceManager.ApplyResources(this.lblMsg, "lblMsg");
            this.lblMsg.BackColor = Color.Transparent;
            this.lblMsg.Name = "lblMsg";
            componentResourceManager.ApplyResources(this.pButton1, "pButton1");
            this.pButton1.BackColor = Color.Transparent;
            this.pButton1.BackgroundImageSize = EvleVio.Controls.BtnBackgroundImgSize.Medium;
            this.pButton1.FlatAppearance.BorderSize = 0;
            this.pButton1.ForeColor = Color.FromArgb(32, 73, 131);
            this.pButton1.Name = "pButton1";
            this.pButton1.UseVisualStyleBackColor = false;
            componentResourceManager.ApplyResources(this.linkToCyvovel, "linkToCyvovel");
            this.linkToCyvovel.BackColor = Color.Transparent;
            this.linkToCyvovel.LinkColor = Color.FromArgb(51, 0, 204);
            this.linkToCyvovel.Name = "linkToCyvovel";
            this.linkToCyvovel.TabStop = true;
            this.linkToCyvovel.LinkClicked += new LinkLabelLinkClickedEventHandler(linkToCyvovel_LinkClicked);
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.pButton1);
            base.Controls.Add(this.lblMsg);
            base.Controls.Add(this.btnClose);
            base.Controls.Add(this.btnRetry);
            base.Controls.Add(this.linkToCyvovel);
            base.Name = "PopupMessageForm";
            base.Controls.SetChildIndex(this.linkToCyvovel, 0);
            base.Controls.SetChildIndex(this.btnRetry, 0);
            base.Controls.SetChildIndex(this.btnClose, 0);
            base.Controls.SetChildIndex(this.lblMsg, 0);
            base.Controls.SetChildIndex(this.pButton1, 0);
            base.Controls.SetChildIndex(this.collapse_btn, 0);
            base.Controls.SetChildIndex(this.btn_pushpin, 0);
            base.Controls.SetChildIndex(this.btnX, 0);
            base.Controls.SetChildIndex(this.btnMin, 0);
            base.Controls.SetChildIndex(this.settings_Btn, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
