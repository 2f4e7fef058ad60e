/*
 * Shows a borderless, semi-transparent, topmost window over a screen rectangle to highlight a
 * script field. `load` positions the window and `init` stores the field and picks the colour by
 * style; both should run before the user can click. A mouse-up closes the window, passes the
 * stored field and `true` to the focus delegate, then clears every highlight through the shared
 * `HighlightsHandler` instance.
 */
using WeltaRa.Data.Enums;
using Cyvovel.Player.SapGui;
using TelraVan.Player.PlayableScript;

using NLog;

using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cyvovel.Player.Gui
{
    public class HighlightForm : Form
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const int BORDER_WIDTH = 0;
        private PlayableScriptFieldDescriptor field;
        private Action<PlayableScriptFieldDescriptor, Boolean> setFocusToFieldDelegate;
        private IContainer components;

        public HighlightForm(Action<PlayableScriptFieldDescriptor, Boolean> setFocusToFieldDelegate)
        {
            InitializeComponent();
            this.setFocusToFieldDelegate = setFocusToFieldDelegate;

            // Painting everything in WM_PAINT with double buffering avoids flicker when the
            // translucent overlay redraws.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Copies the rectangle's position and size onto the form, so the overlay exactly covers
        /// that area in screen coordinates.
        /// </summary>
        public void load(Rectangle coordinates)
        {
            this.Left = coordinates.Left;
            this.Top = coordinates.Top;
            this.Width = coordinates.Width;
            this.Height = coordinates.Height;
        }

        public void init(PlayableScriptFieldDescriptor field, HighlightStyle style)
        {
            this.setStyle(style);
            this.field = field;
        }

        private void setStyle(HighlightStyle style)
        {
            // Any style other than the three listed turns the form white, replacing the red set in
            // `InitializeComponent`.
            if (style == HighlightStyle.FOCUSED)
            {
                this.BackColor = Color.FromArgb(145, 193, 60);
            }
            else if (style == HighlightStyle.UPDATED)
            {
                this.BackColor = Color.FromArgb(255, 164, 11);
            }
            else if (style == HighlightStyle.PARTIAL)
            {
                this.BackColor = Color.FromArgb(190, 76, 201);
            }
            else
            {
                this.BackColor = Color.White;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;
                // Adds WS_EX_TOOLWINDOW so the overlay stays out of the taskbar and Alt+Tab list.
                baseParams.ExStyle |= 0x80;
                return baseParams;
            }
        }

        private void HighlightForm_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                this.Close();
                // If `init` was never called, `field` is still null and the delegate receives
                // null.
                this.setFocusToFieldDelegate.DynamicInvoke(this.field, true);
                HighlightsHandler highlightHandler = HighlightsHandler.getInstance();
                highlightHandler.ClearHighlights();
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a throwing delegate leaves the other highlights in
                // place.
                logger.ErrorException("error while closing highlight form", ex);
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HighlightForm));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Red;
            this.ControlBox = false;
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "HighlightForm";
            this.Opacity = 0.4;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.MouseUp += new MouseEventHandler(this.HighlightForm_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
