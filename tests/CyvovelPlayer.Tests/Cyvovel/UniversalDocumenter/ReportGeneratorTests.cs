using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cyvovel.Model;
using Cyvovel.UniversalDocumenter.Common;
using Cyvovel.UniversalDocumenter.UALogger;
using Cyvovel.UniversalDocumenter.UserActionsLoggerUI;
using WeltaRa.Utils.win;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Recorded raw mouse and key actions (as the universal recorder logs them) grouped into steps
    /// (click, typed text, special key, double click, drag and drop)
    /// and turned by ReportGenerator into ud.xml and the marked images.
    /// </summary>
    public class ReportGeneratorTests
    {
        /// <summary>The actions' times, 100 ms apart, so that two clicks make a double click on any machine.</summary>
        private DateTime clock = new DateTime(2024, 1, 1, 10, 0, 0);

        [Fact]
        public void GenerateModelXML_WritesStepsWithActionsAndMarkedImages()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ReportGeneratorTests_" + Guid.NewGuid());
            var workDir = Path.Combine(dir, "work");
            var resultsDir = Path.Combine(dir, "results");
            Directory.CreateDirectory(workDir);
            Directory.CreateDirectory(resultsDir);
            UserActionsLogger.LoadFolder = workDir;
            try
            {
                var notepad = new WindowInfo { WindowProcessName = "notepad", WindowTitle = "a.txt - Notepad", WindowName = "Edit" };
                var calc = new WindowInfo { WindowProcessName = "calc", WindowTitle = "Calculator", WindowName = "Calculator" };
                var logger = new UserActionsLogger();
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonDown, 40, 30, notepad), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonUp, 41, 30, notepad), Screen());
                logger.LogAction(Key(Keys.A, "a", notepad), Screen());
                logger.LogAction(Key(Keys.B, "b", notepad), Screen());
                logger.LogAction(Key(Keys.Enter, "Enter", notepad), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonDown, 300, 200, calc), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonUp, 300, 200, calc), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonDown, 301, 200, calc), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonUp, 301, 200, calc), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonDown, 10, 10, calc), Screen());
                logger.LogAction(Mouse(MouseActionTypeEnum.LeftButtonUp, 90, 60, calc), Screen());

                var groups = logger.GetActionsGroups(null, null);
                ReportGenerator.GenerateModelXML(resultsDir, dir, groups);

                RecordingSession session;
                using (var reader = new StreamReader(Path.Combine(dir, "ud.xml")))
                {
                    session = (RecordingSession)new XmlSerializer(typeof(RecordingSession)).Deserialize(reader);
                }
                Assert.Equal(new[] { "notepad", "calc" }, session.ApplicationsRecordings.Select(a => a.AppName));
                var notepadStep = session.ApplicationsRecordings[0].Steps.Single();
                Assert.Equal(MouseActionTypeEnum.LeftClick, ((MouseAction)notepadStep.Actions[0]).MouseActionType);
                Assert.Equal(40, notepadStep.Actions[0].Location.X);
                Assert.Equal("ab", ((TypeTextAction)notepadStep.Actions[1]).Text);
                Assert.Equal("Enter", ((KeyPressedAction)notepadStep.Actions[2]).KeyCode);
                var calcStep = session.ApplicationsRecordings[1].Steps.Single();
                Assert.Equal(StartStepReasonEnum.NEW_PROCESS_NAME, calcStep.StartStepReason);
                Assert.Equal(MouseActionTypeEnum.DoubleClick, ((MouseAction)calcStep.Actions[0]).MouseActionType);
                Assert.Equal(MouseActionTypeEnum.DragAndDrop, ((DragAndDropAction)calcStep.Actions[1]).MouseActionType);
                Assert.Equal(2, calcStep.Actions.Count);

                // The first step has an expected image (the next step's first screenshot), the last none.
                Assert.Equal("UD_1_A.png", notepadStep.ActivityImageName);
                Assert.Equal("UD_1_E.png", notepadStep.ExpectedImageName);
                Assert.True(File.Exists(Path.Combine(resultsDir, "UD_1_E.png")));
                using (var marked = new Bitmap(Path.Combine(resultsDir, "UD_1_A.png")))
                {
                    Assert.Equal(new Size(640, 400), marked.Size);
                    Assert.True(HasNonWhitePixel(marked), "the step's actions are marked on the image");
                }
                using (var marked = new Bitmap(Path.Combine(resultsDir, "UD_2_A.png")))
                {
                    Assert.True(HasNonWhitePixel(marked));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private MouseUserAction Mouse(MouseActionTypeEnum type, int x, int y, WindowInfo window)
        {
            return new MouseUserAction { EMouseUserActionType = type, X = x, Y = y, WindowInfo = window, TimeStamp = clock = clock.AddMilliseconds(100), IsEnabled = true };
        }

        private SingleKeyUserAction Key(Keys key, string value, WindowInfo window)
        {
            return new SingleKeyUserAction { KeyCode = key, Value = value, WindowInfo = window, TimeStamp = clock = clock.AddMilliseconds(100), IsEnabled = true };
        }

        private static Bitmap Screen()
        {
            var image = new Bitmap(640, 400, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
            }
            return image;
        }

        private static bool HasNonWhitePixel(Bitmap image)
        {
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    if (image.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
