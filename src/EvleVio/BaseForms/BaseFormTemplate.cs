using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


using NLog;
using EvleVio.Localization;
using EvleVio.Properties;
using WeltaRa.Config;

namespace EvleVio.BaseForms
{
    public partial class BaseFormTemplate : System.Windows.Forms.Form
    {
        protected ContextMenuStrip settingContextMenu = new ContextMenuStrip();
        protected Logger logger = LogManager.GetCurrentClassLogger();

        protected Dictionary<Button, Bitmap[]> btnImages = new Dictionary<Button, Bitmap[]>();
        protected BackgroundMode backgroundMode = BackgroundMode.FULL_SCREEN_FRAME;
        private static Color BACKGROUND_COLOR = System.Drawing.Color.FromArgb(241, 241, 255);
        /// <summary>
        /// Side of the square grip area in pixels, used for both drawing and hit testing.
        /// </summary>
        private const int GRIP_SIZE = 12;
        protected const int TITLE_HEIGHT = 25;
        /// <summary>
        /// frame border size (pixels)
        /// </summary>
        protected const int BORDER_SIZE = 6;
        protected const int BG_CORNER_SIZE = 10;
        private const int BUTTONS_FRAME_SIZE = 35;
        private const int X_BUTTON_RIGHT = 12;
        private const int X_BUTTON_TOP = 8;
        private const int NORMAL_BITMAP_INDEX = 0;
        private const int OVER_BITMAP_INDEX = 1;
        private const int PRESSED_BITMAP_INDEX = 2;

        /// <summary>
        /// DrawTitle paints this string with lblTitle's font.
        /// </summary>
        public string FormTitle = string.Format(CyvovelStrings.CYVOVEL_TestPlayer, CorporateFinals.CORPORATE_NAME);
        public SolidBrush TitleBrush { get; set; }

        private bool showSizeGrip = true;

        /// <summary>
        /// whether the size grip is drawn and used for resizing
        /// </summary>
        protected bool ShowSizeGrip
        {
            get { return showSizeGrip; }
            set { showSizeGrip = value; }
        }

        /// <summary>
        /// the color of the background frames
        /// </summary>
        public static Color BackgroundColor
        {
            get { return BACKGROUND_COLOR; }
        }

        /// <summary>
        /// Width kept clear of title text at the right, for the buttons.
        /// </summary>
        private const int BUTTONS_WIDTH = 80;

        /* Creates a new form, initializes its graphical components
         * and sets its form border style to none.
         */
        public BaseFormTemplate()
        {
            this.TitleBrush = new SolidBrush(Color.White);
            InitializeComponent();
            // There is no system frame; the painted title band and the WndProc hit testing provide
            // moving and resizing.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // Every background frame is sized from ClientSize, so the whole form must repaint on
            // resize, not only the newly exposed part.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// initializes the settings menu, the buttons and the title when the form loads
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.CreateContextMenu();
            // CreateContextMenu runs first so the item count is final. With no items, the settings
            // button stays hidden.
            this.settings_Btn.Visible = (this.settingContextMenu.Items.Count > 0);

            // collapse_btn is hidden unless a derived form overrides VisibleRecBtn.
            this.VisibleRecBtn();
            this.SetFormTitle();
        }

        /// <summary>
        /// when you inherit this class you can override this function in order to set the right images
        /// </summary>
        protected virtual void InitBtnImages()
        {
            // Arrays are in normal, over, pressed order to match the bitmap index constants. The
            // mouse handlers wired in the designer look these entries up.
            btnImages.Add(this.btnX, new Bitmap[] {
				Resources.close_20x20_normal, 
				Resources.close_20x20_over,
				Resources.close_20x20_pressed
			});
            btnImages.Add(this.btnMin, new Bitmap[] {
				Resources.min_20x20_normal, 
				Resources.min_20x20_over,
				Resources.min_20x20_pressed
			});
            btnImages.Add(this.settings_Btn, new Bitmap[] {
				Resources.settings_normal, 
				Resources.settings_over,
				Resources.settings_pressed
			});
            btnImages.Add(this.collapse_btn, new Bitmap[] {
				Resources.collapse_20x20_normal, 
				Resources.collapse_20x20_over,
				Resources.collapse_20x20_pressed
			});
        }

