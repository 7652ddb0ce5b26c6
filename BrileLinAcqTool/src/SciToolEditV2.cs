/*
 * Drives a BrileLinAcq tool from a WinForms panel that sits beside a zoomed view of the tool's
 * output image. Each user edit goes through Apply. Apply copies the control's value into the tool,
 * calls the matching setter and shows the returned code. It then re-reads the values that depend
 * on it and refills every control through FillSettings. FillSettings sets m_filling so the change
 * events fired by refilling are not written back to the camera. UpdateState enables each control
 * by three tests: is a tool set, is its camera open, and is live grabbing running. Changed events
 * raised on the grab thread are posted back to the UI thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Implementation;

namespace BrileLinAcqTool
{
    /// <summary>
    /// Edit control of BrileLinAcq: discover and open a camera, change its settings, run the tool
    /// once or live, and see the latest output image.
    /// </summary>
    public class SciToolEditV2 : UserControl
    {
        private BrileLinAcq m_subject; ///< 编辑的工具 / Tool being edited
        private bool m_filling; ///< 正在填充控件 / Controls are being filled, not changed by the user
        /// <summary>
        /// Only the grab thread sets this, to 1, with Interlocked.Exchange, and the queued UI
        /// callback resets it to 0, so at most one BeginInvoke is outstanding however fast frames
        /// arrive.
        /// </summary>
        private int m_viewPending; ///< 图像刷新已排队 / An image refresh is queued

        /// <summary>
        /// Items follow the order of the tool's m_devnamelist, so SelectedIndex is used directly as
        /// the tool's m_currentCamIndex.
        /// </summary>
        private readonly ComboBox m_cameras = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 280 };
        private readonly Button m_discover = new Button { Text = "Discover" };
        private readonly Button m_open = new Button { Text = "Open" };
        private readonly Button m_close = new Button { Text = "Close" };
        private readonly Label m_camera = new Label { AutoSize = true };
        private readonly NumericUpDown m_exposure = new NumericUpDown();
        private readonly NumericUpDown m_gain = new NumericUpDown { DecimalPlaces = 1 };
        private readonly NumericUpDown m_width = new NumericUpDown();
        private readonly NumericUpDown m_height = new NumericUpDown();
        private readonly NumericUpDown m_offsetX = new NumericUpDown();
        private readonly NumericUpDown m_offsetY = new NumericUpDown();
        /// <summary>
        /// FillSettings clamps the tool's Timeout into this 1 to 60000 range before showing it.
        /// </summary>
        private readonly NumericUpDown m_timeout = new NumericUpDown { Minimum = 1, Maximum = 60000 };
        private readonly Label m_frameRate = new Label { AutoSize = true };
        private readonly ComboBox m_triggerMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox m_triggerSelector = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox m_triggerSource = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button m_trigger = new Button { Text = "Software trigger", AutoSize = true };
        private readonly CheckBox m_copyTwice = new CheckBox { Text = "CopyTwice", AutoSize = true };
        private readonly Button m_run = new Button { Text = "Run" };
        private readonly Button m_start = new Button { Text = "Live" };
        private readonly Button m_stop = new Button { Text = "Stop" };
        /// <summary>
        /// The panel's last label, so a search for labels in control order ends on this status
        /// line.
        /// </summary>
        private readonly Label m_status = new Label { AutoSize = true, MaximumSize = new Size(300, 0) };
        private readonly PictureBox m_view = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };

        public SciToolEditV2()
        {
            // Index 0 is Off and index 1 is On; the index itself is written to TriggerMode.
            m_triggerMode.Items.AddRange(new object[] { "Off", "On" });
            var panel = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 320, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            panel.Controls.Add(m_cameras);
            panel.Controls.Add(Row(m_discover, m_open, m_close));
            panel.Controls.Add(m_camera);
            panel.Controls.Add(Row(new Label { Text = "Exposure", Width = 90 }, m_exposure));
            panel.Controls.Add(Row(new Label { Text = "Gain", Width = 90 }, m_gain));
            panel.Controls.Add(Row(new Label { Text = "Width", Width = 90 }, m_width));
            panel.Controls.Add(Row(new Label { Text = "Height", Width = 90 }, m_height));
            panel.Controls.Add(Row(new Label { Text = "Offset X", Width = 90 }, m_offsetX));
            panel.Controls.Add(Row(new Label { Text = "Offset Y", Width = 90 }, m_offsetY));
            panel.Controls.Add(Row(new Label { Text = "Timeout (ms)", Width = 90 }, m_timeout));
            panel.Controls.Add(Row(new Label { Text = "Frame rate", Width = 90 }, m_frameRate));
            panel.Controls.Add(Row(new Label { Text = "Trigger mode", Width = 90 }, m_triggerMode));
            panel.Controls.Add(Row(new Label { Text = "Selector", Width = 90 }, m_triggerSelector));
            panel.Controls.Add(Row(new Label { Text = "Source", Width = 90 }, m_triggerSource));
            panel.Controls.Add(Row(m_trigger, m_copyTwice));
            panel.Controls.Add(Row(m_run, m_start, m_stop));
            panel.Controls.Add(m_status);
            // Added before the left-docked panel: WinForms docks later-added controls first, so
            // the fill-docked picture only gets the area the panel leaves.
            Controls.Add(m_view);
            Controls.Add(panel);
            Size = new Size(960, 600);

            m_discover.Click += (s, e) => Discover();
            m_open.Click += (s, e) => Open();
            m_close.Click += (s, e) => Close();
            // Choosing a camera needs no open device, so it bypasses Apply; the m_filling test
            // keeps list refills from overwriting the tool's saved index.
            m_cameras.SelectedIndexChanged += (s, e) => { if (!m_filling && m_subject != null) m_subject.m_currentCamIndex = m_cameras.SelectedIndex; };
            // Each setting handler casts the decimal control value to the tool's property type,
            // then calls the setter whose uint code Apply shows.
            m_exposure.ValueChanged += (s, e) => Apply(() => { m_subject.ExposureTime = (float)m_exposure.Value; return m_subject.SetExposureTime(); });
            m_gain.ValueChanged += (s, e) => Apply(() => { m_subject.Gain = (float)m_gain.Value; return m_subject.SetGain(); });
            m_width.ValueChanged += (s, e) => Apply(() => { m_subject.Width = (long)m_width.Value; return m_subject.SetWidth(); });
            m_height.ValueChanged += (s, e) => Apply(() => { m_subject.Height = (long)m_height.Value; return m_subject.SetHeight(); });
            m_offsetX.ValueChanged += (s, e) => Apply(() => { m_subject.OffsetX = (long)m_offsetX.Value; return m_subject.SetOffsetX(); });
            m_offsetY.ValueChanged += (s, e) => Apply(() => { m_subject.OffsetY = (long)m_offsetY.Value; return m_subject.SetOffsetY(); });
            m_timeout.ValueChanged += (s, e) => Apply(() => { m_subject.Timeout = (uint)m_timeout.Value; return m_subject.SetTimeOut(); });
            // The selected index, 0 or 1, is stored as the trigger mode value.
            m_triggerMode.SelectedIndexChanged += (s, e) => Apply(() => { m_subject.TriggerMode = m_triggerMode.SelectedIndex; return m_subject.SetTriggerMode(); });
            // The selected string comes from the tool's own selector or source list and is written
            // back as that name.
            m_triggerSelector.SelectedIndexChanged += (s, e) => Apply(() => { m_subject.TriggerSelector = (string)m_triggerSelector.SelectedItem; return m_subject.SetTriggerSelector(); });
            m_triggerSource.SelectedIndexChanged += (s, e) => Apply(() => { m_subject.TriggerSource = (string)m_triggerSource.SelectedItem; return m_subject.SetTriggerSource(); });
            // CopyTwice is a tool option, not a camera node, so it needs no open device and skips
            // Apply.
            m_copyTwice.CheckedChanged += (s, e) => { if (!m_filling && m_subject != null) m_subject.CopyTwice = m_copyTwice.Checked; };
            // Enabled only while a camera is open and IsSoftware is true; shows the code of one
            // trigger command.
            m_trigger.Click += (s, e) => ShowCode("Software trigger", m_subject.SetTriggerCommand());
            // The run's result reaches the status line through the tool's Changed event and
            // ShowRun, not through this handler.
            m_run.Click += (s, e) => m_subject.Run();
            m_start.Click += (s, e) => StartLive();
            m_stop.Click += (s, e) => StopLive();
            // With no tool set, this disables every control that acts on the tool.
            UpdateState();
        }

        /// <summary>
        /// Lays a label and its control, or several buttons, side by side on one line of the
        /// top-down panel, with no margin between rows.
        /// </summary>
        private static FlowLayoutPanel Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>
        /// 编辑的工具 / The tool being edited.
        /// </summary>
        public BrileLinAcq Subject
        {
            get
            {
                return m_subject;
            }
            set
            {
                // Unhook the previous tool first so its change events stop reaching this editor.
                if (m_subject != null)
                    m_subject.Changed -= OnSubjectChanged;
                m_subject = value;
                if (m_subject != null)
                    m_subject.Changed += OnSubjectChanged;
                // Without this flag, filling the camera list and check box would raise their
                // change handlers and write values back into the tool.
                m_filling = true;
                m_cameras.Items.Clear();
                if (m_subject != null)
                {
                    m_cameras.Items.AddRange(m_subject.m_devnamelist.ToArray());
                    // A saved index outside the list, such as -1 before any discovery, leaves no
                    // camera selected.
                    if (m_subject.m_currentCamIndex >= 0 && m_subject.m_currentCamIndex < m_cameras.Items.Count)
                        m_cameras.SelectedIndex = m_subject.m_currentCamIndex;
                    m_copyTwice.Checked = m_subject.CopyTwice;
                }
                m_filling = false;
                // Shows the settings when a camera is open, then whatever output image the tool
                // already holds, such as one loaded with a saved tool.
                FillSettings();
                ShowImage();
            }
        }

        private void Discover()
        {
            // The list is refreshed even when discovery fails, but a camera is selected only on
            // code 0; the tests expect the earlier choice to survive a second discovery.
            uint nRet = m_subject.DiscoveryDevices();
            m_filling = true;
            m_cameras.Items.Clear();
            m_cameras.Items.AddRange(m_subject.m_devnamelist.ToArray());
            if (nRet == 0)
                m_cameras.SelectedIndex = m_subject.m_currentCamIndex;
            m_filling = false;
            ShowCode("Discover", nRet);
            // Open becomes enabled only once the list has at least one camera.
            UpdateState();
        }

        private void Open()
        {
            // The editor, not OpenDevice, sets IsDeviceOpened, and only on code 0. FillSettings
            // then shows the values the open read and updates the buttons.
            uint nRet = m_subject.OpenDevice();
            if (nRet == 0)
                m_subject.IsDeviceOpened = true;
            ShowCode("Open", nRet);
            FillSettings();
        }

        private void Close()
        {
            // Live grabbing is stopped before the device is closed. IsDeviceOpened is cleared
            // whatever code CloseDevice returns.
            StopLive();
            m_subject.StopGrab();
            ShowCode("Close", m_subject.CloseDevice());
            m_subject.IsDeviceOpened = false;
            FillSettings();
        }

        private void StartLive()
        {
            // A second Live click while live does nothing.
            if (m_subject.run_grabing)
                return;
            // StopLive clears this flag before joining the thread, and UpdateState reads it as
            // live.
            m_subject.run_grabing = true;
            m_subject.StartGrab();
            // A background thread, so it does not keep the process running when the window closes.
            m_subject.m_thread = new Thread(m_subject.GrabProcess) { IsBackground = true };
            m_subject.m_thread.Start();
            UpdateState();
        }

        private void StopLive()
        {
            // Also called from Close and OnHandleDestroyed, so it tolerates a missing tool or a
            // loop that is not running.
            if (m_subject == null || !m_subject.run_grabing)
                return;
            // Order: clear the flag, stop grabbing, then block until the thread ends. From the
            // grab thread, OnSubjectChanged only posts with BeginInvoke, so that thread never
            // waits on the UI thread blocked here.
            m_subject.run_grabing = false;
            m_subject.StopGrab();
            m_subject.m_thread.Join();
            UpdateState();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Ends live grabbing when the window goes away, so the grab thread stops posting
            // refreshes to a destroyed control.
            StopLive();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Applies a setting the user changed and shows whether the camera took it; then reads back what
        /// follows from it (ranges, frame rate).
        /// </summary>
        private void Apply(Func<uint> set)
        {
            // m_filling stops a refill's own change events from writing back to the camera, and
            // nothing is written without an open camera.
            if (m_filling || m_subject == null || !m_subject.IsDeviceOpened)
                return;
            // One setting can change others, so all of them are read back. In the tests, setting
            // Height to 240 makes GetFps report 200 frames per second. A refused Width of 321 is
            // refilled with the camera's 320.
            ShowCode("Set", set());
            m_subject.GetWidth();
            m_subject.GetHeight();
            m_subject.GetOffsetX();
            m_subject.GetOffsetY();
            m_subject.GetExposureTime();
            m_subject.GetGain();
            m_subject.GetFps();
            FillSettings();
        }

        /// <summary>
        /// A tool loaded from a file has its values but not yet the camera's ranges: the value
        /// widens the range until the next read.
        /// </summary>
        private static void SetRange(NumericUpDown box, BrileLinAcq.ParamInfo range, double value)
        {
            // Worked example: range min 16, max 640, step 0, loaded value 800. Minimum becomes 16,
            // Maximum becomes max(max(16, 640), 800) = 800, Increment becomes 1 and Value becomes
            // 800. Inner Math.Max keeps Maximum at or above min even when max is below it.
            box.Minimum = Math.Min(range.min, (decimal)value);
            box.Maximum = Math.Max(Math.Max(range.min, range.max), (decimal)value);
            box.Increment = range.step > 0 ? (decimal)range.step : 1;
            // The clamp keeps Value inside the new bounds; NumericUpDown throws if Value is set
            // outside them.
            box.Value = Math.Min(box.Maximum, Math.Max(box.Minimum, (decimal)value));
        }

        private static void Fill(ComboBox box, System.Collections.Generic.List<string> items, string selected)
        {
            // Clearing first drops the old items and selection before the tool's current list is
            // loaded.
            box.Items.Clear();
            box.Items.AddRange(items.ToArray());
            box.SelectedItem = selected;
        }

        /// <summary>
        /// Shows the settings that OpenDevice (or Apply) read from the camera.
        /// </summary>
        private void FillSettings()
        {
            // Every assignment below fires a change event; the flag makes Apply and the other
            // handlers ignore them.
            m_filling = true;
            if (m_subject != null && m_subject.IsDeviceOpened)
            {
                m_camera.Text = m_subject.CameraName + "  SN: " + m_subject.CameraSn;
                SetRange(m_exposure, m_subject.mp_exposuretime, m_subject.ExposureTime);
                SetRange(m_gain, m_subject.mp_gain, m_subject.Gain);
                SetRange(m_width, m_subject.mp_width, m_subject.Width);
                SetRange(m_height, m_subject.mp_height, m_subject.Height);
                SetRange(m_offsetX, m_subject.mp_offsetx, m_subject.OffsetX);
                SetRange(m_offsetY, m_subject.mp_offsety, m_subject.OffsetY);
                // The tool's Timeout is clamped into the box's 1 to 60000 range; for example, 0
                // shows as 1.
                m_timeout.Value = Math.Min(m_timeout.Maximum, Math.Max(m_timeout.Minimum, m_subject.Timeout));
                m_frameRate.Text = m_subject.FrameRate.ToString("0.##");
                // Any TriggerMode other than 1 is shown as Off.
                m_triggerMode.SelectedIndex = m_subject.TriggerMode == 1 ? 1 : 0;
                Fill(m_triggerSelector, m_subject.m_trisellist, m_subject.TriggerSelector);
                Fill(m_triggerSource, m_subject.m_trisourcelist, m_subject.TriggerSource);
            }
            else
            {
                m_camera.Text = "No camera open";
            }
            m_filling = false;
            // Open, close and apply all end here, so the enabled states always match the state
            // just shown.
            UpdateState();
        }

        private void UpdateState()
        {
            bool tool = m_subject != null;
            bool opened = tool && m_subject.IsDeviceOpened;
            bool live = tool && m_subject.run_grabing;
            m_discover.Enabled = tool && !opened;
            m_cameras.Enabled = tool && !opened;
            // Discover and camera choice are locked while open; Open also needs a non-empty camera
            // list.
            m_open.Enabled = tool && !opened && m_cameras.Items.Count > 0;
            m_close.Enabled = opened;
            foreach (Control c in new Control[] { m_exposure, m_gain, m_timeout, m_triggerMode, m_triggerSelector, m_triggerSource })
                c.Enabled = opened;
            // Size and offset are locked while live; exposure, gain, timeout and trigger stay
            // editable.
            foreach (Control c in new Control[] { m_width, m_height, m_offsetX, m_offsetY })
                c.Enabled = opened && !live;
            // The && short-circuit calls IsSoftware only when a camera is open, which also means a
            // tool is set.
            m_trigger.Enabled = opened && m_subject.IsSoftware();
            // Run stays enabled without an open camera; the tool then reports Reject with its
            // message.
            m_run.Enabled = tool && !live;
            m_start.Enabled = opened && !live;
            m_stop.Enabled = live;
        }

        private void ShowCode(string what, uint nRet)
        {
            // Code 0 reads "what: OK". Any other code is shown as a number, for example "Set
            // failed: " followed by the code.
            m_status.Text = nRet == 0 ? what + ": OK" : what + " failed: " + nRet;
        }

        /// <summary>
        /// The tool raises Changed on the grab thread during live: the image and the run's result
        /// are shown on the UI thread, one refresh queued at a time.
        /// </summary>
        private void OnSubjectChanged(object sender, CogChangedEventArgs e)
        {
            // Changes on the UI thread, such as from the Run button, are shown at once with their
            // own flags.
            if (!InvokeRequired)
            {
                ShowRun(e.StateFlags);
                return;
            }
            // Exchange returns 0 only when no refresh is queued, so later frames are dropped until
            // it runs. Queued events lose their own flags, so the queued call clears the marker,
            // then redraws both image and status.
            if (IsHandleCreated && Interlocked.Exchange(ref m_viewPending, 1) == 0)
                BeginInvoke(new Action(() => { m_viewPending = 0; ShowRun(CogToolBase.SfRunStatus | BrileLinAcq.SfOutputImage); }));
        }

        private void ShowRun(long flags)
        {
            // The flags are bits, tested one by one, so one event can refresh both the image and
            // the status.
            if ((flags & BrileLinAcq.SfOutputImage) != 0)
                ShowImage();
            if ((flags & CogToolBase.SfRunStatus) != 0)
                m_status.Text = "Run: " + m_subject.LastRunResult + (m_subject.LastRunMessage != "" ? " - " + m_subject.LastRunMessage : "");
        }

        private void ShowImage()
        {
            // With no tool or no output image, the picture is cleared; otherwise it shows the
            // bitmap ToBitmap returns.
            ICogImage image = m_subject == null ? null : m_subject.OutputImage;
            m_view.Image = image == null ? null : image.ToBitmap();
        }
    }
}
