/*
 * Tests BrileLinAcq through its SciToolEditV2 editor shown in real forms. Buttons are clicked by
 * their text and fields are set by their position. The checks cover the tool's fields, the
 * camera's node values and the status line. The expected camera list has three entries: 0 a grey
 * GigE camera, 1 a colour USB3 camera and 2 a line-scan camera. Each tool and form a test makes is
 * recorded so that Dispose closes and releases them after the test, freeing the shared handles for
 * the next one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrileLinAcqTool;
using Cognex.VisionPro;
using ObvaRix.Net;
using Xunit;

// The tool's camera handles are shared per serial in static maps, and the stand-in keeps one state for
// its cameras: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrileLinAcqTool.Tests
{
    /// <summary>
    /// Each test shows the tool's edit control in a form, as the host example does, and uses it the way a
    /// user would: its buttons and fields.
    /// </summary>
    public class ToolTests : IDisposable
    {
        /// <summary>
        /// Indexes into the discovered camera list; the line-scan camera at index 2 is used by its
        /// number.
        /// </summary>
        const int GigE = 0, Colour = 1;
        readonly List<BrileLinAcq> tools = new List<BrileLinAcq>();
        readonly List<Form> forms = new List<Form>();

        public void Dispose()
        {
            // Forms close first: destroying the editors' handles stops any live grabbing through
            // OnHandleDestroyed before the tools are disposed.
            forms.ForEach(f => f.Close());
            tools.ForEach(t => t.Dispose());
        }

        BrileLinAcq NewTool()
        {
            var tool = new BrileLinAcq();
            tools.Add(tool);
            return tool;
        }

        Control Edit(BrileLinAcq tool)
        {
            // TypeDescriptor hands out one shared editor per type: each test makes its own.
            var editor = new SciToolEditV2 { Subject = tool };
            // Showing the form creates the window handles; OnSubjectChanged only posts refreshes
            // once IsHandleCreated is true.
            var form = new Form();
            form.Controls.Add(editor);
            form.Show();
            forms.Add(form);
            return editor;
        }

        /// <summary>
        /// Depth-first in control-collection order, parent before children. Positions such as the
        /// first ComboBox (camera) or the third NumericUpDown (width) follow the order the editor
        /// adds its controls.
        /// </summary>
        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (var inner in All<T>(c)) yield return inner;
            }
        }

        /// <summary>
        /// PerformClick runs the handler at once. DoEvents then runs any refresh posted with
        /// BeginInvoke. Single fails if no button, or more than one, has that text.
        /// </summary>
        static void Click(Control editor, string button)
        {
            All<Button>(editor).Single(b => b.Text == button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// The editor's status label is the last label in control order.
        /// </summary>
        static string Status(Control editor)
        {
            return All<Label>(editor).Last().Text;
        }

        /// <summary>Discovers, picks the camera and opens it from the editor.</summary>
        Control OpenCamera(BrileLinAcq tool, int camera)
        {
            var editor = Edit(tool);
            Click(editor, "Discover");
            // Setting the index goes through the editor's handler, which writes the tool's
            // m_currentCamIndex.
            All<ComboBox>(editor).First().SelectedIndex = camera;
            Click(editor, "Open");
            Assert.Equal("Open: OK", Status(editor));
            return editor;
        }

        static object InputImage(BrileLinAcq tool)
        {
            // The current record's first sub-record holds the input image.
            return tool.CreateCurrentRecord().SubRecords[0].Content;
        }

        [Fact]
        public void Discovery_lists_the_cameras_and_keeps_the_selection()
        {
            var tool = NewTool();
            var editor = Edit(tool);
            Click(editor, "Discover");
            Assert.Equal("Discover: OK", Status(editor));
            Assert.Equal(3, tool.m_devnamelist.Count);
            Assert.StartsWith("[0] GigE: BL-G640M(GE0001)----[169.254.1.10]", tool.m_devnamelist[0]);
            Assert.Equal("[1] U3V: BL-U800C(U30002)", tool.m_devnamelist[1]);
            // Selecting in the editor writes through to the tool, and a second discovery must keep
            // that choice.
            All<ComboBox>(editor).First().SelectedIndex = 2;
            Assert.Equal(2, tool.m_currentCamIndex);
            Assert.Equal(0u, tool.DiscoveryDevices());
            Assert.Equal(2, tool.m_currentCamIndex);
        }

        [Fact]
        public void Open_reads_the_settings_and_shares_one_handle_per_serial()
        {
            var tool = NewTool();
            var editor = OpenCamera(tool, GigE);
            Assert.True(tool.IsDeviceOpened);
            // Values the opened GigE camera reports; the first box, exposure, shows 5000 as its
            // text.
            Assert.Equal("GE0001", tool.CameraSn);
            Assert.Equal("BL-G640M_GE0001", tool.CameraName);
            Assert.Equal(640, tool.Width);
            Assert.Equal(640u, tool.mp_width.max);
            Assert.Equal(5000f, tool.ExposureTime);
            Assert.Equal(24u, tool.mp_gain.max);
            Assert.Equal(1000u, tool.Timeout);
            Assert.Equal(new[] { "Software", "Line1" }, tool.m_trisourcelist);
            Assert.Equal("5000", All<NumericUpDown>(editor).First().Text);

            // The second tool opens without an editor, so it sets IsDeviceOpened itself as the
            // editor's Open does. Both tools then hold the same handle object for serial GE0001.
            var second = NewTool();
            Assert.Equal(0u, second.DiscoveryDevices());
            Assert.Equal(0u, second.OpenDevice());
            second.IsDeviceOpened = true;
            Assert.Same(tool.m_currentDev, second.m_currentDev);
        }

        [Fact]
        public void Settings_are_written_to_the_camera_and_refusals_shown()
        {
            var tool = NewTool();
            var editor = OpenCamera(tool, GigE);
            var boxes = All<NumericUpDown>(editor).ToArray(); // exposure, gain, width, height, offset X, offset Y, timeout
            boxes[3].Value = 240;
            Assert.Equal(240, tool.Height);
            Assert.Equal(200f, tool.FrameRate, 3); // 1e6 / max(5000 us, 240 lines * 20 us)
            boxes[2].Value = 320;
            boxes[4].Value = 160;
            boxes[0].Value = 6000;
            boxes[1].Value = 6;
            boxes[6].Value = 500;
            // Values are read from the camera's nodes, not the tool's properties, so they prove
            // each setter reached the device.
            var node = new BrileLinBase.BrileLinNodeIntVal();
            tool.m_currentDev.GetNodeIntValue("OffsetX", ref node);
            Assert.Equal(160, node.llVal);
            var exposure = new BrileLinBase.BrileLinNodeFloatVal();
            tool.m_currentDev.GetNodeFloatValue("ExposureTime", ref exposure);
            Assert.Equal(6000, exposure.dVal);
            tool.m_currentDev.GetNodeFloatValue("Gain", ref exposure);
            Assert.Equal(6, exposure.dVal);
            uint timeout = 0;
            tool.m_currentDev.GetGrabTimeout(ref timeout);
            Assert.Equal(500u, timeout);

            var combos = All<ComboBox>(editor).ToArray(); // camera, trigger mode, selector, source
            // Trigger On with source Line1 makes IsSoftware false, which disables the software
            // trigger button.
            combos[1].SelectedIndex = 1;
            combos[3].SelectedItem = "Line1";
            var e = new BrileLinBase.BrileLinNodeEnumVal();
            tool.m_currentDev.GetNodeEnumValue("TriggerSource", ref e);
            Assert.Equal(1, e.llVal);
            Assert.False(All<Button>(editor).Single(b => b.Text == "Software trigger").Enabled);

            // The camera refuses 321 with the node-value code. Apply's refill puts back the
            // camera's 320, and 256 is then accepted.
            boxes[2].Value = 321;
            Assert.Equal("Set failed: " + BrileLinBase.BRILELIN_E_NODE_VALUE, Status(editor));
            Assert.Equal(320, tool.Width);
            boxes[2].Value = 256;
            Assert.Equal("Set: OK", Status(editor));
        }

        [Fact]
        public void Run_once_gives_the_output_image_and_is_rejected_without_a_camera()
        {
            var tool = NewTool();
            var editor = Edit(tool);
            // Run is enabled with no open camera, and the tool answers Reject with its message.
            Click(editor, "Run");
            Assert.Equal(CogToolResultConstants.Reject, tool.LastRunResult);
            Assert.Equal("Run: Reject - Camera is not opened", Status(editor));

            Click(editor, "Discover");
            Click(editor, "Open");
            Click(editor, "Run");
            Assert.Equal("Run: Accept", Status(editor));
            var image = Assert.IsType<CogImage8Grey>(tool.OutputImage);
            Assert.Equal(new Size(640, 480), image.ToBitmap().Size);
            // The picture box shows the very bitmap of the output image, and the run leaves the
            // camera not grabbing.
            Assert.Same(image.ToBitmap(), All<PictureBox>(editor).Single().Image);
            Assert.False(tool.m_currentDev.IsGrabbing());
        }

        [Fact]
        public void Run_with_software_trigger_sends_it_and_another_source_times_out()
        {
            var tool = NewTool();
            var editor = OpenCamera(tool, GigE);
            var combos = All<ComboBox>(editor).ToArray();
            // Trigger On with the default Software source, so the run sends its own trigger and
            // gets a frame.
            combos[1].SelectedIndex = 1;
            Assert.True(tool.IsSoftware());
            Click(editor, "Run");
            Assert.Equal(CogToolResultConstants.Accept, tool.LastRunResult);

            // With Line1 and a 100 ms timeout (the last box), no trigger comes. The run ends as
            // Error, Accept - 1, with the timeout code. Grabbing is stopped, so width can still be
            // set.
            combos[3].SelectedItem = "Line1";
            All<NumericUpDown>(editor).Last().Value = 100;
            Click(editor, "Run");
            Assert.Equal(CogToolResultConstants.Accept - 1, tool.LastRunResult);
            Assert.Equal("Grab Image Fail:  " + BrileLinBase.BRILELIN_E_GRAB_TIMEOUT, tool.LastRunMessage);
            Assert.False(tool.m_currentDev.IsGrabbing());
            All<NumericUpDown>(editor).ElementAt(2).Value = 320;
            Assert.Equal("Set: OK", Status(editor));
            Assert.Equal(320, tool.Width);
        }

        [Fact]
        public void Colour_camera_gives_a_colour_image_and_CopyTwice_a_separate_one()
        {
            var tool = NewTool();
            var editor = OpenCamera(tool, Colour);
            // Without CopyTwice, the output is the input image itself; with it, the output is a
            // separate image with its own bitmap.
            tool.Run();
            Assert.IsType<CogImage24PlanarColor>(tool.OutputImage);
            Assert.Same(InputImage(tool), tool.OutputImage);
            All<CheckBox>(editor).Single().Checked = true;
            tool.Run();
            Assert.IsType<CogImage24PlanarColor>(tool.OutputImage);
            Assert.NotSame(InputImage(tool), tool.OutputImage);
            Assert.NotSame(((ICogImage)InputImage(tool)).ToBitmap(), tool.OutputImage.ToBitmap());

            // The run's conversion keeps the camera's channels (RGB8), on rows of 798 * 3 bytes that
            // do not fill the bitmap's stride.
            All<NumericUpDown>(editor).ElementAt(2).Value = 798;
            // Pixel (700, 500) starts at byte (500 * 798 + 700) * 3 = 399700 * 3 = 1199100 of the
            // raw frame. Those three bytes must equal R, G and B of the converted bitmap.
            IntPtr payload = IntPtr.Zero, data = IntPtr.Zero;
            // The frame is grabbed directly on the tool's device, so the same payload can be read
            // raw and converted by GetConvertedInfo.
            tool.m_currentDev.StartGrabbing();
            Assert.Equal(0u, tool.m_currentDev.Grab(ref payload));
            Assert.Equal(0u, BrileLin.PayloadGetImageData(payload, ref data));
            var raw = new byte[3];
            System.Runtime.InteropServices.Marshal.Copy(data + (500 * 798 + 700) * 3, raw, 0, 3);
            Assert.Equal(0u, tool.GetConvertedInfo(payload));
            tool.m_currentDev.FreePayload(payload);
            tool.m_currentDev.StopGrabbing();
            Color pixel = tool.m_bitimage.GetPixel(700, 500);
            Assert.Equal(raw, new[] { pixel.R, pixel.G, pixel.B });
        }

        [Fact]
        public void Live_acquisition_runs_on_the_grab_thread_until_stopped()
        {
            var tool = NewTool();
            var editor = OpenCamera(tool, GigE);
            int images = 0;
            // The handler runs on the grab thread, so the counter is raised with Interlocked.
            tool.Changed += (s, e) => { if ((e.StateFlags & BrileLinAcq.SfOutputImage) != 0) Interlocked.Increment(ref images); };
            Click(editor, "Live");
            Assert.True(tool.run_grabing);
            // Waits up to 50 * 20 ms, about one second, for five images. It pumps messages so the
            // posted refreshes reach the picture box.
            for (int i = 0; i < 50 && images < 5; i++)
            {
                Thread.Sleep(20);
                Application.DoEvents();
            }
            Click(editor, "Stop");
            Assert.True(images >= 5, "images: " + images);
            Assert.False(tool.run_grabing);
            // Stop joined the grab thread, so it is no longer alive.
            Assert.False(tool.m_thread.IsAlive);
            Assert.NotNull(All<PictureBox>(editor).Single().Image);
        }

        [Fact]
        public void Close_is_counted_per_serial_and_dispose_closes()
        {
            // Two tools open the same serial. Closing the first leaves the shared device open;
            // disposing the second closes it, and a third tool then gets a new handle.
            var first = NewTool();
            var editor = OpenCamera(first, GigE);
            var second = NewTool();
            OpenCamera(second, GigE);
            BrileLin device = first.m_currentDev;
            Click(editor, "Close");
            Assert.Equal("Close: OK", Status(editor));
            Assert.False(first.IsDeviceOpened);
            Assert.True(device.IsDeviceOpened());
            second.Dispose();
            tools.Remove(second);
            Assert.False(device.IsDeviceOpened());

            var third = NewTool();
            OpenCamera(third, GigE);
            Assert.NotSame(device, third.m_currentDev);
        }

        [Fact]
        public void Saved_tool_loads_with_its_settings_and_image()
        {
            // Saved after Close, the loaded tool keeps its settings, camera list and last output
            // image, is not opened, and still has a device object.
            var tool = NewTool();
            var editor = OpenCamera(tool, Colour);
            tool.CopyTwice = true;
            tool.Run();
            Click(editor, "Close");
            string file = Path.GetTempFileName();
            CogSerializer.SaveObjectToFile(tool, file);
            var loaded = (BrileLinAcq)CogSerializer.LoadObjectFromFile(file);
            tools.Add(loaded);
            File.Delete(file);
            Assert.True(loaded.CopyTwice);
            Assert.False(loaded.IsDeviceOpened);
            Assert.Equal("U30002", loaded.CameraSn);
            Assert.Equal(tool.m_devnamelist, loaded.m_devnamelist);
            Assert.Equal(new Size(800, 600), loaded.OutputImage.ToBitmap().Size);
            Assert.NotNull(loaded.m_currentDev);
        }

        [Fact]
        public void Clone_copies_the_tool()
        {
            var tool = NewTool();
            OpenCamera(tool, GigE);
            tool.CopyTwice = true;
            tool.Run();
            // Clone is reached through ICloneable. The copy keeps CopyTwice and shares the output
            // image object.
            var copy = (BrileLinAcq)((ICloneable)tool).Clone();
            Assert.NotSame(tool, copy);
            Assert.True(copy.CopyTwice);
            Assert.Same(tool.OutputImage, copy.OutputImage);
        }

        [Fact]
        public void Records_hold_the_input_and_output_images()
        {
            var tool = NewTool();
            OpenCamera(tool, GigE);
            tool.Run();
            // Each record has exactly one sub-record: the input image for Current, the output
            // image for LastRun.
            var current = tool.CreateCurrentRecord().SubRecords.Single();
            var lastRun = tool.CreateLastRunRecord().SubRecords.Single();
            Assert.Equal("InputImage", current.RecordKey);
            Assert.IsType<CogImage8Grey>(current.Content);
            Assert.Equal("OutputImage", lastRun.RecordKey);
            Assert.Same(tool.OutputImage, lastRun.Content);
        }

        [Fact]
        public void Editor_is_the_tools_editor_and_shows_failures()
        {
            var tool = NewTool();
            // TypeDescriptor resolves this editor for the tool, as the host example relies on.
            Assert.IsType<SciToolEditV2>(TypeDescriptor.GetEditor(tool, typeof(Control)));
            var editor = Edit(tool);
            Assert.False(All<Button>(editor).Single(b => b.Text == "Close").Enabled);
            // Opening before any discovery returns this nonzero code.
            Assert.Equal(100100004u, tool.OpenDevice());
            Click(editor, "Discover");
            Assert.True(All<Button>(editor).Single(b => b.Text == "Open").Enabled);
            Click(editor, "Open");
            Assert.False(All<Button>(editor).Single(b => b.Text == "Open").Enabled);
            // After Open every numeric box is enabled; during live the width box, the third one,
            // is disabled.
            Assert.True(All<NumericUpDown>(editor).All(n => n.Enabled));
            Click(editor, "Live");
            Assert.False(All<NumericUpDown>(editor).ElementAt(2).Enabled); // no size change while live
            Click(editor, "Stop");
            Click(editor, "Close");
            Assert.Equal("No camera open", All<Label>(editor).Single(l => l.Text.StartsWith("No camera")).Text);
        }

        [Fact]
        public void Line_scan_frame_rate_is_the_line_rate_over_the_height()
        {
            var tool = NewTool();
            // For the line-scan camera, the frame rate is the maximum line rate divided by the
            // 512-line height.
            OpenCamera(tool, 2);
            var lineRate = new BrileLinBase.BrileLinNodeFloatVal();
            Assert.Equal(0u, tool.m_currentDev.GetNodeFloatValue("AcquisitionMaxLineRate", ref lineRate));
            Assert.Equal(512, tool.Height);
            Assert.Equal((float)lineRate.dVal / 512, tool.FrameRate, 3);
        }

        [Fact]
        public void Tool_saved_with_its_gige_camera_open_reopens_it_shared_and_counted()
        {
            // A tool saved with its camera open reopens that camera on load, unless its serial is
            // not present. The reopened handle is shared with a second tool and stays open until
            // both are disposed.
            var tool = NewTool();
            var editor = OpenCamera(tool, GigE);
            string file = Path.GetTempFileName(), elsewhere = Path.GetTempFileName();
            CogSerializer.SaveObjectToFile(tool, file);
            tool.CameraSn = "XX9999"; // a camera that is not here
            CogSerializer.SaveObjectToFile(tool, elsewhere);
            tool.CameraSn = "GE0001";
            Click(editor, "Close");
            var notHere = (BrileLinAcq)CogSerializer.LoadObjectFromFile(elsewhere);
            File.Delete(elsewhere);
            Assert.False(notHere.IsDeviceOpened);
            notHere.Dispose();

            var loaded = (BrileLinAcq)CogSerializer.LoadObjectFromFile(file);
            tools.Add(loaded);
            File.Delete(file);
            Assert.True(loaded.m_currentDev.IsDeviceOpened());
            loaded.Run();
            Assert.Equal(CogToolResultConstants.Accept, loaded.LastRunResult);
            Assert.IsType<CogImage8Grey>(loaded.OutputImage);

            var second = NewTool();
            OpenCamera(second, GigE);
            Assert.Same(loaded.m_currentDev, second.m_currentDev);
            BrileLin device = loaded.m_currentDev;
            loaded.Dispose();
            tools.Remove(loaded);
            Assert.True(device.IsDeviceOpened());
            second.Dispose();
            tools.Remove(second);
            Assert.False(device.IsDeviceOpened());
        }
    }
}
