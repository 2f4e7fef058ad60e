/*
 * Draws a flat, image-skinned button whose background bitmap follows the mouse and the enabled
 * state, and whose caption comes from OperationText rather than Text. Setting BackgroundImageSize
 * loads a set of four bitmaps (normal, hover, pressed, disabled) and fixes the control's size. The
 * mouse and EnabledChanged overrides then swap BackgroundImage among those four. OnPaint lets the
 * base button paint, then draws OperationText itself. In design mode the Site setter listens for
 * component changes, so a designer-assigned default Text is moved into OperationText and Text is
 * cleared.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using NLog;
using EvleVio.Properties;

namespace EvleVio.Controls
{
    public class PButton : Button
    {
        /// <summary>
        /// One logger is shared by all instances. Every override below catches exceptions and logs
        /// them here, so they do not escape the paint or input handler.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Caption drawn by OnPaint. Localizable lets the designer store it per culture in
        /// resources, and a null or empty value draws no text.
        /// </summary>
        [Localizable(true)]
        public string OperationText { get; set; }

        /// <summary>
        /// State images, replaced together by swtichBackgroundImageState and read by the mouse and
        /// enabled handlers. They stay null until a size is chosen, which the constructor does.
        /// </summary>
        private Bitmap normalBackgroundImage;
        private Bitmap overBackgroundImage;
        private Bitmap pressedBackgroundImage;
        private Bitmap disableBackgroundImage;

        /// <summary>
        /// Gap in pixels added to the Image width when OnPaint shifts the caption area right.
        /// </summary>
        protected const int BASE_ALIGNMENT = 2;
        private BtnBackgroundImgSize imgSize;
        /// <summary>
        /// Kept so the Site setter can detach OnComponentChanged from the designer before the site
        /// changes.
        /// </summary>
        private IComponentChangeService changeService;

        /// <summary>
        /// Setting this loads the matching image set and resizes the button, overwriting any Size
        /// set earlier.
        /// </summary>
        public BtnBackgroundImgSize BackgroundImageSize
        {
            get { return imgSize; }
            set
            {
                imgSize = value;
                swtichBackgroundImageState(imgSize);
            }
        }

        public PButton()
        {
            // Styling is applied first; the size assignment then loads the 76x27 images and sets
            // Size to 76x27.
            setGeneralBtnProps();
            BackgroundImageSize = BtnBackgroundImgSize.SMALL;
        }

        private void setGeneralBtnProps()
        {
            BackColor = Color.Transparent;
            FlatAppearance.BorderSize = 0;
            ForeColor = Color.FromArgb(32, 73, 131);
            UseVisualStyleBackColor = false;
        }

        /// <summary>
        /// Each case assigns the four state bitmaps and a fixed Size, and shows the normal image at
        /// once, whatever the current Enabled or hover state. A value not listed leaves images and
        /// Size unchanged. Most sizes follow the bitmap names, for example NORMAL_NARROW gives
        /// 96x23, but BIG gives 122x27, NORMAL_RECORD 108x23 and ICON_ONLY 35x23. NORMAL_RECORD
        /// also uses its normal image as the disabled one.
        /// </summary>
        private void swtichBackgroundImageState(BtnBackgroundImgSize imgSize)
        {
            switch (imgSize)
            {
                case BtnBackgroundImgSize.SMALL:
                    BackgroundImage = Resources.butt_76x27_normal;
                    normalBackgroundImage = Resources.butt_76x27_normal;
                    overBackgroundImage = Resources.butt_76x27_hover;
                    pressedBackgroundImage = Resources.butt_76x27_pressed;
                    disableBackgroundImage = Resources.butt_76x27_dis;
                    BackgroundImage = normalBackgroundImage;
                    this.Size = new Size(76, 27);
                    break;
                case BtnBackgroundImgSize.NORMAL:
                    BackgroundImage = Resources.butt_96x27_normal;
                    normalBackgroundImage = Resources.butt_96x27_normal;
                    overBackgroundImage = Resources.butt_96x27_hover;
                    pressedBackgroundImage = Resources.butt_96x27_pressed;
                    disableBackgroundImage = Resources.butt_96x27_dis;
                    this.Size = new Size(96, 27);
                    break;
                case BtnBackgroundImgSize.BIG:
                    BackgroundImage = Resources.butt_116x27_normal;
                    normalBackgroundImage = Resources.butt_116x27_normal;
                    overBackgroundImage = Resources.butt_116x27_hover;
                    pressedBackgroundImage = Resources.butt_116x27_pressed;
                    disableBackgroundImage = Resources.butt_116x27_dis;
                    this.Size = new Size(122, 27);
                    break;
                case BtnBackgroundImgSize.SMALL_NARROW:
                    BackgroundImage = Resources.butt_76x23_normal;
                    normalBackgroundImage = Resources.butt_76x23_normal;
                    overBackgroundImage = Resources.butt_76x23_hover;
                    pressedBackgroundImage = Resources.butt_76x23_pressed;
                    disableBackgroundImage = Resources.butt_76x23_dis;
                    this.Size = new Size(76, 23);
                    break;
                case BtnBackgroundImgSize.NORMAL_NARROW:
                    BackgroundImage = Resources.butt_96x23_normal;
                    normalBackgroundImage = Resources.butt_96x23_normal;
                    overBackgroundImage = Resources.butt_96x23_hover;
                    pressedBackgroundImage = Resources.butt_96x23_pressed;
                    disableBackgroundImage = Resources.butt_96x23_dis;
                    this.Size = new Size(96, 23);
                    break;
                case BtnBackgroundImgSize.BIG_NARROW:
                    BackgroundImage = Resources.butt_116x23_normal;
                    normalBackgroundImage = Resources.butt_116x23_normal;
                    overBackgroundImage = Resources.butt_116x23_hover;
                    pressedBackgroundImage = Resources.butt_116x23_pressed;
                    disableBackgroundImage = Resources.butt_116x23_dis;
                    this.Size = new Size(116, 23);
                    break;
                case BtnBackgroundImgSize.NORMAL_RECORD:
                    BackgroundImage = Resources.butt_record_96x23_normal;
                    normalBackgroundImage = Resources.butt_record_96x23_normal;
                    overBackgroundImage = Resources.butt_record_96x23_hover;
                    pressedBackgroundImage = Resources.butt_record_96x23_pressed;
                    disableBackgroundImage = Resources.butt_record_96x23_normal;
                    this.Size = new Size(108, 23);
                    break;
                case BtnBackgroundImgSize.ICON_ONLY:
                    BackgroundImage = Resources.icon_only_normal;
                    normalBackgroundImage = Resources.icon_only_normal;
                    overBackgroundImage = Resources.icon_only_hover;
                    pressedBackgroundImage = Resources.icon_only_pressed;
                    disableBackgroundImage = Resources.icon_only_disable;
                    this.Size = new Size(35, 23);
                    break;
            }

        }

        /// <summary>
        /// The base call runs first so MouseEnter subscribers still fire. A disabled button keeps
        /// its disabled image.
        /// </summary>
        protected override void OnMouseEnter(EventArgs mevent)
        {
            try
            {
                base.OnMouseEnter(mevent);
                if (Enabled)
                {
                    BackgroundImage = overBackgroundImage;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }
        }

        protected override void OnMouseLeave(EventArgs mevent)
        {
            try
            {
                base.OnMouseLeave(mevent);
                if (Enabled)
                {
                    BackgroundImage = normalBackgroundImage;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }
        }

        /// <summary>
        /// OnMouseUp is not overridden, so the pressed image stays after release until the pointer
        /// moves or leaves.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            try
            {
                base.OnMouseDown(mevent);
                if (Enabled)
                {
                    BackgroundImage = pressedBackgroundImage;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }
        }

        /// <summary>
        /// Hover returns only when no button is held. Dragging with a button down keeps the pressed
        /// image, and the first move after release restores hover.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            try
            {
                base.OnMouseMove(mevent);
                if (mevent.Button == MouseButtons.None && Enabled)
                {
                    BackgroundImage = overBackgroundImage;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }
        }

        /// <summary>
        /// Re-enabling shows the normal image even if the pointer is over the button, until the
        /// next mouse move.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            try
            {
                base.OnEnabledChanged(e);
                if (!Enabled)
                {
                    BackgroundImage = disableBackgroundImage;
                }
                else
                {
                    BackgroundImage = normalBackgroundImage;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }
        }

        /// <summary>
        /// The base paint draws the background image and any Image. This method then fills the
        /// caption area with BackColor and draws OperationText centred on one unwrapped line, in
        /// ForeColor or, when disabled, in the system disabled style.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            try
            {
                base.OnPaint(pevent);

                var iWidth = Image?.Width ?? 0;

                var contentRectangle = ClientRectangle;
                // Shrinks the area by 3 pixels per side, so a 76x27 client area becomes X=3, Y=3,
                // 70x21.
                contentRectangle.Inflate(-3, -3);
                var align = Image != null ? BASE_ALIGNMENT : 0;

                // Only captions longer than three characters are moved past the Image. With a
                // 16-pixel image, the 70x21 area gets X=3+2+16=21 and Width=70-18=52. Shorter
                // captions stay centred over the whole area.
                if (!string.IsNullOrEmpty(OperationText) && OperationText.Length > 3)
                {
                    contentRectangle.X = contentRectangle.X + (align + iWidth);
                    contentRectangle.Width = contentRectangle.Width - (align + iWidth);
                }

                var baseFont = Font;

                using (var backBrush = new SolidBrush(BackColor))
                {
                    pevent.Graphics.FillRectangle(backBrush, contentRectangle);
                }

                using (var stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.FormatFlags = StringFormatFlags.NoWrap;

                    if (Enabled)
                    {
                        using (Brush fontBrush = new SolidBrush(ForeColor))
                        {
                            pevent.Graphics.DrawString(OperationText, baseFont, fontBrush, contentRectangle,
                                stringFormat);
                        }
                    }
                    else
                    {
                        ControlPaint.DrawStringDisabled(pevent.Graphics, OperationText, baseFont, SystemColors.Control,
                            contentRectangle, stringFormat);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while handling click event", ex);
            }

        }

        /// <summary>
        /// The handler is detached from the current site's change service before the new site is
        /// stored. It is then attached to the new site's service only in design mode. Removing
        /// before adding also keeps a repeated assignment from attaching it twice.
        /// </summary>
        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                changeService =
                    (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (changeService != null)
                    changeService.ComponentChanged -=
                        new ComponentChangedEventHandler(OnComponentChanged);

                base.Site = value;

                if (DesignMode)
                {
                    changeService =
                        (IComponentChangeService)GetService(typeof(IComponentChangeService));
                    if (changeService != null)
                        changeService.ComponentChanged +=
                            new ComponentChangedEventHandler(OnComponentChanged);
                }

            }
        }

        /// <summary>
        /// Runs for every change the designer reports, so it filters. The component must be a sited
        /// PButton in design mode, the changed member must be Text, and Text must still equal Name,
        /// the designer's default caption. It then moves that text into OperationText and clears
        /// Text, so the caption is painted once, by OnPaint.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            var pButton = ce.Component as PButton;

            if (pButton == null || !pButton.DesignMode)
                return;

            if (pButton.Site == null || ce.Member == null || ce.Member.Name != "Text") return;
            if (pButton.Text != pButton.Name) return;

            pButton.OperationText = pButton.Text;
            pButton.Text = null;

        }
    }
}
