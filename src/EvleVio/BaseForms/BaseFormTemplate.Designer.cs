using System.Windows.Forms;

using EvleVio.Localization;
using WeltaRa.Config;

namespace EvleVio.BaseForms
{
    partial class BaseFormTemplate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseFormTemplate));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblTitle = new System.Windows.Forms.Label();
            this.btn_pushpin = new System.Windows.Forms.Button();
            this.settings_Btn = new System.Windows.Forms.Button();
            this.collapse_btn = new System.Windows.Forms.Button();
            this.btnMin = new System.Windows.Forms.Button();
            this.btnX = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Name = "lblTitle";
            // 
            // btn_pushpin
            // 
            resources.ApplyResources(this.btn_pushpin, "btn_pushpin");
            this.btn_pushpin.BackgroundImage = global::EvleVio.Properties.Resources.pushpin_pressed;
            this.btn_pushpin.FlatAppearance.BorderSize = 0;
            this.btn_pushpin.Name = "btn_pushpin";
            this.btn_pushpin.UseVisualStyleBackColor = true;
            this.btn_pushpin.Click += new System.EventHandler(this.btn_pushpin_Click);
            // 
            // settings_Btn
            // 
            resources.ApplyResources(this.settings_Btn, "settings_Btn");
            this.settings_Btn.BackgroundImage = global::EvleVio.Properties.Resources.settings_normal;
            this.settings_Btn.FlatAppearance.BorderSize = 0;
            this.settings_Btn.Name = "settings_Btn";
            this.settings_Btn.UseVisualStyleBackColor = true;
            this.settings_Btn.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            this.settings_Btn.Click += new System.EventHandler(this.settingsBtn_Click);
            this.settings_Btn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button_MouseDown);
            this.settings_Btn.MouseEnter += new System.EventHandler(this.button_MouseEnter);
            // 
            // collapse_btn
            // 
            resources.ApplyResources(this.collapse_btn, "collapse_btn");
            this.collapse_btn.BackgroundImage = global::EvleVio.Properties.Resources.collapse_20x20_normal;
            this.collapse_btn.FlatAppearance.BorderSize = 0;
            this.collapse_btn.Name = "collapse_btn";
            this.collapse_btn.UseVisualStyleBackColor = true;
            this.collapse_btn.Click += new System.EventHandler(this.collapseBtn_Click);
            this.collapse_btn.MouseEnter += new System.EventHandler(this.button_MouseEnter);
            this.collapse_btn.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            // 
            // btnMin
            // 
            resources.ApplyResources(this.btnMin, "btnMin");
            this.btnMin.BackgroundImage = global::EvleVio.Properties.Resources.min_20x20_normal;
            this.btnMin.FlatAppearance.BorderSize = 0;
            this.btnMin.Name = "btnMin";
            this.btnMin.UseVisualStyleBackColor = true;
            this.btnMin.VisibleChanged += new System.EventHandler(this.btnMin_VisibleChanged);
            this.btnMin.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            this.btnMin.Click += new System.EventHandler(this.btnMin_Click);
            this.btnMin.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button_MouseDown);
            this.btnMin.MouseEnter += new System.EventHandler(this.button_MouseEnter);
            // 
            // btnX
            // 
            resources.ApplyResources(this.btnX, "btnX");
            this.btnX.BackgroundImage = global::EvleVio.Properties.Resources.close_20x20_normal;
            this.btnX.FlatAppearance.BorderSize = 0;
            this.btnX.Name = "btnX";
            this.btnX.UseVisualStyleBackColor = true;
            this.btnX.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            this.btnX.Click += new System.EventHandler(this.btnX_Click);
            this.btnX.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button_MouseDown);
            this.btnX.MouseEnter += new System.EventHandler(this.button_MouseEnter);
            // 
            // BaseFormTemplate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(51, 102, 153);
            this.ControlBox = false;
            this.Controls.Add(this.btn_pushpin);
            this.Controls.Add(this.settings_Btn);
            this.Controls.Add(this.btnMin);
            this.Controls.Add(this.btnX);
            this.Controls.Add(this.collapse_btn);
            this.Controls.Add(this.lblTitle);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "BaseFormTemplate";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        protected Button collapse_btn;
        protected Button btnX;
        protected Button btnMin;
        protected Button settings_Btn;
        protected ToolTip toolTip;
        private Label lblTitle;
        protected Button btn_pushpin;
    } 
}