        /// <summary>
        ///  add  some images to this specific button.
        /// </summary>
        /// <param name="btn">the button to add images to</param>
        /// <param name="normalIcon">the normal mode icon</param>
        /// <param name="overIcon">the over icon</param>
        /// <param name="pressedIcon">the pressed icon</param>
        protected virtual void AddBtnImages(Button btn, Bitmap normalIcon, Bitmap overIcon, Bitmap pressedIcon)
        {
            // Dictionary.Add throws ArgumentException if the button is already registered, so use
            // ReplaceBtnImages to change a button's images.
            btnImages.Add(btn,
                            new Bitmap[] { normalIcon, overIcon, pressedIcon }
                            );
            btn.MouseDown += button_MouseDown;
            btn.MouseEnter += button_MouseEnter;
            btn.MouseLeave += button_MouseLeave;
            btn.MouseMove += button_MouseMove;
        }

        /// <summary>
        ///  replace the images of this specific button.
        /// </summary>
        /// <param name="btn">the button to replace images of</param>
        /// <param name="normalIcon">the normal mode icon</param>
        /// <param name="overIcon">the over icon</param>
        /// <param name="pressedIcon">the pressed icon</param>
        protected virtual void ReplaceBtnImages(Button btn, Bitmap normalIcon, Bitmap overIcon, Bitmap pressedIcon)
        {
            // Removing first avoids the duplicate-key exception in AddBtnImages.
            if (btnImages.ContainsKey(btn))
            {
                btnImages.Remove(btn);
            }
            AddBtnImages(btn, normalIcon, overIcon, pressedIcon);

        }

        /// <summary>
        /// set the position of the app  on the screen to the top right corner
        /// </summary>
        protected void SetFormPosition()
        {
            // Bounds is the whole primary screen. With a 1920-pixel-wide screen and a 400-pixel
            // client width, Left is 1520 and Top is 20, so the right edge meets the screen edge.
            // With no border, client width equals window width.
            Rectangle workingRectangle = Screen.PrimaryScreen.Bounds;
            this.Left = workingRectangle.Left + workingRectangle.Width - this.ClientSize.Width;
            this.Top = workingRectangle.Top + 20;
        }

        /// <summary>
        /// Visible or not the rec btn. 
        /// </summary>
        protected virtual void VisibleRecBtn()
        {
            this.collapse_btn.Visible = false;
        }

        /// <summary>
        /// Locates the close, minimize and settings buttons
        /// </summary>
        protected void LocateButtons()
        {
            // Buttons are packed right to left with 2-pixel gaps. With a 400-pixel client width
            // and 20-pixel buttons, btnX.Left = 400 - 20 - 12 = 368, btnMin.Left = 346 and
            // settings_Btn.Left = 324.
            this.btnX.Left = this.ClientSize.Width - this.btnX.Width - X_BUTTON_RIGHT;
            this.btnX.Top = X_BUTTON_TOP;
            this.btnMin.Left = this.btnX.Left - this.btnMin.Width - 2;
            this.btnMin.Top = X_BUTTON_TOP;
            this.settings_Btn.Top = X_BUTTON_TOP;
            // When btnMin is hidden, settings_Btn moves up against btnX. btnMin_VisibleChanged
            // reruns this layout.
            int nextButtonLeft = (this.btnMin.Visible) ? this.btnMin.Left : this.btnX.Left;
            this.settings_Btn.Left = nextButtonLeft - this.settings_Btn.Width - 2;
            this.collapse_btn.Top = X_BUTTON_TOP;
            // collapse_btn sits left of btn_pushpin when that is visible, otherwise left of
            // settings_Btn.
            nextButtonLeft = (this.btn_pushpin.Visible) ? this.btn_pushpin.Left : this.settings_Btn.Left;
            this.collapse_btn.Left = nextButtonLeft - this.collapse_btn.Width - 2;
        }

        /// <summary>
        /// paint the window
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Drawn in this order so the size grip lands on top of the background frames.
                // Exceptions are logged rather than thrown out of painting.
                DrawTitle(e);
                DrawBackground(e);
                if (ShowSizeGrip)
                {
                    DrawSizeGrip(e);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in onPaint event", ex);
            }
        }

