/*
 * Runs the camera library's .NET wrapper through a set of xUnit facts: discovery and per-transport
 * info, GigE address changes, device and camera open states, acquisition, node parameters, feature
 * files, recording, payload inspection, image conversion, bitmaps and callbacks. Most tests open a
 * device through Open, grab through GrabOne, and read frames back through Props and ImageBytes.
 * Every device opened this way is kept in a shared list. Dispose closes and deletes those devices
 * and removes the instance's temporary folder, so the next test starts with no device held open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ObvaRix.Net;
using Xunit;
using static ObvaRix.Net.BrileLinBase;

// The stand-in SDK keeps one state for its cameras, as a real one would: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObvaRixNet.Tests
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Transport bits for the discovery mask. They can be ORed to search several transports at
        /// once, e.g. GigE | Usb3 == 3.
        /// </summary>
        const uint GigE = 1, Usb3 = 2, CL = 4, CXP = 8;
        /// <summary>
        /// Open adds each device here before opening it, so Dispose still closes and deletes it if
        /// the open assertion fails.
        /// </summary>
        readonly List<BrileLin> devices = new List<BrileLin>();
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, which gives each test instance
        /// its own folder for logs and written files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "obvarix-" + Guid.NewGuid().ToString("N"));

        public LibraryTests()
        {
            // The folder must exist before SetSDKLogPath is called, because the Versions test
            // shows that a path to a missing folder is refused.
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Return codes are not checked here. A device that a test has already closed answers
        /// CloseDevice with BRILELIN_E_NOT_OPEN, and the cleanup carries on.
        /// </summary>
        public void Dispose()
        {
            foreach (var dev in devices)
            {
                dev.CloseDevice();
                dev.DeleteDevice();
            }
            // The recursive delete also removes the log, feature files, the recording and the
            // saved bitmap written into the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Discovers devices of the given transport mask and returns the entry at index. Only the
        /// discovery status is asserted.
        /// </summary>
        static BrileLinDevInfo Find(uint mask, int index)
        {
            var list = new BrileLinDevInfoList();
            Assert.Equal(BRILELIN_OK, DiscoveryDevices(mask, ref list));
            return list.astDevInfo[index];
        }

        /// <summary>
        /// The order matters: the info is created into the object, the object is registered for
        /// cleanup, and only then is the device opened.
        /// </summary>
        BrileLin Open(uint mask, int index = 0)
        {
            var dev = new BrileLin();
            var info = Find(mask, index);
            Assert.Equal(BRILELIN_OK, dev.CreateDevice(ref info));
            devices.Add(dev);
            Assert.Equal(BRILELIN_OK, dev.OpenDevice());
            return dev;
        }

        /// <summary>
        /// Starts grabbing only when it is not already running, so it can be called again in a loop
        /// or after StopGrabbing. The caller owns the returned payload and must release it with
        /// FreePayload.
        /// </summary>
        static IntPtr GrabOne(BrileLin dev)
        {
            IntPtr payload = IntPtr.Zero;
            if (!dev.IsGrabbing()) Assert.Equal(BRILELIN_OK, dev.StartGrabbing());
            Assert.Equal(BRILELIN_OK, dev.Grab(ref payload));
            return payload;
        }

        /// <summary>
        /// Keeps only the image part of the payload properties, which is what the tests compare for
        /// width, height and pixel type.
        /// </summary>
        static BrileLinImgProperties Props(IntPtr payload)
        {
            var props = new BrileLinPayloadProperties();
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadGetProperties(payload, ref props));
            return props.stImgProperties;
        }

        /// <summary>
        /// Copies exactly count bytes from the payload's image pointer. The caller supplies the
        /// size it expects, e.g. 640 * 480 for a default Mono8 frame.
        /// </summary>
        static byte[] ImageBytes(IntPtr payload, int count)
        {
            IntPtr data = IntPtr.Zero;
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadGetImageData(payload, ref data));
            var bytes = new byte[count];
            Marshal.Copy(data, bytes, 0, count);
            return bytes;
        }

        [Fact]
        public void Versions_and_log_path()
        {
            Assert.NotEqual(0u, BrileLin.GetSDKVersion());
            Assert.NotEqual(0u, GetDriverVersion());
            // A log path to a folder that does not exist is refused, so the log can only be
            // pointed at an existing folder.
            Assert.Equal(BRILELIN_E_PARAM_INVALID, SetSDKLogPath(Path.Combine(dir, "missing")));
            Assert.Equal(BRILELIN_OK, SetSDKLogPath(dir));
            // This discovery comes after the log path was set, so its line lands in
            // BrileLinSdk.log inside the test folder. A GigE-only search reports one device.
            Find(GigE, 0);
            Assert.Contains("discovered 1 devices", File.ReadAllText(Path.Combine(dir, "BrileLinSdk.log")));
        }

        [Fact]
        public void Discovery_by_mask_and_each_transports_info()
        {
            var list = new BrileLinDevInfoList();
            // A GigE plus USB3 search finds three devices. Entry 0 is the GigE camera and entry 2
            // is a USB3 device that reports the BRILELIN_DEV_LS type. Entry 1 is not inspected.
            Assert.Equal(BRILELIN_OK, DiscoveryDevices(GigE | Usb3, ref list));
            Assert.Equal(3u, list.uCount);
            var gige = new BrileLinGigEInfo();
            Assert.Equal(BRILELIN_OK, GetGigeInfo(list.astDevInfo[0], ref gige));
            Assert.Equal("GE0001", gige.aucSerialNumber);
            var usb = new BrileLinUsb3Info();
            Assert.Equal(BRILELIN_OK, GetUsb3Info(list.astDevInfo[2], ref usb));
            Assert.Equal("LS0003", usb.aucSerialNumber);
            Assert.Equal(BrileLinDevType.BRILELIN_DEV_LS, list.astDevInfo[2].eDevType);
            var cl = new BrileLinCLInfo();
            // CL and CXP devices are reached through their own single-transport discoveries, each
            // taking the first match.
            Assert.Equal(BRILELIN_OK, GetClInfo(Find(CL, 0), ref cl));
            Assert.Equal("CL0004", cl.aucCamSerialNumber);
            Assert.Equal(9600u, cl.uCamBaud);
            var cxp = new BrileLinCXPInfo();
            Assert.Equal(BRILELIN_OK, GetCxpInfo(Find(CXP, 0), ref cxp));
            Assert.Equal((byte)'C', cxp.aucRsvExt[0]);
            // Inside the tuple, DiscoveryDevices runs before list.uCount is read, so Item2 is the
            // count after a search with an empty mask. The status is discarded.
            Assert.Equal(0u, (DiscoveryDevices(0, ref list), list.uCount).Item2);

            // Round-trips the GigE info through its byte form; the serial and the IP must come
            // back unchanged.
            var copy = (BrileLinGigEInfo)ByteToStruct(StructToByte(gige), typeof(BrileLinGigEInfo));
            Assert.Equal(gige.aucSerialNumber, copy.aucSerialNumber);
            Assert.Equal(gige.uDeviceIp, copy.uDeviceIp);
        }

        [Fact]
        public void Info_of_another_transport_is_refused()
        {
            // Each transport-specific getter refuses a device of another transport with
            // BRILELIN_E_PARAM_INVALID instead of filling the struct.
            var gigeDevice = Find(GigE, 0);
            var usb = new BrileLinUsb3Info();
            var cl = new BrileLinCLInfo();
            var cxp = new BrileLinCXPInfo();
            var gige = new BrileLinGigEInfo();
            Assert.Equal(BRILELIN_E_PARAM_INVALID, GetUsb3Info(gigeDevice, ref usb));
            Assert.Equal(BRILELIN_E_PARAM_INVALID, GetClInfo(gigeDevice, ref cl));
            Assert.Equal(BRILELIN_E_PARAM_INVALID, GetCxpInfo(gigeDevice, ref cxp));
            Assert.Equal(BRILELIN_E_PARAM_INVALID, GetGigeInfo(Find(Usb3, 0), ref gige));
        }

        /// <summary>
        /// IPAddress(long) reads the address bytes in memory order. On a little-endian machine the
        /// lowest byte of uDeviceIp therefore becomes the first octet. The status of GetGigeInfo is
        /// ignored.
        /// </summary>
        static string IpOf(BrileLinDevInfo info)
        {
            var gige = new BrileLinGigEInfo();
            GetGigeInfo(info, ref gige);
            return new System.Net.IPAddress(gige.uDeviceIp).ToString();
        }

        [Fact]
        public void Gige_address_changes_by_serial()
        {
            // The starting address is saved so the finally block can put it back for the tests
            // that follow, since the cameras' state is shared across tests.
            string before = IpOf(Find(GigE, 0));
            try
            {
                Assert.Equal(BRILELIN_OK, GigESetDeviceIpEx("GE0001", "169.254.7.7", "255.255.0.0", "169.254.0.1"));
                Assert.Equal("169.254.7.7", IpOf(Find(GigE, 0)));
                // BitConverter builds the uint from bytes 169, 254, 8, 8 in memory order, so IpOf
                // prints 169.254.8.8. In the same layout, mask 0xFFFF has bytes 255, 255, 0, 0,
                // which is 255.255.0.0. The gateway 0 is passed as is.
                uint ip = BitConverter.ToUInt32(new byte[] { 169, 254, 8, 8 }, 0), mask = 0xFFFF;
                Assert.Equal(BRILELIN_OK, GigESetDeviceIp("GE0001", ip, mask, 0));
                Assert.Equal("169.254.8.8", IpOf(Find(GigE, 0)));
                Assert.Equal(BRILELIN_E_MODIFY_IP_ADDRESS_FAILED, GigESetDeviceIpEx("GE0001", "169.254.8.9", "255.0.255.0", ""));
                Assert.Equal(BRILELIN_E_NOT_FOUND, GigESetDeviceIpEx("NOPE", "169.254.8.9", "255.255.0.0", ""));
                // Once the camera is open, changing its address is refused with
                // BRILELIN_E_OCCUPANCY.
                Open(GigE);
                Assert.Equal(BRILELIN_E_OCCUPANCY, GigESetDeviceIpEx("GE0001", "169.254.8.9", "255.255.0.0", ""));
            }
            finally
            {
                // Open devices are closed before the restore, because an opened camera refuses
                // address changes. They stay in the list, so Dispose still deletes them.
                devices.ForEach(d => d.CloseDevice());
                GigESetDeviceIpEx("GE0001", before, "255.255.0.0", "");
            }
        }

        [Fact]
        public void Device_life_cycle_and_wrong_states()
        {
            // This object is not added to the cleanup list; the test deletes it itself. Opening
            // before CreateDevice is refused with BRILELIN_E_INCORRECT_INIT_OBJECT.
            var dev = new BrileLin();
            var info = Find(GigE, 0);
            Assert.Equal(BRILELIN_E_INCORRECT_INIT_OBJECT, dev.OpenDevice());
            Assert.Equal(BRILELIN_OK, dev.CreateDevice(ref info));
            Assert.False(dev.IsDeviceOpened());
            Assert.Equal(BRILELIN_E_NOT_OPEN, dev.CloseDevice());
            Assert.Equal(BRILELIN_OK, dev.OpenDevice());
            Assert.True(dev.IsDeviceOpened());
            Assert.Equal(BRILELIN_E_ALREADY_OPEN, dev.OpenDevice());
            // A second object can be created from the same info, but it cannot open the camera
            // while dev holds it. It is deleted by hand because Open did not register it.
            var other = new BrileLin();
            Assert.Equal(BRILELIN_OK, other.CreateDevice(ref info));
            Assert.Equal(BRILELIN_E_OCCUPANCY, other.OpenDevice());
            Assert.Equal(BRILELIN_OK, other.DeleteDevice());
            // The camera-level open for CL is refused on a GigE device with
            // BRILELIN_E_NOT_SUPPORT.
            Assert.Equal(BRILELIN_E_NOT_SUPPORT, dev.CLOpenCamera());
            Assert.Equal(BRILELIN_OK, dev.CloseDevice());
            Assert.False(dev.IsDeviceOpened());
            Assert.Equal(BRILELIN_OK, dev.DeleteDevice());
            // After DeleteDevice the object is back in its uncreated state, so a second delete
            // gets the same error as opening before create.
            Assert.Equal(BRILELIN_E_INCORRECT_INIT_OBJECT, dev.DeleteDevice());

            // On a CL device, opening the device does not open the camera. Node reads fail with
            // BRILELIN_E_NOT_OPEN until CLOpenCamera succeeds, and then Width reads 1024.
            var cl = Open(CL);
            var width = new BrileLinNodeIntVal();
            Assert.False(cl.CLIsCameraOpened());
            Assert.Equal(BRILELIN_E_NOT_OPEN, cl.GetNodeIntValue("Width", ref width));
            Assert.Equal(BRILELIN_OK, cl.CLOpenCamera());
            Assert.True(cl.CLIsCameraOpened());
            Assert.Equal(BRILELIN_OK, cl.GetNodeIntValue("Width", ref width));
            Assert.Equal(1024, width.llVal);
            Assert.Equal(BRILELIN_OK, cl.CLCloseCamera());
            Assert.False(cl.CLIsCameraOpened());
        }

        [Fact]
        public void Acquisition()
        {
            var dev = Open(GigE);
            // The local starts as ONEBYONE, so reading back LATEST shows that GetGrabStrategy
            // wrote it.
            var strategy = BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_ONEBYONE;
            uint timeout = 0, buffers = 0;
            Assert.Equal(BRILELIN_OK, dev.SetGrabStrategy(BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_LATEST));
            Assert.Equal(BRILELIN_OK, dev.GetGrabStrategy(ref strategy));
            Assert.Equal(BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_LATEST, strategy);
            Assert.Equal(BRILELIN_OK, dev.SetGrabTimeout(2000));
            Assert.Equal(BRILELIN_OK, dev.GetGrabTimeout(ref timeout));
            Assert.Equal(2000u, timeout);
            Assert.Equal(BRILELIN_OK, dev.SetGrabBufferCount(4));
            Assert.Equal(BRILELIN_OK, dev.GetGrabBufferCount(ref buffers));
            Assert.Equal(4u, buffers);

            Assert.False(dev.IsGrabbing());
            Assert.Equal(BRILELIN_OK, dev.StartGrabbing());
            Assert.True(dev.IsGrabbing());
            // Grabbing is already running here, so GrabOne grabs directly each time. The default
            // frame size is 640 x 480.
            IntPtr first = GrabOne(dev), second = GrabOne(dev);
            Assert.True(Props(first).ullWidth == 640 && Props(second).ullHeight == 480);
            var a = new BrileLinPayloadProperties();
            var b = new BrileLinPayloadProperties();
            BrileLin.PayloadGetProperties(first, ref a);
            BrileLin.PayloadGetProperties(second, ref b);
            // Frame IDs grow from one grab to the next.
            Assert.True(b.ullFrameID > a.ullFrameID);
            Assert.Equal(BRILELIN_OK, dev.FreePayload(first));
            Assert.Equal(BRILELIN_OK, dev.FreePayload(second));
            // Both payloads are freed before the buffer is cleared and grabbing stops.
            Assert.Equal(BRILELIN_OK, dev.ClearPayloadBuffer());
            Assert.Equal(BRILELIN_OK, dev.StopGrabbing());
            Assert.False(dev.IsGrabbing());
            IntPtr none = IntPtr.Zero;
            // After StopGrabbing, Grab returns BRILELIN_E_NOT_GRABBING instead of waiting.
            Assert.Equal(BRILELIN_E_NOT_GRABBING, dev.Grab(ref none));
        }

        [Fact]
        public void Software_trigger_gives_a_frame_only_when_sent_and_stop_ends_a_waiting_grab()
        {
            var dev = Open(GigE);
            // The short 300 ms timeout makes the untriggered grab below fail quickly.
            dev.SetGrabTimeout(300);
            Assert.Equal(BRILELIN_OK, dev.SetNodeEnumValueByString("TriggerMode", "On"));
            Assert.Equal(BRILELIN_OK, dev.SetNodeEnumValueByString("TriggerSource", "Software"));
            dev.StartGrabbing();
            IntPtr payload = IntPtr.Zero;
            // With trigger mode on and a software source, no frame arrives until TriggerSoftware
            // is executed.
            Assert.Equal(BRILELIN_E_GRAB_TIMEOUT, dev.Grab(ref payload));
            Assert.Equal(BRILELIN_OK, dev.SetNodeCommandValue("TriggerSoftware"));
            Assert.Equal(BRILELIN_OK, dev.Grab(ref payload));
            dev.FreePayload(payload);

            // With the source set to Line1, the software command produces no frame, so the grab
            // times out again. These setup calls are not asserted.
            dev.SetNodeEnumValueByString("TriggerSource", "Line1");
            dev.SetNodeCommandValue("TriggerSoftware");
            Assert.Equal(BRILELIN_E_GRAB_TIMEOUT, dev.Grab(ref payload));

            // The 20 s timeout keeps the grab blocked on the other thread. StopGrabbing after 200
            // ms must wake it with BRILELIN_E_GRAB_INTERRUPTED. Join(2000) is far shorter than the
            // timeout, so it proves that the stop, not the timeout, ended the wait.
            dev.SetGrabTimeout(20000);
            uint waited = 0;
            // The lambda writes waited on the grabber thread. It is read only after Join returns.
            var grabber = new Thread(() => waited = dev.Grab(ref payload));
            grabber.Start();
            Thread.Sleep(200);
            Assert.Equal(BRILELIN_OK, dev.StopGrabbing());
            Assert.True(grabber.Join(2000));
            Assert.Equal(BRILELIN_E_GRAB_INTERRUPTED, waited);
        }

        [Fact]
        public void Camera_parameters_of_each_type_and_tree()
        {
            var dev = Open(GigE);
            var i = new BrileLinNodeIntVal();
            // At full width 640, an OffsetX of 64 is rejected, and a width of 321 is rejected
            // while 320 is accepted. After Width is 320, OffsetX 64 fits, and the width maximum
            // drops to 640 - 64 = 576, so 640 is refused.
            Assert.Equal(BRILELIN_E_NODE_VALUE, dev.SetNodeIntValue("OffsetX", 64));
            Assert.Equal(BRILELIN_E_NODE_VALUE, dev.SetNodeIntValue("Width", 321));
            Assert.Equal(BRILELIN_OK, dev.SetNodeIntValue("Width", 320));
            Assert.Equal(BRILELIN_OK, dev.SetNodeIntValue("OffsetX", 64));
            Assert.Equal(BRILELIN_OK, dev.GetNodeIntValue("Width", ref i));
            Assert.Equal(320, i.llVal);
            Assert.Equal(640 - 64, i.llMax);
            Assert.Equal(BRILELIN_E_NODE_VALUE, dev.SetNodeIntValue("Width", 640));

            var f = new BrileLinNodeFloatVal();
            // The float exposure round-trips exactly. A gain of 99 is rejected with
            // BRILELIN_E_NODE_VALUE.
            Assert.Equal(BRILELIN_OK, dev.SetNodeFloatValue("ExposureTime", 2500.5));
            Assert.Equal(BRILELIN_OK, dev.GetNodeFloatValue("ExposureTime", ref f));
            Assert.Equal(2500.5, f.dVal);
            Assert.Equal(BRILELIN_E_NODE_VALUE, dev.SetNodeFloatValue("Gain", 99));
            bool reverse = false;
            Assert.Equal(BRILELIN_OK, dev.SetNodeBoolValue("ReverseX", true));
            Assert.Equal(BRILELIN_OK, dev.GetNodeBoolValue("ReverseX", ref reverse));
            Assert.True(reverse);
            var s = new BrileLinNodeStringVal();
            Assert.Equal(BRILELIN_OK, dev.SetNodeStringValue("DeviceUserID", "left"));
            Assert.Equal(BRILELIN_OK, dev.GetNodeStringValue("DeviceUserID", ref s));
            Assert.Equal("left", s.acVal);
            var e = new BrileLinNodeEnumVal();
            // The enum is set by the numeric pixel-type value and read back with its item list:
            // two items, Mono8 first. By string, Mono8 is accepted and RGB8, which is not an item,
            // is refused.
            Assert.Equal(BRILELIN_OK, dev.SetNodeEnumValue("PixelFormat", (long)BrileLinPixelType.BRILELIN_PIXEL_Mono12));
            Assert.Equal(BRILELIN_OK, dev.GetNodeEnumValue("PixelFormat", ref e));
            Assert.Equal((long)BrileLinPixelType.BRILELIN_PIXEL_Mono12, e.llVal);
            Assert.Equal(2u, e.uItemCount);
            Assert.Equal("Mono8", e.astItems[0].acDesc);
            Assert.Equal(BRILELIN_OK, dev.SetNodeEnumValueByString("PixelFormat", "Mono8"));
            Assert.Equal(BRILELIN_E_NODE_VALUE, dev.SetNodeEnumValueByString("PixelFormat", "RGB8"));
            Assert.Equal(BRILELIN_OK, dev.SetNodeCommandValue("TriggerSoftware"));

            // Each local starts as UNKNOWN, so every assertion shows that the getter wrote a
            // value.
            var type = BrileLinNodeType.BRILELIN_NODE_UNKNOWN;
            var ns = BrileLinNodeNamespace.BRILELIN_NODE_NAMESPACE_UNKNOWN;
            var vis = BrileLinNodeVisibility.BRILELIN_NODE_VISIBILITY_UNKNOWN;
            var access = BrileLinNodeAccessMode.BRILELIN_NODE_ACCESSMODE_UNKNOWN;
            Assert.Equal(BRILELIN_OK, dev.GetNodeType("Gain", ref type));
            Assert.Equal(BrileLinNodeType.BRILELIN_NODE_FLOAT, type);
            Assert.Equal(BRILELIN_OK, dev.GetNodeNamespace("Gain", ref ns));
            Assert.Equal(BrileLinNodeNamespace.BRILELIN_NODE_NAMESPACE_STANDARD, ns);
            Assert.Equal(BRILELIN_OK, dev.GetNodeVisibility("ReverseX", ref vis));
            Assert.Equal(BrileLinNodeVisibility.BRILELIN_NODE_VISIBILITY_EXPERT, vis);
            Assert.Equal(BRILELIN_OK, dev.GetNodeAccessMode("ResultingFrameRate", ref access));
            Assert.Equal(BrileLinNodeAccessMode.BRILELIN_NODE_ACCESSMODE_RO, access);

            // The Ex calls address another XML tree. In the DS tree, StreamID reads
            // "GE0001-Stream0" and refuses writes. CAMERA can be named explicitly, and on this
            // GigE device CARD is refused with BRILELIN_E_NODE_XML_TYPE.
            var xml = BrileLinXmlType.BRILELIN_XML_DS;
            Assert.Equal(BRILELIN_OK, dev.GetNodeStringValueEx(xml, "StreamID", ref s));
            Assert.Equal("GE0001-Stream0", s.acVal);
            Assert.Equal(BRILELIN_E_NODE_WRITE_FORBIDDEN, dev.SetNodeStringValueEx(xml, "StreamID", "x"));
            Assert.Equal(BRILELIN_OK, dev.GetNodeTypeEx(xml, "StreamDeliveredFrameCount", ref type));
            Assert.Equal(BrileLinNodeType.BRILELIN_NODE_INT, type);
            Assert.Equal(BRILELIN_OK, dev.SetNodeIntValueEx(BrileLinXmlType.BRILELIN_XML_CAMERA, "Height", 240));
            Assert.Equal(BRILELIN_E_NODE_XML_TYPE, dev.GetNodeIntValueEx(BrileLinXmlType.BRILELIN_XML_CARD, "Width", ref i));
        }

        [Fact]
        public void Node_names_types_and_access_are_checked()
        {
            var dev = Open(GigE);
            var i = new BrileLinNodeIntVal();
            var f = new BrileLinNodeFloatVal();
            // Errors are reported in three ways: an unknown name, a getter of the wrong type (Gain
            // is a float node), and a write to the read-only frame rate.
            Assert.Equal(BRILELIN_E_NODE_NAME_INVALID, dev.GetNodeIntValue("Nope", ref i));
            Assert.Equal(BRILELIN_E_NODE_TYPE_UNMATCH, dev.GetNodeIntValue("Gain", ref i));
            Assert.Equal(BRILELIN_E_NODE_WRITE_FORBIDDEN, dev.SetNodeFloatValue("ResultingFrameRate", 5));
            // While grabbing, Width refuses writes but ExposureTime still accepts them.
            dev.StartGrabbing();
            Assert.Equal(BRILELIN_E_NODE_WRITE_FORBIDDEN, dev.SetNodeIntValue("Width", 320));
            Assert.Equal(BRILELIN_OK, dev.SetNodeFloatValue("ExposureTime", 1000));
            dev.StopGrabbing();
            Assert.Equal(BRILELIN_OK, dev.GetNodeFloatValue("ResultingFrameRate", ref f));
            // The expected rate is 1e6 / 9600, about 104.166667, compared to six decimal places.
            Assert.Equal(1e6 / (480 * 20), f.dVal, 6);
        }

        [Fact]
        public void GetNodes_counts_then_fills()
        {
            var dev = Open(GigE);
            // GetNodes works in two calls. With a null array it reports the count of 15; the
            // caller then allocates that many entries and calls again to fill them.
            BrileLinNode[] nodes = null;
            uint count = 0;
            Assert.Equal(BRILELIN_OK, dev.GetNodes(ref nodes, ref count));
            Assert.Equal(15u, count);
            nodes = new BrileLinNode[count];
            Assert.Equal(BRILELIN_OK, dev.GetNodes(ref nodes, ref count));
            Assert.Equal("Width", nodes[0].acName);
            Assert.Equal(BrileLinNodeAccessMode.BRILELIN_NODE_ACCESSMODE_WO, nodes[11].eAccessMode);

            BrileLinNode[] ds = null;
            uint dsCount = 0;
            // The DS tree has two nodes. The CARD tree is not available on a GigE device.
            Assert.Equal(BRILELIN_OK, dev.GetNodesEx(BrileLinXmlType.BRILELIN_XML_DS, ref ds, ref dsCount));
            Assert.Equal(2u, dsCount);
            Assert.Equal(BRILELIN_E_NODE_XML_TYPE, dev.GetNodesEx(BrileLinXmlType.BRILELIN_XML_CARD, ref ds, ref dsCount));
            // An array of three with count 3 is accepted, and the count stays 3.
            nodes = new BrileLinNode[3];
            count = 3;
            Assert.Equal(BRILELIN_OK, dev.GetNodes(ref nodes, ref count));
            Assert.Equal(3u, count);
        }

        [Fact]
        public void Features_save_and_load()
        {
            var dev = Open(GigE);
            string file = Path.Combine(dir, "features.txt");
            // The saved state is Width 320, OffsetX 160 and TriggerMode On.
            dev.SetNodeIntValue("Width", 320);
            dev.SetNodeIntValue("OffsetX", 160);
            dev.SetNodeEnumValueByString("TriggerMode", "On");
            Assert.Equal(BRILELIN_OK, dev.FeatureSave(file));
            // OffsetX is reset before Width. Otherwise Width 640 with offset 160 would exceed the
            // 640 limit and be rejected, as in the parameter test.
            dev.SetNodeIntValue("OffsetX", 0);
            dev.SetNodeIntValue("Width", 640);
            dev.SetNodeEnumValueByString("TriggerMode", "Off");
            Assert.Equal(BRILELIN_OK, dev.FeatureLoad(file));
            var i = new BrileLinNodeIntVal();
            var e = new BrileLinNodeEnumVal();
            dev.GetNodeIntValue("Width", ref i);
            Assert.Equal(320, i.llVal);
            dev.GetNodeIntValue("OffsetX", ref i);
            Assert.Equal(160, i.llVal);
            dev.GetNodeEnumValue("TriggerMode", ref e);
            // After the load, TriggerMode reads back as value 1, the state saved as On.
            Assert.Equal(1, e.llVal);
            // Loading a file that does not exist fails with BRILELIN_E_FILE_OPEN_FAILED.
            Assert.Equal(BRILELIN_E_FILE_OPEN_FAILED, dev.FeatureLoad(Path.Combine(dir, "missing.txt")));

            // The CXP device has a CARD tree. Its saved file holds one name=value line, and the
            // GigE device refuses the same tree.
            var cxp = Open(CXP);
            string card = Path.Combine(dir, "card.txt");
            cxp.SetNodeEnumValueByStringEx(BrileLinXmlType.BRILELIN_XML_CARD, "DeviceTapGeometry", "Geometry_1X2_1Y");
            Assert.Equal(BRILELIN_OK, cxp.FeatureSaveEx(BrileLinXmlType.BRILELIN_XML_CARD, card));
            Assert.Equal("DeviceTapGeometry=Geometry_1X2_1Y", File.ReadAllText(card).Trim());
            Assert.Equal(BRILELIN_OK, cxp.FeatureLoadEx(BrileLinXmlType.BRILELIN_XML_CARD, card));
            Assert.Equal(BRILELIN_E_NODE_XML_TYPE, dev.FeatureSaveEx(BrileLinXmlType.BRILELIN_XML_CARD, card));
        }

        [Fact]
        public void Record_frames_to_a_file()
        {
            var dev = Open(GigE);
            string file = Path.Combine(dir, "rec.avi");
            // Describes Mono8 frames of 640 x 480 at 25 fps written as AVI.
            var info = new BrileLinRecordInfo
            {
                ePixelType = BrileLinPixelType.BRILELIN_PIXEL_Mono8, uWidth = 640, uHeight = 480, fFrameRate = 25,
                uQuality = 90, uFormatType = BrileLinRecordFormatType.BRILELIN_RECORD_FORMAT_AVI, pcFilePath = file
            };
            var bad = info;
            bad.pcFilePath = Path.Combine(dir, "no", "rec.avi");
            // A target inside a missing folder is refused before any recording starts.
            Assert.Equal(BRILELIN_E_FILE_OPEN_FAILED, dev.StartRecord(bad));
            Assert.Equal(BRILELIN_OK, dev.StartRecord(info));
            // On the first pass GrabOne starts grabbing. Each payload is given to the recorder and
            // then released.
            for (int n = 0; n < 2; n++)
            {
                IntPtr payload = GrabOne(dev);
                Assert.Equal(BRILELIN_OK, dev.InputOneFrame(payload));
                dev.FreePayload(payload);
            }
            Assert.Equal(BRILELIN_OK, dev.StopRecord());
            byte[] bytes = File.ReadAllBytes(file);
            // The expected length is a 24-byte header plus, for each frame, 12 bytes and 640 * 480
            // pixel bytes: 24 + 2 * 307212 = 614448. The int at offset 20 holds the frame count,
            // 2.
            Assert.Equal(24 + 2 * (12 + 640 * 480), bytes.Length);
            Assert.Equal(2, BitConverter.ToInt32(bytes, 20));
        }

        [Fact]
        public void Transfer_statistics_count_delivered_frames()
        {
            // Two delivered Mono8 frames count as 2 frames and 2 * 640 * 480 = 614400 bytes
            // received.
            var dev = Open(GigE);
            dev.FreePayload(GrabOne(dev));
            dev.FreePayload(GrabOne(dev));
            var stats = new BrileLinNetTransInfo();
            Assert.Equal(BRILELIN_OK, dev.GetNetTransInfo(ref stats));
            Assert.Equal(2ul, stats.ullNetRecvFrameCount);
            Assert.Equal(2ul * 640 * 480, stats.ullReceiveDataSize);
        }

        [Fact]
        public void Payload_properties_data_and_chunks_follow_the_camera()
        {
            var dev = Open(GigE);
            dev.SetNodeFloatValue("ExposureTime", 2500);
            IntPtr dim = GrabOne(dev);
            // Grabbing is stopped, so the next GrabOne starts it again and returns a frame taken
            // after the exposure change. The dim payload stays held across the stop and is read
            // later.
            dev.StopGrabbing();
            dev.SetNodeFloatValue("ExposureTime", 5000);
            IntPtr bright = GrabOne(dev);

            var props = new BrileLinPayloadProperties();
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadGetProperties(bright, ref props));
            Assert.True(props.bIsComplete);
            Assert.Equal(BrileLinPayloadMode.BRILELIN_PAYLOAD_MODE_2D, props.ePayloadMode);
            Assert.Equal(BrileLinPixelType.BRILELIN_PIXEL_Mono8, props.stImgProperties.ePixelType);
            Assert.Equal(640ul, props.stImgProperties.ullWidth);
            // The extended properties agree with the basic ones: exposure 5000, height 480 and the
            // same frame ID.
            var ex = new BrileLinPayloadPropertiesEx();
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadGetPropertiesEx(bright, ref ex));
            Assert.Equal(5000f, ex.fExposure);
            Assert.Equal(480ul, ex.ullHeight);
            Assert.Equal(props.ullFrameID, ex.ullFrameID);

            byte[] a = ImageBytes(dim, 640 * 480), b = ImageBytes(bright, 640 * 480);
            double sumA = 0, sumB = 0;
            for (int n = 0; n < a.Length; n++) { sumA += a[n]; sumB += b[n]; }
            // Doubling the exposure from 2500 to 5000 roughly doubles the summed pixel values,
            // giving a ratio between 1.9 and 2.1.
            Assert.InRange(sumB / sumA, 1.9, 2.1);

            var chunks = new BrileLinChunkDataList();
            // The bright frame has two chunks. The first chunk's data starts with the 64-bit frame
            // ID.
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadGetChunkList(bright, ref chunks));
            Assert.Equal(2u, chunks.uCount);
            Assert.Equal((long)props.ullFrameID, Marshal.ReadInt64(chunks.astChunkData[0].pvData));
            dev.FreePayload(dim);
            dev.FreePayload(bright);
        }

        [Fact]
        public void Convert_a_payloads_image()
        {
            // A 16 x 16 BayerRG8 frame gives one raw byte per pixel, 256 in all.
            var dev = Open(Usb3);
            dev.SetNodeIntValue("Width", 16);
            dev.SetNodeIntValue("Height", 16);
            dev.SetNodeEnumValueByString("PixelFormat", "BayerRG8");
            IntPtr payload = GrabOne(dev);
            var props = Props(payload);
            IntPtr data = IntPtr.Zero;
            BrileLin.PayloadGetImageData(payload, ref data);
            byte[] raw = ImageBytes(payload, 256);

            // Converting to RGB8 needs 16 * 16 * 3 = 768 bytes, and to Mono8 needs 256.
            Assert.Equal(16 * 16 * 3, BrileLin.PayloadGetConvertImageSize(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_RGB8));
            Assert.Equal(16 * 16, BrileLin.PayloadGetConvertImageSizeEx(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_Mono8));
            long size = 16 * 16 * 3;
            IntPtr rgb = Marshal.AllocHGlobal((int)size);
            // size goes in as the buffer length, exactly 768 here.
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadConvertImage(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_RGB8, true, rgb, ref size));
            // the pixel at (1, 1) is the blue of its cell; (0, 0) is red; (1, 0) green
            Assert.Equal(new[] { raw[0], raw[1], raw[17] }, new[] { Marshal.ReadByte(rgb, 3), Marshal.ReadByte(rgb, 4), Marshal.ReadByte(rgb, 5) });
            Marshal.FreeHGlobal(rgb);
            // 10 bytes is far below the 768 that a 16 x 16 BGR8 image needs, so the call fails
            // with BRILELIN_E_INSUFFICIENT_MEMORY_LENGTH.
            size = 10;
            Assert.Equal(BRILELIN_E_INSUFFICIENT_MEMORY_LENGTH, BrileLin.PayloadConvertImageEx(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_BGR8, true, 1, rgb, ref size));

            // The ManualFree variant allocates the output itself, and the caller releases it with
            // FreeData. In BGR8, byte 0 is pixel (0,0)'s blue, taken from raw[17] at (1,1).
            IntPtr bgr = BrileLin.PayloadConvertImageManualFree(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_BGR8, true);
            Assert.NotEqual(IntPtr.Zero, bgr);
            Assert.Equal(raw[17], Marshal.ReadByte(bgr, 0));
            BrileLin.FreeData(bgr);
            // With the extra argument 1, pixel (0,0)'s green is the integer mean of the greens at
            // (1,0) and (0,1): (raw[1] + raw[16]) / 2.
            IntPtr averaged = BrileLin.PayloadConvertImageManualFree(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_RGB8, true, 1);
            Assert.Equal((byte)((raw[1] + raw[16]) / 2), Marshal.ReadByte(averaged, 1));
            BrileLin.FreeData(averaged);
            // Mono16 is not a target for this conversion, and the call returns IntPtr.Zero.
            Assert.Equal(IntPtr.Zero, BrileLin.PayloadConvertImageManualFree(ref props, data, BrileLinPixelType.BRILELIN_PIXEL_Mono16, true));
            dev.FreePayload(payload);
        }

        [Fact]
        public void Payload_to_bitmap_grey_for_mono_and_24_bit_for_colour()
        {
            // widths whose rows do not fill the bitmap's stride, a multiple of four bytes
            var mono = Open(GigE);
            // The source row is 638 bytes, while the 8-bit bitmap's rows take 640 bytes. The check
            // therefore indexes raw by 638 per row, e.g. pixel (7, 5) is raw[3197].
            mono.SetNodeIntValue("Width", 638);
            IntPtr payload = GrabOne(mono);
            byte[] raw = ImageBytes(payload, 638 * 480);
            Bitmap grey = null;
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadToBitmap(payload, ref grey));
            Assert.Equal(PixelFormat.Format8bppIndexed, grey.PixelFormat);
            // The 8-bit bitmap's palette maps index 200 to grey (200, 200, 200). That is why the
            // red component of a pixel equals its raw byte.
            Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), grey.Palette.Entries[200].ToArgb());
            Assert.Equal(raw[5 * 638 + 7], grey.GetPixel(7, 5).R);
            mono.FreePayload(payload);

            // The USB3 frame here is 798 x 600 in RGB8, so each row is 2394 bytes, while the
            // 24-bit bitmap stride is 2396.
            var colour = Open(Usb3);
            colour.SetNodeIntValue("Width", 798);
            payload = GrabOne(colour);
            Bitmap rgb = null;
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadToBitmap(payload, ref rgb));
            Assert.Equal(PixelFormat.Format24bppRgb, rgb.PixelFormat);
            Assert.Equal(new Size(798, 600), rgb.Size);
            raw = ImageBytes(payload, 798 * 600 * 3); // RGB8
            Color pixel = rgb.GetPixel(700, 500);
            // Offset of pixel (700, 500) in the packed data: (500 * 798 + 700) * 3 = 1199100.
            // GetPixel returns channels by name, so R, G and B are compared directly with the
            // three raw bytes.
            int at = (500 * 798 + 700) * 3;
            Assert.Equal(new[] { raw[at], raw[at + 1], raw[at + 2] }, new[] { pixel.R, pixel.G, pixel.B });
            colour.FreePayload(payload);
        }

        [Fact]
        public void Save_a_raw_image()
        {
            var dev = Open(GigE);
            dev.SetNodeIntValue("Width", 40);
            dev.SetNodeIntValue("Height", 30);
            IntPtr payload = GrabOne(dev);
            IntPtr data = IntPtr.Zero;
            BrileLin.PayloadGetImageData(payload, ref data);
            byte[] raw = ImageBytes(payload, 40 * 30);
            string file = Path.Combine(dir, "frame.bmp");
            // PayloadSaveImage takes the raw image pointer plus format and size rather than the
            // payload. Here that is 40 x 30 Mono8.
            Assert.Equal(BRILELIN_OK, BrileLin.PayloadSaveImage(file, BrileLinPixelType.BRILELIN_PIXEL_Mono8, data, 40, 30));
            using (var saved = new Bitmap(file))
            {
                Assert.Equal(new Size(40, 30), saved.Size);
                // The bottom-right pixel (39, 29) comes from raw[29 * 40 + 39] = raw[1199].
                Assert.Equal(raw[29 * 40 + 39], saved.GetPixel(39, 29).G);
            }
            // Saving into a folder that does not exist fails with BRILELIN_E_IMAGE_SAVE_FAILED.
            Assert.Equal(BRILELIN_E_IMAGE_SAVE_FAILED, BrileLin.PayloadSaveImage(Path.Combine(dir, "no", "x.bmp"), BrileLinPixelType.BRILELIN_PIXEL_Mono8, data, 40, 30));
            dev.FreePayload(payload);
        }

        [Fact]
        public void Payload_and_frame_skip_callbacks()
        {
            var dev = Open(GigE);
            // A 16-line height keeps frames small, so several arrive within 300 ms.
            dev.SetNodeIntValue("Height", 16);
            var ids = new List<ulong>();
            // The callback adds under a lock because the test thread reads the same list after
            // stopping.
            fnOnPayloadDelegate onPayload = (p, user) =>
            {
                var props = new BrileLinPayloadProperties();
                BrileLin.PayloadGetProperties(p, ref props);
                lock (ids) ids.Add(props.ullFrameID);
            };
            Assert.Equal(BRILELIN_OK, dev.RegisterPayloadCallback(onPayload, IntPtr.Zero, true));
            dev.StartGrabbing();
            Thread.Sleep(300);
            dev.StopGrabbing();
            lock (ids)
            {
                // At least three frames arrive, and the first two IDs are consecutive.
                Assert.True(ids.Count >= 3, "frames: " + ids.Count);
                Assert.Equal(ids[0] + 1, ids[1]);
            }

            int skipped = 0;
            // Interlocked keeps the skip counter correct if events arrive while the test thread
            // reads it.
            fnOnEventDelegate onEvent = (ref BrileLinEvent evt, IntPtr user) =>
            {
                if (evt.ullId == BRILELIN_EVENT_FRAME_SKIP) Interlocked.Increment(ref skipped);
            };
            // Passing null removes the payload callback, so the following frame comes through
            // Grab.
            Assert.Equal(BRILELIN_OK, dev.RegisterPayloadCallback(null, IntPtr.Zero, false));
            Assert.Equal(BRILELIN_OK, dev.RegisterEventCallback(onEvent, IntPtr.Zero));
            // The buffer count is set while grabbing is stopped, before GrabOne starts it again.
            // With one buffer held by the test, the frames that follow are reported through
            // BRILELIN_EVENT_FRAME_SKIP.
            dev.SetGrabBufferCount(1);
            IntPtr held = GrabOne(dev);
            Thread.Sleep(200);
            Assert.True(skipped > 0);
            dev.FreePayload(held);
            dev.StopGrabbing();
            // Both delegates stay reachable until grabbing has stopped and all callback-driven
            // assertions are done, so the garbage collector cannot reclaim them while they are
            // still registered.
            GC.KeepAlive(onPayload);
            GC.KeepAlive(onEvent);
        }
    }
}
