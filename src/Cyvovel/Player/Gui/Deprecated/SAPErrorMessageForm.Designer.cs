namespace Cyvovel.Player.Gui.Deprecated
{
    partial class SAPErrorMessageForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAPErrorMessageForm));
            this.SuspendLayout();
            // 
            // btnRetry
            // 
            resources.ApplyResources(this.btnRetry, "btnRetry");
            this.btnRetry.FlatAppearance.BorderSize = 0;
            // 
            // btnClose
            // 
            this.btnClose.FlatAppearance.BorderSize = 0;
            // 
            // pButton1
            // 
            this.pButton1.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.pButton1, "pButton1");
            // 
            // linkToCyvovel
            // 
            resources.ApplyResources(this.linkToCyvovel, "linkToCyvovel");
            // 
            // btnX
            // 
            this.btnX.FlatAppearance.BorderSize = 0;
            // 
            // btnMin
            // 
            this.btnMin.FlatAppearance.BorderSize = 0;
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
            // SAPErrorMessageForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SAPErrorMessageForm";
            this.Controls.SetChildIndex(this.pButton1, 0);
            this.Controls.SetChildIndex(this.collapse_btn, 0);
            this.Controls.SetChildIndex(this.btn_pushpin, 0);
            this.Controls.SetChildIndex(this.linkToCyvovel, 0);
            this.Controls.SetChildIndex(this.btnRetry, 0);
            this.Controls.SetChildIndex(this.btnClose, 0);
            this.Controls.SetChildIndex(this.lblMsg, 0);
            this.Controls.SetChildIndex(this.btnX, 0);
            this.Controls.SetChildIndex(this.btnMin, 0);
            this.Controls.SetChildIndex(this.settings_Btn, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