        /// <summary>
        /// draw the top frame and the title text
        /// </summary>
        /// <param name="e"></param>
        private void DrawTitle(PaintEventArgs e)
        {
            //draw the top frame
            Rectangle topRect = new Rectangle(BORDER_SIZE, BORDER_SIZE, this.ClientSize.Width - 2 * BORDER_SIZE, TITLE_HEIGHT);
            // The title strip is inset by BORDER_SIZE on the left, right and top. For a 400-pixel
            // client width it is 388 by 25 at (6, 6).
            e.Graphics.DrawImage(Resources.top_win_holder_457x25, topRect);

            //draw the text
            Font f = this.lblTitle.Font;
            // The text box starts at x = 12 and is BUTTONS_WIDTH narrower than the client area, so
            // the title stops short of the buttons on the right.
            Rectangle rect = new Rectangle(2 * BORDER_SIZE, 9, this.ClientSize.Width - BUTTONS_WIDTH,
                                               18);
            e.Graphics.DrawString(this.FormTitle, f, this.TitleBrush, rect);
        }

        /// <summary>
        /// draw the frame of the background. this is not the whole Frame (there are 2 object for it that draw the bottom and the top frame
        /// </summary>
        /// <param name="e"></param>
        protected virtual void DrawBackground(PaintEventArgs e)
        {

            // Any value outside the three modes draws no background frame.
            switch (this.backgroundMode)
            {
                case BackgroundMode.FULL_SCREEN_FRAME:
                    DrawFullScreenFrameBackground(e);
                    break;
                case BackgroundMode.BOTTOM_SCREEN_FRAME:
                    DrawBottomScreenFrameBackground(e);
                    break;
                case BackgroundMode.TOP_AND_BOTTOM_SCREEN_FRAME:
                    DrawTopAndBottomFramesBackground(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// paint the background with the full frame
        /// </summary>
        /// <param name="e"></param>
        private void DrawFullScreenFrameBackground(PaintEventArgs e)
        {
            int left = BORDER_SIZE;
            // The frame starts just under the title band at y = 37. The width excludes the two
            // corner columns that DrawBackgroundFrame adds. For a 400 by 300 client area, width =
            // 400 - 12 - 20 = 368 and height = 300 - 18 - 25 = 257, so the frame spans x 6 to 394
            // and y 37 to 294, leaving BORDER_SIZE on every side.
            int top = 2 * BORDER_SIZE + TITLE_HEIGHT;
            int width = this.ClientSize.Width - 2 * BORDER_SIZE - 2 * BG_CORNER_SIZE;
            int height = this.ClientSize.Height - 3 * BORDER_SIZE - TITLE_HEIGHT;

            DrawBackgroundFrame(left, top, width, height, e);
        }

        /// <summary>
        /// paint the background with only the bottom frame
        /// </summary>
        /// <param name="e"></param>
        private void DrawBottomScreenFrameBackground(PaintEventArgs e)
        {
            int left = BORDER_SIZE;
            // A 30-pixel strip whose bottom edge sits BORDER_SIZE above the client bottom.
            int top = this.ClientSize.Height - BORDER_SIZE - 30;
            int width = this.ClientSize.Width - 2 * BORDER_SIZE - 2 * BG_CORNER_SIZE;
            int height = 30;

            DrawBackgroundFrame(left, top, width, height, e);
        }

        /// <summary>
        /// paint the background with 2 frames the top and the bottom
        /// </summary>
        /// <param name="e"></param>
        private void DrawTopAndBottomFramesBackground(PaintEventArgs e)
        {
            //top
            int topLeft = BORDER_SIZE;
            int topTop = 2 * BORDER_SIZE + TITLE_HEIGHT;
            int topWidth = this.ClientSize.Width - 2 * BORDER_SIZE - 2 * BG_CORNER_SIZE;
            // BUTTONS_FRAME_SIZE is taken off so the upper frame ends 41 pixels above the client
            // bottom. That is 5 pixels above the 30-pixel bottom strip, which starts at Height -
            // 36.
            int topHeight = this.ClientSize.Height - 3 * BORDER_SIZE - TITLE_HEIGHT - BUTTONS_FRAME_SIZE;

            DrawBackgroundFrame(topLeft, topTop, topWidth, topHeight, e);

            //bottom
            int bottomLeft = BORDER_SIZE;
            int bottomTop = this.ClientSize.Height - BORDER_SIZE - 30;
            int bottomWidth = this.ClientSize.Width - 2 * BORDER_SIZE - 2 * BG_CORNER_SIZE;
            int bottomHeight = 30;

            DrawBackgroundFrame(bottomLeft, bottomTop, bottomWidth, bottomHeight, e);
        }

        /// <summary>
        /// draw one background frame
        /// </summary>
        /// <param name="bgLeft">the left corner</param>
        /// <param name="bgTop">the top corner</param>
        /// <param name="bgWidth">the width</param>
        /// <param name="bgHeight">the height</param>
        /// <param name="e">the draw event</param>
        protected void DrawBackgroundFrame(int bgLeft, int bgTop, int bgWidth, int bgHeight, PaintEventArgs e)
        {
            //background
            Brush brush = new SolidBrush(BACKGROUND_COLOR);
            // bgWidth is the width between the corner columns, so the frame covers bgWidth + 2 *
            // BG_CORNER_SIZE in total. This centre part runs the full height.
            Rectangle rect = new Rectangle(bgLeft + BG_CORNER_SIZE, bgTop, bgWidth, bgHeight);
            e.Graphics.FillRectangle(brush, rect);

            // Side strips fill the left and right columns between the corner squares, so they are
            // bgHeight - 2 * BG_CORNER_SIZE tall. Frames under 20 pixels high leave them no room.
            rect = new Rectangle(bgLeft, bgTop + BG_CORNER_SIZE, BG_CORNER_SIZE, bgHeight - 20);
            e.Graphics.FillRectangle(brush, rect);

            rect = new Rectangle(bgLeft + bgWidth + BG_CORNER_SIZE, bgTop + BG_CORNER_SIZE, BG_CORNER_SIZE, bgHeight - 20);
            e.Graphics.FillRectangle(brush, rect);

            //corners
            rect = new Rectangle(bgLeft, bgTop, BG_CORNER_SIZE, BG_CORNER_SIZE);
            // Corner bitmaps are drawn into the 10 by 10 squares left unfilled above, which gives
            // the rounded look.
            e.Graphics.DrawImage(Resources.corner_tl_frame2_10x10, rect);

            rect = new Rectangle(bgLeft + BG_CORNER_SIZE + bgWidth, bgTop, BG_CORNER_SIZE, BG_CORNER_SIZE);
            e.Graphics.DrawImage(Resources.corner_tr_frame2_10x10, rect);

            rect = new Rectangle(bgLeft, bgTop + bgHeight - BG_CORNER_SIZE, BG_CORNER_SIZE, BG_CORNER_SIZE);
            e.Graphics.DrawImage(Resources.corner_bl_frame2_10x10, rect);

            rect = new Rectangle(bgLeft + BG_CORNER_SIZE + bgWidth, bgTop + bgHeight - BG_CORNER_SIZE, BG_CORNER_SIZE, BG_CORNER_SIZE);
            e.Graphics.DrawImage(Resources.corner_br_frame2_10x10, rect);
        }

        /// <summary>
        /// draw the size grip that easy the user resize the window
        /// </summary>
        /// <param name="e"></param>
        private void DrawSizeGrip(PaintEventArgs e)
        {
            // This is the same 12-pixel square that WndProc treats as the resize area.
            Rectangle rect = new Rectangle(ClientSize.Width - GRIP_SIZE, ClientSize.Height - GRIP_SIZE, GRIP_SIZE,
                                           GRIP_SIZE);
            ControlPaint.DrawSizeGrip(e.Graphics, BackColor, rect);
        }

        /// <summary>
        /// when you inherit this class you need to overrride this function to set the form title.
        /// </summary>
        protected virtual void SetFormTitle()
        {
        }

        /// <summary>
        /// handles the hit test so the title area moves the window and the size grip resizes it.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {

            const int WM_NCHITTEST = 0x84;
            // The message carries the cursor position in screen coordinates, with x in the low 16
            // bits of LParam and y in the high 16 bits. It is converted to client coordinates
            // before the tests below.
            if (m.Msg == WM_NCHITTEST)
            {
                //gets the current mouse postion
                Point pos = new Point(m.LParam.ToInt32() & 0xffff, m.LParam.ToInt32() >> 16);
                //convert it to client coordinates and check the boundries of the title and the size grip
                pos = PointToClient(pos);
                // The band above 2 * BORDER_SIZE + TITLE_HEIGHT (37 pixels) counts as caption, so
                // dragging there moves the borderless window. The buttons in this band are child
                // windows that get their own hit test, so they still click.
                if (pos.Y < (2 * BORDER_SIZE + TITLE_HEIGHT))
                {
                    // 2 is HTCAPTION.
                    m.Result = (IntPtr)2;
                    return;
                }
                if (this.ShowSizeGrip)
                    if (pos.X >= ClientSize.Width - GRIP_SIZE)
                        if (pos.Y >= (ClientSize.Height - GRIP_SIZE))
                        {
                            // 17 is HTBOTTOMRIGHT, so the 12-pixel square in the bottom-right
                            // corner resizes the window. Every other point falls through to the
                            // default handling.
                            m.Result = (IntPtr)17;
                            return;
                        }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// when mouse is entering the  button the icon needs to be changed for the mouse over one
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void button_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                SetButtonBitmap(btn, OVER_BITMAP_INDEX);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);

            }
        }

        /// <summary>
        /// when mouse is leaving the  button the icon needs to be changed for the mouse leave one
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void button_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                SetButtonBitmap(btn, NORMAL_BITMAP_INDEX);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);
            }
        }

        /// <summary>
        /// when mouse is pressing the  button the icon needs to be changed for the mouse pressed  one
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void button_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                SetButtonBitmap(btn, PRESSED_BITMAP_INDEX);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);
            }
        }

        /// <summary>
        /// mouse moving over the btn 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // This runs only when no mouse button is held. The pressed image therefore stays
                // during a press, and the over image returns after release.
                if (e.Button == MouseButtons.None)
                {
                    Button btn = (Button)sender;
                    SetButtonBitmap(btn, OVER_BITMAP_INDEX);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);
            }
        }

        /// <summary>
        /// set the image of the button by the index sent in
        /// </summary>
        /// <param name="btn">the button</param>
        /// <param name="index">the index</param>
        private void SetButtonBitmap(Button btn, int index)
        {
            // Indexing throws KeyNotFoundException for a button with no registered images. The
            // calling mouse handlers catch and log it, and the image stays as it was.
            Bitmap[] bitmaps = btnImages[btn];

            // A disabled button keeps whatever image it already shows.
            if (bitmaps != null && btn.Enabled)
            {
                // The index must be 0, 1 or 2, matching the normal, over and pressed order of the
                // arrays.
                btn.BackgroundImage = bitmaps[index];
            }
        }

        /// <summary>
        /// when the close button is pressed raises this method 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnX_Click(object sender, EventArgs e)
        {
            try
            {
                HandleCloseForm();
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);
            }
        }

        /// <summary>
        /// minimize the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, EventArgs e)
        {
            try
            {
                this.WindowState = FormWindowState.Minimized;
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling button event", ex);
            }
        }

        /// <summary>
        /// override this function to set the way to handle close click
        /// </summary>
        protected virtual void HandleCloseForm()
        {
            this.Close();
        }

        /// <summary>
        /// handles the event that occurs when we clicking on the settings button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settingsBtn_Click(object sender, EventArgs e)
        {
            Button btn_senderAsButton = sender as Button;
            // Left and Bottom are in this form's client coordinates because the button is a direct
            // child, so the menu opens just under the button's bottom-left corner.
            settingContextMenu.Show(this.PointToScreen(new Point(btn_senderAsButton.Left, btn_senderAsButton.Bottom)), ToolStripDropDownDirection.Default);
        }

        /// <summary>
        /// when the collapsable button is pressed raises this method 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void collapseBtn_Click(object sender, EventArgs e)
        {
            CollapseBtnClick();
        }

        /// <summary>
        /// override this function to set the way to handle collapse click
        /// </summary>
        protected virtual void CollapseBtnClick()
        {

        }

        /// <summary>
        /// gets a notification any time the btnMin visible is been set
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_VisibleChanged(object sender, EventArgs e)
        {
            LocateButtons();
        }

        /// <summary>
        /// creates the menu items for the setting context menu 
        /// </summary>
        protected virtual void CreateContextMenu()
        {
        }

        protected virtual void ShowAboutDialog(object sender, EventArgs e) { }

        protected virtual void CertificateInstallHandler(object sender, EventArgs e) { }

        private void btn_pushpin_Click(object sender, EventArgs e)
        {

        }
    }

    public enum BackgroundMode { FULL_SCREEN_FRAME = 0, BOTTOM_SCREEN_FRAME = 1, TOP_AND_BOTTOM_SCREEN_FRAME = 2, LEFT_TOP = 3 };
}
