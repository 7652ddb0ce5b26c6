/*
 * Wraps one GigE or USB3 camera as a VisionPro tool that grabs a frame on each run and publishes
 * it as the tool's input and output image. Cameras are found with DiscoveryDevices, opened by list
 * index with OpenDevice, and released with CloseDevice, so discovery must come first. Open handles
 * live in static maps keyed by serial number, shared by every tool instance, with a count of the
 * tools using each one. Each run writes exposure and gain, grabs a payload under a shared lock,
 * converts it to an 8-bit mono or 24-bit colour bitmap, and wraps that in a Cognex image. Property
 * setters only store values and raise change flags; the Set and Get methods move values to and
 * from the camera.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Implementation;

using ObvaRix.Net;

namespace BrileLinAcqTool
{
    /// <summary>
    /// Grabs images from a camera through the BrileLin SDK and exposes them on the OutputImage
    /// terminal; camera state lives partly in serialized fields and partly in static handle maps.
    /// </summary>
    [Serializable()]
    [DesignerCategory("")]
    [CogDefaultToolOutputTerminalAttribute(0, "OutputImage", "OutputImage")]
    [Editor(typeof(SciToolEditV2), typeof(Control))]
    public class BrileLinAcq : CogToolBase
    {
        /// <summary>
        /// Last grabbed image before any copy; it is the sub-record of the current record.
        /// </summary>
        [CogSerializationOptions(CogSerializationOptionsConstants.InputImages)]
        ICogImage m_InputImage; ///< 输入图像 / Input image
        /// <summary>
        /// Image handed to downstream tools; either the same object as m_InputImage or a copy of
        /// it, depending on CopyTwice.
        /// </summary>
        [CogSerializationOptions(CogSerializationOptionsConstants.OutputImages)]
        ICogImage m_OutputImage; ///< 输出图像 / Output image

        /// <summary>
        /// Result of the last DiscoveryDevices call; OpenDevice indexes it with m_currentCamIndex,
        /// so it must be filled before a device is opened.
        /// </summary>
        [NonSerialized()] public BrileLinBase.BrileLinDevInfoList m_stDevList; ///< 设备信息列表 / Device information list
        public bool m_bDeviceReady; ///< 设备是否就绪 / Whether device is ready
        public bool m_bStartGrabbing; ///< 是否开始采集 / Whether acquisition has started
        /// <summary>
        /// Index into both m_devnamelist and m_stDevList; DiscoveryDevices resets it to 0 when the
        /// earlier selection is not found again.
        /// </summary>
        public int m_currentCamIndex; ///< 当前相机索引 / Current camera index
        public List<String> m_devnamelist = new List<String>(); ///< 设备名称列表 / Device name list
        /// <summary>
        /// Starts as a handle that is not yet opened; OpenDevice either creates a device on it or
        /// swaps it for the handle another tool already registered for the same serial.
        /// </summary>
        public BrileLin m_currentDev = new BrileLin(); ///< 当前设备 / Current device
        public Thread m_thread; ///< 线程 / Thread
        /// <summary>
        /// Change flags passed to OnChanged, each one bit above the one it is shifted from; for
        /// example SfOutputImage is 32, SfWidth 64, SfHeight 128 and SfExposuTime 128 &lt;&lt; 2 =
        /// 512.
        /// </summary>
        private const long Sf0 = 32L;
        public const long SfOutputImage = Sf0;
        public const long SfWidth = SfOutputImage << 1;
        public const long SfHeight = SfWidth << 1;
        public const long SfGain = SfHeight << 32;
        public const long SfExposuTime = SfHeight << 2;
        public const long Sffps = SfExposuTime << 1;
        public const long SfCamName = Sffps << 1;
        public const long SfSN = SfCamName << 1;
        public const long SfTriggerSelector = SfSN << 1;
        public const long SfTriggerSource = SfTriggerSelector << 1;
        public const long SfTriggerMode = SfTriggerSource << 1;
        public const long SfIsDeviceOpened = SfTriggerMode << 1;
        public const long SfOffsetX = SfIsDeviceOpened << 1;
        public const long SfOffsetY = SfOffsetX << 1;
        public const long SfTimeout = SfOffsetY << 1;
        public const long SfInputImage = SfTimeout << 1;
        protected const long SfNextSf = SfInputImage << 1;

        /// <summary>
        /// Set by GetConvertedInfo from the pixel format of the last payload; InternalRun reads it
        /// to choose between a grey and a planar colour image.
        /// </summary>
        public bool m_ismono; ///< 是否单色 / Whether monochrome
        /// <summary>
        /// Range of one camera parameter as read from the camera; max and min are cast to uint, so
        /// a float limit such as 23.9 is kept as 23.
        /// </summary>
        public struct ParamInfo
        {
            public uint max;
            public uint min;
            public float step;
        };

        /// <summary>
        /// Filled by the Get methods below and not serialized, so after loading they stay zero
        /// until OpenDevice reads them again.
        /// </summary>
        [NonSerialized()]
        public ParamInfo mp_width; ///< 宽度参数 / Width parameter
        [NonSerialized()]
        public ParamInfo mp_height; ///< 高度参数 / Height parameter
        [NonSerialized()]
        public ParamInfo mp_exposuretime; ///< 曝光时间参数 / Exposure time parameter
        [NonSerialized()]
        public ParamInfo mp_gain; ///< 增益参数 / Gain parameter
        [NonSerialized()]
        public ParamInfo mp_offsetx; ///< X偏移参数 / X offset parameter
        [NonSerialized()]
        public ParamInfo mp_offsety; ///< Y偏移参数 / Y offset parameter
        /// <summary>
        /// Checked by InternalRun and CloseDevice; only the IsDeviceOpened setter and the
        /// deserializing constructor change it.
        /// </summary>
        private bool m_bDeviceOpened; ///< 设备是否已打开 / Whether device is opened
        private long m_width; ///< 宽度 / Width
        private long m_height; ///< 高度 / Height
        private long m_offsetx; ///< X偏移 / X offset
        private long m_offsety; ///< Y偏移 / Y offset

        /// <summary>
        /// Bitmap of the latest converted frame; GetConvertedInfo disposes the old one before
        /// storing a new one.
        /// </summary>
        public Bitmap m_bitimage; ///< 位图图像 / Bitmap image

        private string m_TriggerSelector; ///< 触发选择器 / Trigger selector
        private string m_TriggerSource; ///< 触发源 / Trigger source
        private int m_TriggerMode; ///< 触发模式 / Trigger mode
        /// <summary>
        /// Descriptions of every TriggerSelector entry, rebuilt by GetTriggerSelector.
        /// </summary>
        public List<String> m_trisellist = new List<String>(); ///< 触发选择器列表 / Trigger selector list
        public List<String> m_trisourcelist = new List<String>(); ///< 触发源列表 / Trigger source list
        private string m_CamName; ///< 相机名称 / Camera name
        private string m_sn = ""; ///< 序列号 / Serial number
        private float m_fps; ///< 帧率 / Frame rate
        private float m_currenExposureTime; ///< 当前曝光时间 / Current exposure time
        private float m_currenGain; ///< 当前增益 / Current gain
        private uint m_timeout; ///< 超时时间 / Timeout
        /// <summary>
        /// When true, InternalRun gives OutputImage its own copy of the pixels instead of the same
        /// image object as InputImage.
        /// </summary>
        private bool _CopyTwice;
        /// <summary>
        /// One lock for all instances, so runs and closes of different tools never drive the SDK at
        /// the same time.
        /// </summary>
        private static readonly object cameraLock = new object();
        /// <summary>
        /// Camera handles are static and keyed by serial number, so every tool instance that opens
        /// the same camera shares one BrileLin object instead of opening the device twice.
        /// </summary>
        private static readonly Dictionary<string, BrileLin> m_handlemap = new Dictionary<string, BrileLin>();
        /// <summary>
        /// Number of tool instances holding each serial's handle; CloseDevice only closes the
        /// device when the count falls from 1.
        /// </summary>
        private static readonly Dictionary<string, int> m_cntmap = new Dictionary<string, int>();
        /// <summary>
        /// When false, every InternalRun starts acquisition for a single shot and EndSingleShot
        /// stops it again; when true, acquisition is left running between runs.
        /// </summary>
        public bool run_grabing; ///< 是否运行采集 / Whether running acquisition
        public BrileLinAcq()
        {
        }

        ~BrileLinAcq()
        {
        }
        /// <summary>
        /// A tool that never opened a camera keeps the empty serial it was built with and skips the
        /// stop and close, so it does not touch another tool's handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_sn != null && m_sn != "")
            {
                StopGrab();
                CloseDevice();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Copies only the output image reference and the CopyTwice flag; the copy has no serial or
        /// open device, so it shares nothing with the static handle maps.
        /// </summary>
        public BrileLinAcq(BrileLinAcq otherTool) :
            base(otherTool)
        {
            if (otherTool.m_OutputImage != null)
                m_OutputImage = otherTool.m_OutputImage;

            _CopyTwice = otherTool.CopyTwice;
        }

        /// <summary>
        /// Runs when a saved tool is loaded; after the base constructor, a tool saved with an
        /// opened camera finds that camera again by serial number and either shares an existing
        /// handle or opens a new one.
        /// </summary>
        private BrileLinAcq(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (m_sn == null)
            {
                m_bDeviceOpened = false;
                return;
            }

            // A tool saved with no open device is loaded without touching any camera.
            if (!m_bDeviceOpened) return;

            BrileLinBase.BrileLinDevInfoList stDevList = new BrileLinBase.BrileLinDevInfoList();

            // A fresh local list is used, so m_stDevList stays empty and OpenDevice cannot be
            // called until DiscoveryDevices runs.
            BrileLinBase.DiscoveryDevices(3, ref stDevList);
            for (int i = 0; i < stDevList.uCount; i++)
            {
                BrileLinBase.BrileLinDevInfo stDevInfo = stDevList.astDevInfo[i];
                BrileLinBase.BrileLinTLType eTLType = stDevInfo.eTLType;
                string sn = "";
                if (eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_GIGE)
                {
                    sn = ((BrileLinBase.BrileLinGigEInfo)BrileLinBase.ByteToStruct(stDevInfo.unDevInfo.stGigEInfo, typeof(BrileLinBase.BrileLinGigEInfo))).aucSerialNumber;
                }
                if (eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_USB3)
                {
                    sn = ((BrileLinBase.BrileLinUsb3Info)BrileLinBase.ByteToStruct(stDevInfo.unDevInfo.stUsb3Info, typeof(BrileLinBase.BrileLinUsb3Info))).aucSerialNumber;
                }
                // Any transport other than GigE or USB3 leaves sn empty, so it never matches a set
                // serial.
                if (sn != m_sn) continue;

                // As in OpenDevice, a camera another tool already opened shares its handle and count.
                if (m_handlemap.ContainsKey(sn))
                {
                    m_currentDev = m_handlemap[sn];
                    m_cntmap[sn]++;
                    return;
                }
                // Both return codes are kept so that a failure in either one leaves the tool
                // marked not opened.
                uint nRet = m_currentDev.CreateDevice(ref stDevInfo);
                uint nRet2 = m_currentDev.OpenDevice();

                // The search stops once both create and open return 0, and the handle is registered
                // with a count of 1. Otherwise, or when no serial matches, the tool is marked not opened.
                if (nRet == 0 && nRet2 == 0)
                {
                    m_handlemap.Add(sn, m_currentDev);
                    m_cntmap.Add(sn, 1);
                    return;
                }
                m_bDeviceOpened = false;
                return;
            }
            m_bDeviceOpened = false;
        }
        /// <summary>
        /// The tool framework copies tools through this override, which goes through the copy
        /// constructor.
        /// </summary>
        protected override Object Clone()
        {
            return new BrileLinAcq(this);
        }

        public ICogImage OutputImage
        {
            get
            {
                return m_OutputImage;
            }
        }

        /// <summary>
        /// Each setter below stores the value and raises its change flag only when the value
        /// differs, so setting the same value twice raises one notification; none of them writes to
        /// the camera.
        /// </summary>
        public long Width
        {
            get
            {
                return m_width;
            }
            set
            {
                if (m_width != value)
                {
                    m_width = value;
                    OnChanged(SfWidth);
                }
            }
        }
        public long Height
        {
            get
            {
                return m_height;
            }
            set
            {
                if (m_height != value)
                {
                    m_height = value;
                    OnChanged(SfHeight);
                }
            }
        }

        public long OffsetX
        {
            get
            {
                return m_offsetx;
            }
            set
            {
                if (m_offsetx != value)
                {
                    m_offsetx = value;
                    OnChanged(SfOffsetX);
                }
            }
        }
        public long OffsetY
        {
            get
            {
                return m_offsety;
            }
            set
            {
                if (m_offsety != value)
                {
                    m_offsety = value;
                    OnChanged(SfOffsetY);
                }
            }
        }
        public float FrameRate
        {
            get
            {
                return m_fps;
            }
            set
            {
                if (m_fps != value)
                {
                    m_fps = value;
                    OnChanged(Sffps);
                }
            }
        }

        /// <summary>
        /// Setting this to true is what lets InternalRun and CloseDevice act; OpenDevice itself
        /// does not change it.
        /// </summary>
        public bool IsDeviceOpened
        {
            get
            {
                return m_bDeviceOpened;
            }
            set
            {
                if (m_bDeviceOpened != value)
                {
                    m_bDeviceOpened = value;
                    OnChanged(SfIsDeviceOpened);
                }
            }
        }

        public string TriggerSelector
        {
            get
            {
                return m_TriggerSelector;
            }
            set
            {
                if (m_TriggerSelector != value)
                {
                    m_TriggerSelector = value;
                    OnChanged(SfTriggerSelector);
                }
            }
        }

        public string TriggerSource
        {
            get
            {
                return m_TriggerSource;
            }
            set
            {
                if (m_TriggerSource != value)
                {
                    m_TriggerSource = value;
                    OnChanged(SfTriggerSource);
                }
            }
        }

        public int TriggerMode
        {
            get
            {
                return m_TriggerMode;
            }
            set
            {
                if (m_TriggerMode != value)
                {
                    m_TriggerMode = value;
                    OnChanged(SfTriggerMode);
                }
            }
        }
        public string CameraName
        {
            get
            {
                return m_CamName;
            }
            set
            {
                if (m_CamName != value)
                {
                    m_CamName = value;
                    OnChanged(SfCamName);
                }
            }
        }

        /// <summary>
        /// Key into the static handle and count maps; CloseDevice and Dispose use it to find the
        /// shared handle.
        /// </summary>
        public string CameraSn
        {
            get
            {
                return m_sn;
            }
            set
            {
                if (m_sn != value)
                {
                    m_sn = value;
                    OnChanged(SfSN);
                }
            }
        }

        /// <summary>
        /// The stored value is written to the camera by SetRunningParam at the start of each run
        /// and each StartGrab.
        /// </summary>
        public float ExposureTime
        {
            get
            {
                return m_currenExposureTime;
            }
            set
            {
                if (m_currenExposureTime != value)
                {
                    m_currenExposureTime = value;
                    OnChanged(SfExposuTime);
                }
            }
        }

        public float Gain
        {
            get
            {
                return m_currenGain;
            }
            set
            {
                if (m_currenGain != value)
                {
                    m_currenGain = value;
                    OnChanged(SfGain);
                }
            }
        }

        public uint Timeout
        {
            get
            {
                return m_timeout;
            }
            set
            {
                if (m_timeout != value)
                {
                    m_timeout = value;
                    OnChanged(SfTimeout);
                }
            }
        }

        /// <summary>
        /// Raises the output image flag, since the choice changes how OutputImage relates to
        /// InputImage.
        /// </summary>
        public bool CopyTwice
        {
            get
            {
                return _CopyTwice;
            }
            set
            {
                if (_CopyTwice != value)
                {
                    _CopyTwice = value;
                    OnChanged(SfOutputImage);
                }
            }
        }
        /// <summary>
        /// The current record shows the last input image as a sub-record named InputImage.
        /// </summary>
        protected override void InternalCreateCurrentRecord(ICogRecord newRecord, int currentRecordEnable)
        {
            newRecord.SubRecords.Add(new CogRecord("InputImage", typeof(CogImage8Grey), (CogRecordUsageConstants)4, false, m_InputImage, "InputImage"));
        }

        // fill the last run record
        protected override void InternalCreateLastRunRecord(ICogRecord newRecord, int lastRunRecordEnable, int lastRunRecordDiagEnable)
        {
            // The last run record shows the output image under the terminal name OutputImage.
            newRecord.SubRecords.Add(new CogRecord("OutputImage", typeof(CogImage8Grey), (CogRecordUsageConstants)6, false, m_OutputImage, "OutputImage"));
        }

        /// <summary>
        /// Grabs one frame: writes exposure and gain, makes sure acquisition is running, fires a
        /// software trigger if needed, grabs, converts and publishes the image; every path after
        /// the open check ends with EndSingleShot.
        /// </summary>
        protected override CogToolResultConstants InternalRun(ref string message)
        {
            if (!m_bDeviceOpened)
            {
                message = "Camera is not opened";
                return CogToolResultConstants.Reject;
            }

            uint nRet = 0;
            IntPtr payload = IntPtr.Zero;

            // Parameter writes, start, trigger and grab run under the shared lock; conversion runs
            // outside it because the payload already belongs to this tool.
            lock (cameraLock)
            {
                // Exposure and gain are written on every run, so values changed through the
                // properties take effect on the next grab.
                nRet = SetRunningParam();
                if (nRet != 0)
                {
                    message = "Set Params Fail:  " + nRet.ToString();
                    return CogToolResultConstants.Accept - 1;
                }
                // In single-shot mode the latest-frame strategy is set before starting, so the
                // grab returns the newest frame rather than an older queued one.
                if (!run_grabing)
                {
                    m_currentDev.SetGrabStrategy(BrileLinBase.BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_LATEST);

                    StartGrab();
                }
                // Covers continuous mode too: if grabbing was stopped from elsewhere, it is
                // restarted before the grab.
                if (!m_currentDev.IsGrabbing())
                    StartGrab();

                // With trigger mode on and source Software, the camera waits for this command, so
                // it must come before Grab.
                if (IsSoftware())
                    SetTriggerCommand();

                // On success the payload belongs to this tool until FreePayload; on failure there
                // is no payload to free.
                nRet = m_currentDev.Grab(ref payload);

                if (nRet != 0)
                {
                    message = "Grab Image Fail:  " + nRet.ToString();
                    EndSingleShot();
                    return CogToolResultConstants.Accept - 1;
                }

            }
            // Fills m_bitimage and m_ismono; on any nonzero code the payload is still freed before
            // returning.
            nRet = GetConvertedInfo(payload);
            if (nRet != 0)
            {
                m_currentDev.FreePayload(payload);
                message = "GetConvertedInfo Fail:  " + nRet.ToString();
                EndSingleShot();
                return CogToolResultConstants.Accept - 1;
            }

            // Both branches wrap the same bitmap in a Cognex image, so only m_ismono decides the
            // image type.
            if (m_ismono)
            {
                var imgmono = new CogImage8Grey(m_bitimage);
                m_InputImage = imgmono;
                // Without CopyTwice, InputImage and OutputImage are the same object, so a
                // downstream change to one is seen in the other.
                m_OutputImage = (CopyTwice? imgmono.Copy(): imgmono);
            }
            else
            {
                var imgcolor = new CogImage24PlanarColor(m_bitimage);
                m_InputImage = imgcolor;
                m_OutputImage = (CopyTwice ? imgcolor.Copy(CogImageCopyModeConstants.CopyPixels) : imgcolor);
            }

            // Both images are reported as changed after they are replaced, so bound displays and
            // terminals refresh.
            OnChanged(SfInputImage | 0x01);
            OnChanged(SfOutputImage|0x02);

            // The payload is freed only after the bitmap has been built from it.
            m_currentDev.FreePayload(payload);

            EndSingleShot();
            return CogToolResultConstants.Accept;
        }

        /// <summary>
        /// Ends a single-shot run, whether it succeeded or failed: the acquisition started for it is
        /// stopped and the strategy set back to one-by-one.
        /// </summary>
        private void EndSingleShot()
        {
            // In continuous mode nothing is stopped here, so acquisition keeps running between
            // runs.
            if (!run_grabing)
            {
                StopGrab();
                m_currentDev.SetGrabStrategy(BrileLinBase.BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_ONEBYONE);
            }
        }

        #region Private
        /// <summary>
        /// IPAddress takes the lowest byte of the value as the first octet of the dotted address.
        /// </summary>
        private string IpToString(uint ip)
        {
            return new IPAddress(ip).ToString();
        }
        /// <summary>
        /// Tries the Gain node, then GainRaw; for each one it reads an integer node first and falls
        /// back to a float node. The first read that returns 0 fills mp_gain and m_currenGain and
        /// stops the search; if none succeeds the last error code is returned and the fields stay
        /// unchanged.
        /// </summary>
        public uint GetGain()
        {
            string[] node = { "Gain", "GainRaw" };
            uint nRet = 0;
            for (int i = 0; i < node.Count(); i++)
            {
                BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
                nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref intValue);
                if (nRet != 0)
                {
                    BrileLinBase.BrileLinNodeFloatVal floatValue = new BrileLinBase.BrileLinNodeFloatVal();
                    nRet = m_currentDev.GetNodeFloatValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref floatValue);
                    if (nRet != 0) continue;

                    mp_gain.max = (uint)floatValue.dMax;
                    mp_gain.min = (uint)floatValue.dMin;
                    // A step of 0 is replaced with 0.1 so the editor always has a nonzero
                    // increment.
                    mp_gain.step = floatValue.dInc == 0 ? 0.1f : (float)floatValue.dInc;
                    m_currenGain = (float)floatValue.dVal;
                    break;
                }
                else
                {
                    // The integer branch stores llVal as the current gain, so a raw gain of 100
                    // becomes 100.0f.
                    mp_gain.max = (uint)intValue.llMax;
                    mp_gain.min = (uint)intValue.llMin;
                    mp_gain.step = intValue.llInc == 0 ? 0.1f : intValue.llInc;
                    m_currenGain = intValue.llVal;
                    break;
                }
            }
            return nRet;
        }
        /// <summary>
        /// Tries Gain and then GainRaw, an integer write before a float write on each. For an
        /// integer node the value is truncated, so a gain of 5.7 is written as 5; for a float node
        /// the integer write fails and the full value is written.
        /// </summary>
        public uint SetGain()
        {
            string[] node = { "Gain", "GainRaw" };
            uint nRet = 0;
            for (int i = 0; i < node.Count(); i++)
            {
                // The loop stops at the first write that returns 0; otherwise the code of the last
                // float write is returned.
                nRet = m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], (long)m_currenGain);
                if (nRet == 0) break;
                nRet = m_currentDev.SetNodeFloatValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], m_currenGain);
                if (nRet == 0) break;
            }
            return nRet;
        }
        /// <summary>
        /// Same search as GetGain over three exposure node names, but the step is stored as read,
        /// with no replacement for 0.
        /// </summary>
        public uint GetExposureTime()
        {
            string[] node = { "ExposureTime", "ExposureTimeAbs", "ExposureTimeRaw" };
            uint nRet = 0;
            for (int i = 0; i < node.Count(); i++)
            {
                BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
                nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref intValue);
                if (nRet != 0)
                {
                    BrileLinBase.BrileLinNodeFloatVal floatValue = new BrileLinBase.BrileLinNodeFloatVal();
                    nRet = m_currentDev.GetNodeFloatValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref floatValue);
                    if (nRet != 0) continue;

                    mp_exposuretime.max = (uint)floatValue.dMax;
                    mp_exposuretime.min = (uint)floatValue.dMin;
                    // The float step is kept as a float while max and min are truncated to uint.
                    mp_exposuretime.step = (float)floatValue.dInc;
                    m_currenExposureTime = (float)floatValue.dVal;
                    break;
                }
                else
                {
                    mp_exposuretime.max = (uint)intValue.llMax;
                    mp_exposuretime.min = (uint)intValue.llMin;
                    mp_exposuretime.step = intValue.llInc;
                    m_currenExposureTime = intValue.llVal;
                    break;
                }
            }
            return nRet;
        }
        /// <summary>
        /// Same order as SetGain: each node name gets an integer write of the truncated value, then
        /// a float write, until one returns 0.
        /// </summary>
        public uint SetExposureTime()
        {
            string[] node = { "ExposureTime", "ExposureTimeAbs", "ExposureTimeRaw" };
            uint nRet = 0;
            for (int i = 0; i < node.Count(); i++)
            {
                nRet = m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], (long)m_currenExposureTime);
                if (nRet == 0) break;
                nRet = m_currentDev.SetNodeFloatValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], m_currenExposureTime);
                if (nRet == 0) break;
            }
            return nRet;
        }
        /// <summary>
        /// Reads the first frame-rate node that exists, trying integer before float for each name
        /// in order.
        /// </summary>
        public uint GetFps()
        {
            string[] node = { "ResultingFrameRate", "ResultingFrameRateAbs", "AcquisitionActualFrameRate", "AcquisitionMaxLineRate" };
            uint nRet = 0;
            for (int i = 0; i < node.Count(); i++)
            {
                BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
                nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref intValue);
                if (nRet != 0)
                {
                    BrileLinBase.BrileLinNodeFloatVal floatValue = new BrileLinBase.BrileLinNodeFloatVal();
                    nRet = m_currentDev.GetNodeFloatValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, node[i], ref floatValue);
                    if (nRet != 0) continue;

                    // Index 3 is AcquisitionMaxLineRate, a line rate, so it is divided by the
                    // current height; a line rate of 10000 with a height of 500 gives 20 frames
                    // per second.
                    m_fps = (i == 3) ? (float)floatValue.dVal / m_height : (float)floatValue.dVal;
                    break;
                }
                else
                {
                    // Here both operands are long, so the division truncates before the result
                    // becomes a float: 10000 lines over a height of 3000 gives 3, not 3.33.
                    m_fps = (i == 3) ? intValue.llVal / m_height : intValue.llVal;
                    break;
                }
            }
            return nRet;
        }
        /// <summary>
        /// Writes the stored width; the caller must keep it within mp_width and its step, since the
        /// camera's return code is the only check.
        /// </summary>
        public uint SetWidth()
        {
            return m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "Width", m_width);
        }
        /// <summary>
        /// Reads both the current width and its range; on a nonzero code m_width and mp_width keep
        /// their old values.
        /// </summary>
        public uint GetWidth()
        {
            BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
            uint nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "Width", ref intValue);
            if (nRet == 0)
            {
                m_width = intValue.llVal;
                mp_width.max = (uint)intValue.llMax;
                mp_width.min = (uint)intValue.llMin;
                mp_width.step = intValue.llInc;
            }
            return nRet;
        }
        public uint SetHeight()
        {
            return m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "Height", m_height);
        }

        public uint GetHeight()
        {
            BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
            uint nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "Height", ref intValue);
            if (nRet == 0)
            {
                mp_height.max = (uint)intValue.llMax;
                mp_height.min = (uint)intValue.llMin;
                mp_height.step = intValue.llInc;
                m_height = intValue.llVal;
            }
            return nRet;
        }
        public uint SetOffsetX()
        {
            return m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "OffsetX", m_offsetx);
        }
        public uint GetOffsetX()
        {
            BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
            uint nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "OffsetX", ref intValue);
            if (nRet == 0)
            {
                mp_offsetx.max = (uint)intValue.llMax;
                mp_offsetx.min = (uint)intValue.llMin;
                mp_offsetx.step = intValue.llInc;
                m_offsetx = intValue.llVal;
            }
            return nRet;
        }

        public uint SetOffsetY()
        {
            return m_currentDev.SetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "OffsetY", m_offsety);
        }

        public uint GetOffsetY()
        {
            BrileLinBase.BrileLinNodeIntVal intValue = new BrileLinBase.BrileLinNodeIntVal();
            uint nRet = m_currentDev.GetNodeIntValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "OffsetY", ref intValue);
            if (nRet == 0)
            {
                mp_offsety.max = (uint)intValue.llMax;
                mp_offsety.min = (uint)intValue.llMin;
                mp_offsety.step = intValue.llInc;
                m_offsety = intValue.llVal;
            }

            return nRet;
        }
        public uint SetTriggerSelector()
        {
            return m_currentDev.SetNodeEnumValueByStringEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerSelector", m_TriggerSelector);
        }
        /// <summary>
        /// Rebuilds m_trisellist from the enum entries and sets m_TriggerSelector to the entry
        /// whose value equals the current one. On a read failure the list is left empty and the
        /// selection keeps its old value.
        /// </summary>
        public uint GetTriggerSelector()
        {
            m_trisellist.Clear();
            BrileLinBase.BrileLinNodeEnumVal enumValue = new BrileLinBase.BrileLinNodeEnumVal();
            uint nRet = m_currentDev.GetNodeEnumValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerSelector", ref enumValue);
            if (nRet != 0)
                return nRet;

            for (int i = 0; i < enumValue.uItemCount; i++)
            {
                m_trisellist.Add(enumValue.astItems[i].acDesc);
                if (enumValue.llVal == enumValue.astItems[i].llVal)
                    m_TriggerSelector = enumValue.astItems[i].acDesc;
            }
            return nRet;
        }
        /// <summary>
        /// Only 1 writes On; 0 or any other value such as 2 writes Off.
        /// </summary>
        public uint SetTriggerMode()
        {
            return m_currentDev.SetNodeEnumValueByStringEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerMode", m_TriggerMode == 1 ? "On" : "Off");
        }
        /// <summary>
        /// Sets m_TriggerMode to 1 when the current entry's description is On, otherwise 0; if no
        /// entry matches the current value, the old mode is kept.
        /// </summary>
        public uint GetTriggerMode()
        {
            BrileLinBase.BrileLinNodeEnumVal enumValue = new BrileLinBase.BrileLinNodeEnumVal();
            uint nRet = m_currentDev.GetNodeEnumValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerMode", ref enumValue);
            if (nRet != 0)
                return nRet;
            for (int i = 0; i < enumValue.uItemCount; i++)
            {
                if (enumValue.llVal == enumValue.astItems[i].llVal)
                {
                    m_TriggerMode = (enumValue.astItems[i].acDesc == "On") ? 1 : 0;
                    break;
                }
            }

            return nRet;
        }
        public uint SetTriggerSource()
        {
            return m_currentDev.SetNodeEnumValueByStringEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerSource", m_TriggerSource);
        }
        /// <summary>
        /// Same pattern as GetTriggerSelector: every source description is listed and the current
        /// one is stored in m_TriggerSource, which IsSoftware compares with Software.
        /// </summary>
        public uint GetTriggerSource()
        {
            m_trisourcelist.Clear();
            BrileLinBase.BrileLinNodeEnumVal enumValue = new BrileLinBase.BrileLinNodeEnumVal();
            uint nRet = m_currentDev.GetNodeEnumValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerSource", ref enumValue);
            if (nRet != 0)
                return nRet;

            for (int i = 0; i < enumValue.uItemCount; i++)
            {
                m_trisourcelist.Add(enumValue.astItems[i].acDesc);
                if (enumValue.llVal == enumValue.astItems[i].llVal)
                    m_TriggerSource = enumValue.astItems[i].acDesc;
            }
            return nRet;
        }
        /// <summary>
        /// The SDK writes the grab timeout straight into m_timeout, without raising the Timeout
        /// change flag.
        /// </summary>
        public uint GetTimeOut()
        {
            return m_currentDev.GetGrabTimeout(ref m_timeout);
        }
        public uint SetTimeOut()
        {
            return m_currentDev.SetGrabTimeout(m_timeout);
        }
        /// <summary>
        /// Sends the TriggerSoftware command node; InternalRun calls it only when IsSoftware is
        /// true and acquisition is running.
        /// </summary>
        public uint SetTriggerCommand()
        {
            return m_currentDev.SetNodeCommandValueEx(BrileLinBase.BrileLinXmlType.BRILELIN_XML_CAMERA, "TriggerSoftware");
        }

        #endregion

        #region Function

        /// <summary>
        /// Enumerates cameras, rebuilds the display names, and tries to keep the earlier selection
        /// by matching its full name. Returns 0 with m_bDeviceReady set on success; on an SDK
        /// failure or an empty list it clears m_bDeviceReady and returns an error.
        /// </summary>
        public uint DiscoveryDevices()
        {
            System.GC.Collect();

            // The selected name is saved before the list is cleared, so it can be looked up again
            // in the new list.
            var selectedName = m_devnamelist.Count != 0 ? m_devnamelist[m_currentCamIndex] : "";
            m_devnamelist.Clear();

            // Fills m_stDevList in place; OpenDevice later reads the entry at m_currentCamIndex
            // from it.
            uint nRet = BrileLinBase.DiscoveryDevices(3, ref m_stDevList);

            if (nRet != 0)
            {
                m_bDeviceReady = false;
                return nRet;
            }

            // An empty list is reported as an enumeration failure even though the SDK call
            // returned 0.
            if (m_stDevList.uCount == 0)
            {
                m_bDeviceReady = false;

                return BrileLinBase.BRILELIN_E_ENUM_DEVICES_FAILED;
            }

            for (int i = 0; i < m_stDevList.uCount; ++i)
            {
                BrileLinBase.BrileLinDevInfo stDevInfo = m_stDevList.astDevInfo[i];

                BrileLinBase.BrileLinTLType eTLType = stDevInfo.eTLType;
                if (eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_GIGE)
                {
                    BrileLinBase.BrileLinGigEInfo info = (BrileLinBase.BrileLinGigEInfo)BrileLinBase.ByteToStruct(stDevInfo.unDevInfo.stGigEInfo, typeof(BrileLinBase.BrileLinGigEInfo));
                    string model = info.aucModelName;
                    string sn = info.aucSerialNumber;
                    string ip = IpToString(info.uDeviceIp);

                    // The index prefix is part of the name, so a camera that moves from position 0
                    // to 1 gets a different name and no longer matches the saved selection.
                    String devname = string.Format("[{0}] GigE: {1}({2})----[{3}]", i, model, sn, ip);

                    m_devnamelist.Add(devname);
                }
                else if (eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_USB3)
                {
                    BrileLinBase.BrileLinUsb3Info info = (BrileLinBase.BrileLinUsb3Info)BrileLinBase.ByteToStruct(stDevInfo.unDevInfo.stUsb3Info, typeof(BrileLinBase.BrileLinUsb3Info));
                    string model = info.aucModelName;
                    string sn = info.aucSerialNumber;

                    String devname = string.Format("[{0}] U3V: {1}({2})", i, model, sn);

                    m_devnamelist.Add(devname);
                }
            }
            // IndexOf gives -1 when the earlier name is absent or there was no earlier selection.
            m_currentCamIndex = m_devnamelist.IndexOf(selectedName);

            // A selected camera that has vanished is stopped and released, and the selection moves
            // to the first entry.
            if (selectedName != "" && m_currentCamIndex == -1)
            {
                StopGrab();
                CloseDevice();
                m_currentCamIndex = 0;
            }
            // With no earlier selection, the first camera becomes current.
            m_currentCamIndex = (m_currentCamIndex == -1) ? 0 : m_currentCamIndex;
            m_bDeviceReady = true;
            return BrileLinBase.BRILELIN_OK;
        }
        /// <summary>
        /// True only when trigger mode is nonzero and the source string is exactly Software.
        /// </summary>
        public bool IsSoftware()
        {
            return TriggerMode != 0 && TriggerSource == "Software";
        }

        /// <summary>
        /// Opens the camera at m_currentCamIndex, or joins the handle another tool already opened
        /// for the same serial, then reads every parameter from the camera into the fields.
        /// Requires DiscoveryDevices first.
        /// </summary>
        public uint OpenDevice()
        {
            uint nRet = 0;
            // Both checks stop an open before discovery or when nothing was found.
            if (m_currentCamIndex == -1 || m_stDevList.uCount == 0)
            {
                return BrileLinBase.BRILELIN_E_UNKNOWN;
            }
            string sn, name;
            // Serial and name are read first so an already open camera can be found in the handle
            // map without creating a second device.
            if (m_stDevList.astDevInfo[m_currentCamIndex].eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_GIGE)
            {
                BrileLinBase.BrileLinGigEInfo info = (BrileLinBase.BrileLinGigEInfo)BrileLinBase.ByteToStruct(m_stDevList.astDevInfo[m_currentCamIndex].unDevInfo.stGigEInfo, typeof(BrileLinBase.BrileLinGigEInfo));
                sn = info.aucSerialNumber;
                name = info.aucName;
            }
            else
            {
                BrileLinBase.BrileLinUsb3Info info = (BrileLinBase.BrileLinUsb3Info)BrileLinBase.ByteToStruct(m_stDevList.astDevInfo[m_currentCamIndex].unDevInfo.stUsb3Info, typeof(BrileLinBase.BrileLinUsb3Info));
                sn = info.aucSerialNumber;
                name = info.aucName;
            }
            // A shared handle is reused and its count raised; the create and open calls are
            // skipped, so nRet stays 0.
            if (m_handlemap.ContainsKey(sn))
            {
                m_currentDev = m_handlemap[sn];
                m_cntmap[sn]++;
                m_sn = sn;
                m_CamName = name;
            }
            else
            {
                // A failed create or open returns at once, before anything is added to the maps,
                // so there is nothing to undo.
                nRet = m_currentDev.CreateDevice(ref m_stDevList.astDevInfo[m_currentCamIndex]);
                if (nRet != 0)
                    return nRet;

                nRet = m_currentDev.OpenDevice();
                if (nRet != 0)
                    return nRet;

                if (m_stDevList.astDevInfo[m_currentCamIndex].eTLType == BrileLinBase.BrileLinTLType.BRILELIN_TL_GIGE)
                {
                    BrileLinBase.BrileLinGigEInfo info = (BrileLinBase.BrileLinGigEInfo)BrileLinBase.ByteToStruct(m_stDevList.astDevInfo[m_currentCamIndex].unDevInfo.stGigEInfo, typeof(BrileLinBase.BrileLinGigEInfo));
                    m_sn = info.aucSerialNumber;
                    m_CamName = info.aucName;
                }
                else
                {
                    BrileLinBase.BrileLinUsb3Info info = (BrileLinBase.BrileLinUsb3Info)BrileLinBase.ByteToStruct(m_stDevList.astDevInfo[m_currentCamIndex].unDevInfo.stUsb3Info, typeof(BrileLinBase.BrileLinUsb3Info));
                    m_sn = info.aucSerialNumber;
                    m_CamName = info.aucName;
                }
                // Registered only after a successful open, with a count of 1 that CloseDevice
                // decrements.
                m_handlemap.Add(m_sn, m_currentDev);
                m_cntmap.Add(m_sn, 1);
            }


            // The return codes of these reads are ignored, so a camera lacking a node keeps the
            // older field value and the method still returns the open result.
            GetGain();
            GetExposureTime();
            GetWidth();
            GetHeight();
            // After GetHeight: a line-scan camera's frame rate is its line rate over the height.
            GetFps();
            GetOffsetX();
            GetOffsetY();
            GetTriggerMode();
            GetTriggerSelector();
            GetTriggerSource();
            GetTimeOut();
            return nRet;
        }
        /// <summary>
        /// Releases this tool's share of the camera: with other users left only the count drops;
        /// the last user closes and deletes the device and removes the serial from both maps.
        /// </summary>
        public uint CloseDevice()
        {
            if (!m_bDeviceOpened)
                return BrileLinBase.BRILELIN_E_NOT_OPEN;

            if (m_sn == null || m_sn == "")
                return BrileLinBase.BRILELIN_E_NOT_OPEN;


            // Two tools on one camera: the first close drops the count from 2 to 1 and returns OK
            // with the device still open.
            if (m_cntmap[m_sn] > 1)
            {
                m_cntmap[m_sn]--;
                return BrileLinBase.BRILELIN_OK;
            }
            uint nRet = 0;
            // Close and delete run under the run lock, so they never overlap a grab in progress on
            // another tool.
            lock (cameraLock)
            {
                if (m_currentDev.IsDeviceOpened())
                {
                    nRet = m_currentDev.CloseDevice();
                    if (nRet != 0)
                        return nRet;

                    nRet = m_currentDev.DeleteDevice();
                    if (nRet != 0)
                        return nRet;
                }
            }
            // Reached only when close and delete both returned 0 or the device was already closed;
            // an earlier failure returns before the maps are changed.
            m_handlemap.Remove(m_sn);
            m_cntmap.Remove(m_sn);
            return nRet;
        }
        /// <summary>
        /// Restarts acquisition: any running grab is stopped first, exposure and gain are written,
        /// and grabbing is started. m_bStartGrabbing is set only when the start returns 0.
        /// </summary>
        public uint StartGrab()
        {
            uint nRet = 0;
            if (m_currentDev.IsGrabbing())
            {
                nRet = StopGrab();
            }

            if (nRet != 0) return nRet;

            // The result of the parameter write is ignored here, so a rejected exposure or gain
            // does not stop acquisition from starting.
            SetRunningParam();

            nRet = m_currentDev.StartGrabbing();
            if (nRet != 0)
                return nRet;

            m_bStartGrabbing = true;
            return nRet;
        }
        /// <summary>
        /// Stops acquisition only when the device is open and grabbing, so calling it on a closed
        /// or idle camera just returns 0.
        /// </summary>
        public uint StopGrab()
        {
            uint nRet = 0;
            if (m_currentDev.IsDeviceOpened() && m_currentDev.IsGrabbing())
            {
                nRet = m_currentDev.StopGrabbing();
                if (nRet != 0)
                    return nRet;
            }
            // Clearing this flag ends the GrabProcess loop after its current run.
            m_bStartGrabbing = false;
            return nRet;
        }

        /// <summary>
        /// Turns a grabbed payload into m_bitimage. Returns 1 for a null payload, an incomplete or
        /// non-2D frame, or a failed data or size query; otherwise it returns the code of the final
        /// conversion.
        /// </summary>
        public uint GetConvertedInfo(IntPtr payload)
        {
            // A null payload means no frame was delivered.
            if (payload == IntPtr.Zero)
                return 1;

            BrileLinBase.BrileLinPayloadProperties stInfo = new BrileLinBase.BrileLinPayloadProperties();
            uint nRet = BrileLin.PayloadGetProperties(payload, ref stInfo);
            if (nRet != 0)
                return nRet;

            bool bIsComplete = stInfo.bIsComplete;
            BrileLinBase.BrileLinPayloadMode ePayloadMode = stInfo.ePayloadMode;
            BrileLinBase.BrileLinPixelType ePixelType = stInfo.stImgProperties.ePixelType;
            UInt64 nWidth = stInfo.stImgProperties.ullWidth;
            UInt64 nHeight = stInfo.stImgProperties.ullHeight;

            // Partial frames and payloads that are not 2D images are rejected rather than
            // converted.
            if (!bIsComplete || BrileLinBase.BrileLinPayloadMode.BRILELIN_PAYLOAD_MODE_2D != ePayloadMode)
                return 1;

            IntPtr imagedata = IntPtr.Zero;
            nRet = BrileLin.PayloadGetImageData(payload, ref imagedata);
            if (nRet != 0)
                return 1;

            Int64 nConvertedSize = 0;
            // Every mono format, packed or not, is converted to 8-bit mono. All other formats are
            // converted to 8-bit BGR, the byte order of a 24bpp bitmap.
            m_ismono = (ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono8 ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono10 ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono12 ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono14 ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono16 ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono10Packed ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono12Packed ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono1p ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono2p ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono4p ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono8s ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono10p ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono12p ||
                         ePixelType == BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono14p);
            BrileLinBase.BrileLinPixelType ePixel = m_ismono ? BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_Mono8 : BrileLinBase.BrileLinPixelType.BRILELIN_PIXEL_BGR8;
            // The first call passes a null buffer to learn the converted size; the second call
            // below converts into a buffer of that size.
            nRet = BrileLin.PayloadConvertImage(ref stInfo.stImgProperties, imagedata, ePixel, true, IntPtr.Zero, ref nConvertedSize);
            if (nRet != 0) return 1;

            // The unmanaged buffer is freed at the end of the method whether the second conversion
            // works or not.
            IntPtr pConvertedBuffer = Marshal.AllocHGlobal((int)nConvertedSize);
            nRet = BrileLin.PayloadConvertImage(ref stInfo.stImgProperties, imagedata, ePixel, true, pConvertedBuffer, ref nConvertedSize);
            if (nRet == 0)
            {
                byte[] convertedBytes = new byte[nConvertedSize];
                Marshal.Copy(pConvertedBuffer, convertedBytes, 0, (int)nConvertedSize);

                // A 1001 pixel wide mono frame has 1001 data bytes per row but a bitmap stride of
                // 1004; a colour frame of the same width has 3003 bytes and a stride of 3004.
                Bitmap bitmap = new Bitmap((int)nWidth, (int)nHeight, m_ismono ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);

                BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, (int)nWidth, (int)nHeight), ImageLockMode.WriteOnly, m_ismono ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
                // Copied a row at a time, since each bitmap row is padded to a multiple of 4 bytes.
                int nRowSize = (int)nWidth * (m_ismono ? 1 : 3);
                for (int y = 0; y < (int)nHeight; y++)
                    Marshal.Copy(convertedBytes, y * nRowSize, data.Scan0 + y * data.Stride, nRowSize);
                bitmap.UnlockBits(data);

                // A new 8bpp indexed bitmap has no grey palette, so entry i is set to grey level i
                // to show the bytes as intensities.
                if (m_ismono)
                {
                    ColorPalette tmppalette = bitmap.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        tmppalette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    bitmap.Palette = tmppalette;
                }

                // The bitmap is replaced only when conversion succeeded; on failure the previous
                // m_bitimage is kept. The images of earlier runs hold their own pixels, so the
                // replaced bitmap is released.
                if (m_bitimage != null)
                    m_bitimage.Dispose();
                m_bitimage = bitmap;
            }

            // Freed after the bytes have been copied into the bitmap, so the bitmap does not
            // depend on it.
            Marshal.FreeHGlobal(pConvertedBuffer);
            return nRet;
        }


        /// <summary>
        /// Runs the tool over and over while m_bStartGrabbing is true, using the one-by-one
        /// strategy so that frames are taken in the order they arrive; StopGrab ends the loop.
        /// </summary>
        public void GrabProcess()
        {
            m_currentDev.SetGrabStrategy(BrileLinBase.BrileLinGrabStrategy.BRILELIN_GRABSTRATEGY_ONEBYONE);
            while (m_bStartGrabbing)
            {
                Run();
            }
        }

        /// <summary>
        /// Writes exposure, then gain; a failed exposure write returns its code at once and gain is
        /// not written.
        /// </summary>
        private uint SetRunningParam()
        {
            uint nRet = SetExposureTime();
            if (nRet != 0) return nRet;

            return SetGain();
        }
        #endregion
    }
}
