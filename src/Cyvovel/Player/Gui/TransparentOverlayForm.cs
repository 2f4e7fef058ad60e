/*
 * Shows a borderless, topmost window over one screen's bounds whose white background is keyed out,
 * so only a light-green frame along its edges is visible. Extended window styles make it layered,
 * click-through and absent from the taskbar. The constructor relies on InitializeComponent having
 * set the transparency key first. SafeDispose lets other threads close it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static WeltaRa.Utils.Image.SingleScreenImageCaptureLogic;
using WeltaRa.Utils.win;

namespace Cyvovel.Player.Gui
{
	 public class TransparentOverlayForm : Form
	 {
		  private readonly ScreenHolder screenHolder;
		  private System.ComponentModel.IContainer components;
		  private static readonly float MARKER_WIDTH = 8f;
		  private static readonly int MARKER_OPAQUNESS = 255;
		  public static readonly Color MARKER_COLOR = Color.FromArgb(MARKER_OPAQUNESS, Color.LightGreen);

		  public TransparentOverlayForm(ScreenHolder screenHolder)
		  {
				// Must run first, because the constructor reads the TransparencyKey that this
				// sets.
				InitializeComponent();
				this.screenHolder = screenHolder;
				SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				int windowLong = Win32Api.GetWindowLong(Handle, -20);							//GWL_EXSTYLE: makes window layered and transparent to mouse/keyboard interaction
				Win32Api.SetWindowLong(Handle, -20, windowLong | 0x80000 | 0x20);
				// COLORREF is ordered 0x00BBGGRR, so the key is built as B<<16 + G<<8 + R. White
				// gives 0xFFFFFF. Alpha 255 leaves everything except the key fully opaque.
				Win32Api.SetLayeredWindowAttributes(Handle, (TransparencyKey.B << 16) + (TransparencyKey.G << 8) + TransparencyKey.R, (byte)MARKER_OPAQUNESS, Win32Api.LayeredWindowAttributes.Alpha | Win32Api.LayeredWindowAttributes.ColorKey);
				Location = new Point(this.screenHolder.Screen.Bounds.Left, this.screenHolder.Screen.Bounds.Top);
				Bounds = this.screenHolder.Screen.Bounds;
				Margin = new Padding(0);
		  }

		  protected override void OnPaint(PaintEventArgs e)
		  {
				base.OnPaint(e);
				Pen pen = new Pen(MARKER_COLOR, MARKER_WIDTH);
				e.Graphics.CompositingQuality = CompositingQuality.GammaCorrected;
				// The stroke is centred on the path. With width 8, the right and bottom lines span
				// Width-8 to Width and stay fully visible, while only 4 pixels of the top and left
				// lines fall inside.
				e.Graphics.DrawRectangle(pen, 0f, 0f, Width - MARKER_WIDTH / 2, Height - MARKER_WIDTH / 2);
				pen.Dispose();
		  }

		  protected override CreateParams CreateParams
		  {
				get
				{
					 CreateParams createParams = base.CreateParams;
					 createParams.ExStyle |= 0x80;			//WS_EX_TOOLWINDOW - no taskbar
					 return createParams;
				}
		  }

		  public void SafeDispose()
		  {
				// Runs Dispose on the thread that owns the handle and blocks the caller until it
				// finishes.
				Invoke(new MethodInvoker(Dispose));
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
				SuspendLayout();
				AutoScaleDimensions = new SizeF(6f, 13f);
				AutoScaleMode = AutoScaleMode.Font;
				BackColor = Color.White;
				ClientSize = new Size(284, 262);
				ControlBox = false;
				FormBorderStyle = FormBorderStyle.None;
				MaximizeBox = false;
				MinimizeBox = false;
				Name = "TransparentOverlayForm";
				ShowIcon = false;
				ShowInTaskbar = false;
				SizeGripStyle = SizeGripStyle.Hide;
				StartPosition = FormStartPosition.Manual;
				Text = "TransparentOverlayForm";
				TopMost = true;
				TransparencyKey = Color.White;
				ResumeLayout(false);
		  }
	 }
}
