/*
 * Shows a small launch window with a formatted "launching" caption, a progress bar and an optional
 * info line, placed in the middle of the primary screen. The constructor sets the title before
 * building the controls so the caption can use it. Callers drive the window through updateProgress
 * and setInfoText, and each of these repaints at once. The inherited context menu is turned off.
 */
using EvleVio.Localization;
using WeltaRa.Config;
using Cyvovel.Player.Gui.Done;
using Cyvovel.Player.Properties;
using System.Windows.Forms;

namespace Cyvovel.Player.Gui
{
    public class LaunchForm : PlayerFormTemplate
    {
        private System.ComponentModel.IContainer components;
        private Label lblLaunchText;
        private PictureBox pictureBox1;
        private ProgressBar progressBar1;
        private Label lblInfo;

        public LaunchForm(string title)
        {

            // A null title keeps whatever FormTitle the base form already has, and the caption is
            // formatted from that value.
            if (title != null)
            {
                this.FormTitle = title;
            }
            InitializeComponent();

            // Centering must come after InitializeComponent, because the size applied from
            // resources sets Width and Height; for a 1920-wide screen and a 400-wide form, Left =
            // 0 + (1920 - 400) / 2 = 760.
            locateInCenter();
            setLaunchText();
        }

        protected override void CreateContextMenu()
        {
            // Do nothing
        }


        public LaunchForm() : this(null)
        {

        }
        private void locateInCenter()
        {
            System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
            this.Left = screen.Left + (screen.Width - this.Width) / 2;
            this.Top = screen.Top + (screen.Height - this.Height) / 2;
        }

        private void setLaunchText()
        {
            lblLaunchText.Text = string.Format(CyvovelStrings.Launching, this.FormTitle);

        }

        public void updateProgress(int value)
        {

            // ProgressBar rejects values outside its Minimum..Maximum range. Refresh paints the
            // new value at once, so progress shows even while the caller keeps the UI thread busy.
            this.progressBar1.Value = value;
            this.Refresh();
        }

        public void setInfoText(string infoText)
        {
            // A null or empty text hides the label instead of showing a blank line.
            if (string.IsNullOrEmpty(infoText))
            {
                this.lblInfo.Visible = false;
            }
            else
            {
                this.lblInfo.Text = infoText;
                this.lblInfo.Visible = true;
            }
            this.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LaunchForm));
            this.lblLaunchText = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblInfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnX
            // 
            this.btnX.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnX, "btnX");
            // 
            // btnMin
            // 
            this.btnMin.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnMin, "btnMin");
            // 
            // settings_Btn
            // 
            this.settings_Btn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.settings_Btn, "settings_Btn");
            // 
            // btn_pushpin
            // 
            this.btn_pushpin.FlatAppearance.BorderSize = 0;
            // 
            // collapse_btn
            // 
            this.collapse_btn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.collapse_btn, "collapse_btn");
            // 
            // lblLaunchText
            // 
            resources.ApplyResources(this.lblLaunchText, "lblLaunchText");
            this.lblLaunchText.BackColor = System.Drawing.Color.Transparent;
            this.lblLaunchText.Name = "lblLaunchText";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::Cyvovel.Player.Properties.Resources.butt_76x27_normal;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // lblInfo
            // 
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Name = "lblInfo";
            // 
            // LaunchForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblLaunchText);
            this.Name = "LaunchForm";
            this.Controls.SetChildIndex(this.collapse_btn, 0);
            this.Controls.SetChildIndex(this.btn_pushpin, 0);
            this.Controls.SetChildIndex(this.settings_Btn, 0);
            this.Controls.SetChildIndex(this.lblLaunchText, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.btnX, 0);
            this.Controls.SetChildIndex(this.btnMin, 0);
            this.Controls.SetChildIndex(this.lblInfo, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
