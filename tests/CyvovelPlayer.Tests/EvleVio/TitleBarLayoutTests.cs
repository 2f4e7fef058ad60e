using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Gui.Synchronizer;
using Cyvovel.Player.IoC;
using EvleVio.BaseForms;
using EvleVio.Forms;
using TelraVan;
using WeltaRa.Data.Enums;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The title bar of the base form, shown on the X display: BaseFormTemplate.resx gives the buttons
    /// their size and right-edge anchor and the pushpin its place (a layout the build keeps only as
    /// preserialized resources, read through System.Resources.Extensions), LocateButtons places the
    /// other buttons, and the launch form's own resx lays it out. Each visible button lies in the
    /// title band, clear of the others and of the painted title.
    /// </summary>
    public class TitleBarLayoutTests
    {
        private static readonly string[] TitleButtons = { "btnX", "btnMin", "settings_Btn", "btn_pushpin", "collapse_btn" };

        [Fact]
        public void AboutSynchronizerAndLaunchFormsShowTheirTitleBesideTheirButtons()
        {
            AssertTitleBar(new BaseAboutForm("1.0.0", "About", "Cyvovel Test Player"), "btnX", "btn_pushpin");

            LaunchMode launchMode = PlayerAppContext.GetInstance().LaunchMode;
            try
            {
                // "Cyvovel Synchronizer - Change Requests", the longest of the synchronizer's titles.
                PlayerAppContext.GetInstance().LaunchMode = LaunchMode.IMPORT_CHANGE_REQUESTS;
                LightCoreIocRegistry.Register();
                AssertTitleBar(new SynchronizerForm(), "btnX", "btnMin", "btn_pushpin");
            }
            finally
            {
                PlayerAppContext.GetInstance().LaunchMode = launchMode;
            }

            // The launch form is laid out from its own resources.
            var form = new LaunchForm("Cyvovel Test Player");
            Assert.Equal(new Size(352, 150), form.ClientSize);
            Assert.Equal(new Rectangle(18, 80, 316, 20), form.Controls["progressBar1"].Bounds);
            AssertTitleBar(form, "btnX", "btnMin", "btn_pushpin");
        }

        private static void AssertTitleBar(BaseFormTemplate form, params string[] expectedButtons)
        {
            using (form)
            {
                form.Show();
                for (int i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                Control[] buttons = TitleButtons.Select(name => form.Controls[name]).Where(button => button.Visible).ToArray();
                Assert.Equal(expectedButtons.OrderBy(name => name), buttons.Select(button => button.Name).OrderBy(name => name));
                // DrawTitle paints the title from x = 12 with the label's font, in the 37-pixel band.
                float titleRight;
                using (Graphics graphics = form.CreateGraphics())
                {
                    titleRight = 12 + graphics.MeasureString(form.FormTitle, form.Controls["lblTitle"].Font).Width;
                }
                foreach (Control button in buttons)
                {
                    Assert.Equal(20, button.Width);
                    Assert.True(button.Left > titleRight && button.Right <= form.ClientSize.Width && button.Bottom <= 37,
                        $"{button.Name} at {button.Bounds} in a {form.ClientSize} form whose title ends at {titleRight}");
                    Assert.DoesNotContain(buttons, other => other != button && other.Bounds.IntersectsWith(button.Bounds));
                }
                form.Close();
            }
        }
    }
}
