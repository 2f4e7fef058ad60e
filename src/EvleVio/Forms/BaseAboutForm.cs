using System;
using System.Diagnostics;
using EvleVio.BaseForms;
using EvleVio.Localization;
using EvleVio.Properties;

namespace EvleVio.Forms
{
    public class BaseAboutForm : BaseFormTemplate
	{
		#region Class Data Members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblAppName;
		private System.Windows.Forms.PictureBox picCyvovelLogo;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyrightCyvovel;
        private System.Windows.Forms.Label lblOptionalCopyright;

	    #endregion

		#region Constructor

        public BaseAboutForm(string version, string title, string appName)
        {
			FormTitle = title;

			InitializeComponent();

			InitBtnImages();
			LocateButtons();

            this.lblAppName.Text = appName;
            // The version is inserted into a localized format string, which needs a {0}
            // placeholder for the version to appear.
            this.lblVersion.Text = string.Format(CyvovelStrings.AboutVersion, version);
			ShowSizeGrip = false;
		}

		#endregion

		#region Overrides of Control

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Sizing waits until load, after the constructor has set the application name text.
			CalculateFormSize();
		}

		#endregion

		private void CalculateFormSize()
		{
			// Width is the measured name plus the logo width plus 20 pixels, so a 250-pixel name
			// with the 137-pixel logo gives 407.
			var width = (int)(lblAppName.CreateGraphics().MeasureString(lblAppName.Text, lblAppName.Font).Width + picCyvovelLogo.Width + 20);
			width = Math.Max(Width, width);
			// Math.Max keeps the form from shrinking below its current width. Equal minimum,
			// maximum and current sizes stop the user resizing it.
			MinimumSize = MaximumSize = Size = new System.Drawing.Size(width, Height);
		}

	    public void set3rdPartyCopyrights(string copyrights)
	    {
	        lblOptionalCopyright.Text = copyrights;
	    }

	    #region Event Handlers

		private void picCyvovelLogo_Click(object sender, System.EventArgs e)
		{
            // Hands the address to the shell, which opens it with the default handler, normally a
            // browser.
            Process.Start("http://www.vendor.example/");
		}

		private void picCyvovelLogo_MouseHover(object sender, System.EventArgs e)
		{
			Cursor = System.Windows.Forms.Cursors.Hand;
		}

		private void picCyvovelLogo_MouseLeave(object sender, System.EventArgs e)
		{
			Cursor = System.Windows.Forms.Cursors.Default;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblAppName = new System.Windows.Forms.Label();
			this.picCyvovelLogo = new System.Windows.Forms.PictureBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyrightCyvovel = new System.Windows.Forms.Label();
			this.lblOptionalCopyright = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picCyvovelLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// btnX
			// 
			this.btnX.FlatAppearance.BorderSize = 0;
			this.btnX.Location = new System.Drawing.Point(308, 8);
			// 
			// btnMin
			// 
			this.btnMin.FlatAppearance.BorderSize = 0;
			this.btnMin.Location = new System.Drawing.Point(286, 8);
			this.btnMin.Visible = false;
			// 
			// settings_Btn
			// 
			this.settings_Btn.FlatAppearance.BorderSize = 0;
			this.settings_Btn.Location = new System.Drawing.Point(264, 8);
			this.settings_Btn.Visible = false;
			// 
			// lblAppName
			// 
			this.lblAppName.BackColor = System.Drawing.Color.Transparent;
			this.lblAppName.Font = new System.Drawing.Font("Arial", 14.25F);
			this.lblAppName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblAppName.Location = new System.Drawing.Point(12, 47);
			this.lblAppName.Name = "lblAppName";
			this.lblAppName.Size = new System.Drawing.Size(316, 24);
			this.lblAppName.TabIndex = 12;
			this.lblAppName.Text = "Cyvovel myTest";
			// 
			// picCyvovelLogo
			// 
			this.picCyvovelLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.picCyvovelLogo.BackColor = System.Drawing.Color.Transparent;
			this.picCyvovelLogo.BackgroundImage = Resources.CyvovelLogoSmall;
			this.picCyvovelLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.picCyvovelLogo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.picCyvovelLogo.Location = new System.Drawing.Point(191, 43);
			this.picCyvovelLogo.Name = "picCyvovelLogo";
			this.picCyvovelLogo.Size = new System.Drawing.Size(137, 28);
			this.picCyvovelLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picCyvovelLogo.TabIndex = 14;
			this.picCyvovelLogo.TabStop = false;
			this.picCyvovelLogo.MouseLeave += new System.EventHandler(this.picCyvovelLogo_MouseLeave);
			this.picCyvovelLogo.Click += new System.EventHandler(this.picCyvovelLogo_Click);
			this.picCyvovelLogo.MouseHover += new System.EventHandler(this.picCyvovelLogo_MouseHover);
			// 
			// lblVersion
			// 
			this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			this.lblVersion.Font = new System.Drawing.Font("Arial", 11.25F);
			this.lblVersion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblVersion.Location = new System.Drawing.Point(13, 71);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(193, 29);
			this.lblVersion.TabIndex = 15;
			this.lblVersion.Text = "Version: 1.0.0";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCopyrightCyvovel
			// 
			this.lblCopyrightCyvovel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblCopyrightCyvovel.BackColor = System.Drawing.Color.Transparent;
			this.lblCopyrightCyvovel.Font = new System.Drawing.Font("Arial", 9F);
			this.lblCopyrightCyvovel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCopyrightCyvovel.Location = new System.Drawing.Point(13, 156);
			this.lblCopyrightCyvovel.Name = "lblCopyrightCyvovel";
			this.lblCopyrightCyvovel.Size = new System.Drawing.Size(295, 22);
			this.lblCopyrightCyvovel.TabIndex = 16;
			this.lblCopyrightCyvovel.Text = "Copyright © 2020 Cyvovel Ltd. All rights reserved.";
			this.lblCopyrightCyvovel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblOptionalCopyright
			// 
			this.lblOptionalCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblOptionalCopyright.BackColor = System.Drawing.Color.Transparent;
			this.lblOptionalCopyright.Font = new System.Drawing.Font("Arial", 9F);
			this.lblOptionalCopyright.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblOptionalCopyright.Location = new System.Drawing.Point(13, 100);
			this.lblOptionalCopyright.Name = "lblOptionalCopyright";
			this.lblOptionalCopyright.Size = new System.Drawing.Size(295, 56);
			this.lblOptionalCopyright.TabIndex = 17;
			this.lblOptionalCopyright.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// BaseAboutForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
			this.ClientSize = new System.Drawing.Size(340, 187);
			this.Controls.Add(this.lblOptionalCopyright);
			this.Controls.Add(this.lblCopyrightCyvovel);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.picCyvovelLogo);
			this.Controls.Add(this.lblAppName);
			this.MaximumSize = new System.Drawing.Size(340, 187);
			this.Name = "BaseAboutForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "myTest";
			this.Controls.SetChildIndex(this.btnX, 0);
			this.Controls.SetChildIndex(this.btnMin, 0);
			this.Controls.SetChildIndex(this.settings_Btn, 0);
			this.Controls.SetChildIndex(this.lblAppName, 0);
			this.Controls.SetChildIndex(this.picCyvovelLogo, 0);
			this.Controls.SetChildIndex(this.lblVersion, 0);
			this.Controls.SetChildIndex(this.lblCopyrightCyvovel, 0);
			this.Controls.SetChildIndex(this.lblOptionalCopyright, 0);
			((System.ComponentModel.ISupportInitialize)(this.picCyvovelLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
