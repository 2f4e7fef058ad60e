/*
 * Shows a recorder's events in a grid and lets the user start, stop and clear recording, open a
 * row's screenshot, or open its HTML folder. The controller pushes rows through its HandleNewRow
 * event into AddData, which moves them onto the UI thread before adding them. Stopping runs the
 * controller's Stop on a worker thread and then calls back onto the UI thread to finish. Window
 * position and size are restored on load and saved on close through the user settings, unless
 * UsedFromExternalApplication is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NLog;
using WebRecorderStandaloneUI.Properties;

namespace WebRecorderStandaloneUI
{
    public class WebRecorderDebuggerForm : Form
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Has to be set before the form loads for the restore in RecorderForm_Load to be skipped;
        /// when true, bounds are neither restored nor saved.
        /// </summary>
        public bool UsedFromExternalApplication { private get; set; }

        /// <summary>
        /// Lets AddData pass itself to Invoke when it is called from a thread other than the UI
        /// thread.
        /// </summary>
        private delegate void SetTextCallbackAction(object[] row);
        private WebRecorderDebuggerController controller;

        private IContainer components = null;
        private Button btnStart;
        private Button btnStop;
        private Button btnClear;
        private DataGridView eventsGrid;
        private DataGridViewTextBoxColumn StepNumber1;
        private DataGridViewTextBoxColumn NewStepReason;
        private DataGridViewLinkColumn EventLink;
        private DataGridViewLinkColumn HtmlLink;
        private DataGridViewTextBoxColumn RuleID;

        public WebRecorderDebuggerForm(WebRecorderDebuggerController controller)
        {
            InitializeComponent();
            this.controller = controller;
            this.controller.HandleNewRow += AddData;
        }

        private void RecorderForm_Load(object sender, EventArgs e)
        {
            if (!UsedFromExternalApplication)
            {
                // A saved location is used only when both coordinates are non-negative; the
                // default "0, 0" passes, placing the window at the screen origin since
                // StartPosition is Manual.
                if (Settings.Default.WindowLocation.X >= 0)
                {
                    if (Settings.Default.WindowLocation.Y >= 0)
                    {
                        Location = Settings.Default.WindowLocation;
                    }
                }
                // The size is applied only when both dimensions are nonzero, so the default "0, 0"
                // keeps the designer size.
                if (Settings.Default.WindowSize.Height != 0)
                {
                    if (Settings.Default.WindowSize.Width != 0)
                    {
                        Size = Settings.Default.WindowSize;
                    }
                }
            }
            HandleButtonsVisibility();
            btnStop.Enabled = false;
            controller.CleanOldData();

            // In auto-start mode the Start and Stop buttons are hidden and recording begins as
            // soon as the form loads.
            if (controller.IsAutoStartMode())
            {
                controller.Start();
            }
        }

        private void HandleButtonsVisibility()
        {
            bool isVisible = !controller.IsAutoStartMode();

            btnStart.Visible = isVisible;
            btnStop.Visible = isVisible;
        }

        private void RecorderForm_Resize(object sender, EventArgs e)
        {
            // Leaves 108 pixels of height and 40 of width for the buttons and borders, e.g. a
            // 700-pixel-high form gives a 592-pixel grid.
            eventsGrid.Height = this.Height - 108;
            eventsGrid.Width = this.Width - 40;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            // The three values fill the first three columns in order, so "Starting" appears under
            // Event Link.
            object[] row = { "", "", "Starting" };
            eventsGrid.Rows.Add(row);

            if (!controller.IsAutoStartMode())
            {
                controller.Start();
            }
        }

        public void AddData(object[] row)
        {
            try
            {
                // Invoke blocks the calling thread until AddData runs again on the UI thread,
                // where InvokeRequired is false and the row is added; failures are logged, not
                // thrown.
                if (eventsGrid.InvokeRequired)
                {
                    SetTextCallbackAction d = AddData;
                    Invoke(d, new object[] { row });
                }
                else if ((eventsGrid != null) && (eventsGrid.ColumnCount > 0))
                {
                    eventsGrid.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                Logger.Error<Exception>("Failed to add data to grid", ex);
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Stop runs off the UI thread so the window stays responsive, and FinishStopping is
            // sent back through Invoke because it touches controls.
            var t = new Thread(
                (unused) =>
                {
                    controller.Stop();
                    SetFinishRecording d = FinishStopping;
                    Invoke(d, new object[] { });
                }
            );
            t.Start();
        }
        private delegate void SetFinishRecording();
        /// <summary>
        /// Runs on the UI thread after the controller's Stop returns, and only then re-enables
        /// Start.
        /// </summary>
        private void FinishStopping()
        {
            object[] row = { "", "", "Stop Listening" };
            eventsGrid.Rows.Add(row);
            controller.FinishStopping();

            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }

        private void RecorderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!UsedFromExternalApplication)
            {
                // When the window is minimized or maximized, RestoreBounds supplies the
                // normal-state bounds, so Load later restores a normal window.
                Settings.Default.WindowLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
                Settings.Default.WindowSize = WindowState == FormWindowState.Normal ? Size : RestoreBounds.Size;
                Settings.Default.Save();
            }

            // Closing does not wait for the controller to stop.
            var t = new Thread(
                (unused) =>
                {
                    controller.Stop();
                }
            );
            t.Start();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            try
            {
                eventsGrid.Rows.Clear();
                controller.Clear();
            }
            catch (Exception ex)
            {
                Logger.Error<Exception>("Failed to clear grid", ex);
            }
        }

        /// <summary>
        /// RowIndex -1 is the header row. Column 2 is Event Link and column 3 is HTML Directory,
        /// following the AddRange order, and the grid row index is handed straight to the
        /// controller.
        /// </summary>
        private void eventsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                switch (e.ColumnIndex)
                {
                    case 2:
                        var screenshot = controller.GetScreenshot(e.RowIndex);
                        if (screenshot != null)
                        {
                            if (File.Exists(screenshot.Path))
                            {
                                // The dialog is sized to the image and shown modally, then
                                // disposed once it closes.
                                var img = (Bitmap)Image.FromFile(screenshot.Path, true);
                                var imgForm = new Form();
                                imgForm.StartPosition = FormStartPosition.CenterScreen;
                                imgForm.Size = img.Size;
                                var picture = new PictureBox();
                                picture.Dock = DockStyle.Fill;
                                picture.Image = img;
                                imgForm.Controls.Add(picture);
                                imgForm.ShowDialog();
                                imgForm.Dispose();
                            }
                        }
                        break;
                    case 3:
                        var dirPath = controller.GetHtmlFolder(e.RowIndex);
                        if (dirPath != "")
                        {
                            if (Directory.Exists(dirPath))
                            {
                                // With UseShellExecute and the "open" verb, the folder opens in
                                // the shell's default handler.
                                var processStartInfo = new ProcessStartInfo
                                {
                                    FileName = dirPath,
                                    UseShellExecute = true,
                                    Verb = "open"
                                };
                                Process.Start(processStartInfo);
                            }
                        }
                        break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of columns added to the grid fixes the indices that
        /// eventsGrid_CellContentClick switches on.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnStart = new Button();
            this.btnStop = new Button();
            this.btnClear = new Button();
            this.eventsGrid = new DataGridView();
            this.StepNumber1 = new DataGridViewTextBoxColumn();
            this.NewStepReason = new DataGridViewTextBoxColumn();
            this.EventLink = new DataGridViewLinkColumn();
            this.HtmlLink = new DataGridViewLinkColumn();
            this.RuleID = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.eventsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Location = new Point(19, 15);
            this.btnStart.Margin = new Padding(4);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(100, 28);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new Point(141, 15);
            this.btnStop.Margin = new Padding(4);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(100, 28);
            this.btnStop.TabIndex = 2;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new Point(267, 15);
            this.btnClear.Margin = new Padding(4);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(100, 28);
            this.btnClear.TabIndex = 4;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // eventsGrid
            // 
            this.eventsGrid.AllowUserToOrderColumns = true;
            this.eventsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.eventsGrid.BackgroundColor = SystemColors.Window;
            this.eventsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.eventsGrid.Columns.AddRange(new DataGridViewColumn[] {
                this.StepNumber1,
                this.NewStepReason,
                this.EventLink,
                this.HtmlLink,
                this.RuleID});
            this.eventsGrid.Location = new Point(16, 71);
            this.eventsGrid.Margin = new Padding(4);
            this.eventsGrid.Name = "eventsGrid";
            this.eventsGrid.Size = new Size(899, 513);
            this.eventsGrid.TabIndex = 5;
            this.eventsGrid.CellContentClick += new DataGridViewCellEventHandler(this.eventsGrid_CellContentClick);
            // 
            // StepNumber1
            // 
            this.StepNumber1.HeaderText = "Step Number";
            this.StepNumber1.Name = "StepNumber1";
            this.StepNumber1.ReadOnly = true;
            this.StepNumber1.Width = 60;
            // 
            // NewStepReason
            // 
            this.NewStepReason.HeaderText = "New Step Reason";
            this.NewStepReason.Name = "NewStepReason";
            this.NewStepReason.Width = 120;
            // 
            // EventLink
            // 
            this.EventLink.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.EventLink.HeaderText = "Event Link";
            this.EventLink.Name = "EventLink";
            this.EventLink.ReadOnly = true;
            // 
            // HtmlLink
            // 
            this.HtmlLink.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.HtmlLink.HeaderText = "HTML Directory";
            this.HtmlLink.Name = "HtmlLink";
            this.HtmlLink.ReadOnly = true;
            this.HtmlLink.Width = 70;
            // 
            // RuleID
            // 
            this.RuleID.HeaderText = "Rule ID";
            this.RuleID.Name = "RuleID";
            this.RuleID.Width = 250;
            // 
            // WebRecorderDebuggerForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(931, 599);
            this.Controls.Add(this.eventsGrid);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnStart);
            this.Margin = new Padding(4);
            this.Name = "WebRecorderDebuggerForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Web Recorder";
            this.FormClosing += new FormClosingEventHandler(this.RecorderForm_FormClosing);
            this.Load += new EventHandler(this.RecorderForm_Load);
            this.Resize += new EventHandler(this.RecorderForm_Resize);
            ((ISupportInitialize)(this.eventsGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
