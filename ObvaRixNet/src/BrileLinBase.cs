using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security.Policy;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;

namespace ObvaRix.Net
{
    public class BrileLinBase
    {
        #region 类型定义

        /// <summary>
        /// Bit values can be combined with OR for the type mask passed to DiscoveryDevices.
        /// BRILELIN_TL_UNKNOWN (0) sets no bit.
        /// </summary>
        [Flags]
        public enum BrileLinTLType : int
        {
            BRILELIN_TL_UNKNOWN = 0x0000,                 ///< \~chinese 未知采集卡设备                \~english Unknown device type
            BRILELIN_TL_GIGE = 0x0001,               ///< \~chinese GIGE         \~english The GigE Vision device
            BRILELIN_TL_USB3 = 0x0002,               ///< \~chinese USB3.0       \~english The USB3.0 Vision device
            BRILELIN_TL_CL = 0x0004,               ///< \~chinese Camerlink    \~english The Camera Link device
            BRILELIN_TL_CXP = 0x0008,               ///< \~chinese CoaXPress    \~english The CoaXPress device
            BRILELIN_TL_IIDC = 0X0010,               ///< \~chinese IIDC         \~english The IIDC device
            BRILELIN_TL_UVC = 0x0020,               ///< \~chinese UVC          \~english The UVC device
            BRILELIN_TL_CLHS = 0x0040,               ///< \~chinese CameraLink HS \~english The camera link hs device
            BRILELIN_TL_ETHERNET = 0x0080,               ///< \~chinese 以太网       \~english The Ethernet device
            BRILELIN_TL_PCI = 0x0100,               ///< \~chinese PIC/CPIE     \~english The PIC/CPIE device
            /// <summary>
            /// 0x8000 is separate from the low bits. Get*Info methods compare for equality, so a
            /// value with this bit added matches none of them.
            /// </summary>
            BRILELIN_TL_CL_CAMONLY = 0x8000,               ///< \~chinese 仅支持相机   \~english The device no SDK, support camera only
        } ;

        /// <summary>
        /// BRILELIN_DEV_LP, FP and LS take 3, 4 and 5 implicitly, following BRILELIN_DEV_2D = 2.
        /// Inserting a member before them shifts their values away from the native ones.
        /// </summary>
        public enum BrileLinDevType
        {
            BRILELIN_DEV_UNKNOWN = 0x00000,    ///< \~chinese 未知设备类型                                    \~english Unknown device type
            BRILELIN_DEV_2D = 2,          ///< \~chinese 二维面阵设备类型                                \~english Two-dimensional array device type
            BRILELIN_DEV_LP,                   ///< \~chinese 线轮廓设备类型                                  \~english Line profiler device type
            BRILELIN_DEV_FP,                   ///< \~chinese 面轮廓设备类型                                  \~english Surface profiler  device type
            BRILELIN_DEV_LS                   ///< \~chinese 线扫设备类型                                    \~english Line scan device type
        };


        /// <summary>
        /// Values are not contiguous (1, 11, 12, 13, 21, 31, 41) and must match the native codes
        /// exactly.
        /// </summary>
        public enum BrileLinPayloadMode
        {
            BRILELIN_PAYLOAD_MODE_UNKNOWN = 0x00000,     ///< 未知数据类型
            BRILELIN_PAYLOAD_MODE_2D = 0x00001,     ///< 二维类型                  \~english Two-dimensional array data type
            BRILELIN_PAYLOAD_MODE_LP_IMAGE = 0x0000B,     ///< 线轮廓类型-亮度图         \~english Line profiler intensity image data type
            BRILELIN_PAYLOAD_MODE_LP_CONTOUR = 0x0000C,     ///< 线轮廓类型-轮廓数据       \~english Line profiler contour image data type
            BRILELIN_PAYLOAD_MODE_LP_BATCHCONTOUR = 0x0000D,     ///< 线轮廓类型-批量轮廓数据   \~english Line profiler contour image data type
            BRILELIN_PAYLOAD_MODE_ACC = 0x00015,     ///< 加速度图                  \~english Accumulated data type
            BRILELIN_PAYLOAD_MODE_FP = 0x0001F,     ///< 面轮廓类型                \~english Surface profiler image data type
            BRILELIN_PAYLOAD_MODE_LS = 0x00029,     ///< 线扫类型                  \~english Line scan data type
        };

        /// <summary>
        /// BRILELIN_GRABSTRATEGY_LATEST can skip frames when grabbing falls behind the camera rate.
        /// UPCOMING needs a software trigger before a frame is delivered.
        /// </summary>
        public enum BrileLinGrabStrategy
        {
            BRILELIN_GRABSTRATEGY_ONEBYONE = 0x0000,          ///< 按队列方式取图（帧ID连续）                                                             \~english Images are grabbed in the order of arrival
            BRILELIN_GRABSTRATEGY_LATEST = 0x0001,          ///< 获取最新图像（取图速度可能跟不上相机帧率） 当实际采集速度比较快时有可能丢掉部分图片   \~english Last image buffer will be grabbed
            BRILELIN_GRABSTRATEGY_UPCOMING = 0x0002           ///< 获取新的图像（需要软触发）                                                              \~english Grab the incoming image (need software trigger)
        };

        /// <summary>
        /// Each value's third byte equals the bits per pixel given in its comment, for example
        /// Mono8 0x1080001 gives 0x08 = 8, Mono12p 0x10C0047 gives 0x0C = 12, and RGB8 0x2180014
        /// gives 0x18 = 24 for three 8-bit channels. Values must stay identical to the native ones,
        /// since they are sent and received as raw integers.
        /// </summary>
        public enum BrileLinPixelType
        {
            /// <summary>
            /// Zero is used for an unknown format and is never a valid pixel type.
            /// </summary>
            BRILELIN_PIXEL_UNKNOWN                             = 0,        ///< chinese 未知格式
            BRILELIN_PIXEL_Mono1p                              = 0x1010037, ///< chinese Mono格式图像，单色, 1bit/pixel
            BRILELIN_PIXEL_Mono2p                              = 0x1020038, ///< chinese Mono格式图像，单色, 2bit/pixel
            BRILELIN_PIXEL_Mono4p                              = 0x1040039, ///< chinese Mono格式图像，单色, 4bit/pixel
            BRILELIN_PIXEL_Mono8s                              = 0x1080002, ///< chinese Mono格式图像，有符号单色, 8bit/pixel
            BRILELIN_PIXEL_Mono8                               = 0x1080001, ///< chinese Mono格式图像，单色, 8bit/pixel
            BRILELIN_PIXEL_Mono10                              = 0x1100003, ///< chinese Mono格式图像，单色, 10bit/pixel
            BRILELIN_PIXEL_Mono10p                             = 0x10A0046, ///< chinese Mono格式图像，单色, 10bit/pixel
            BRILELIN_PIXEL_Mono12                              = 0x1100005, ///< chinese Mono格式图像，单色, 12bit/pixel
            BRILELIN_PIXEL_Mono12p                             = 0x10C0047, ///< chinese Mono格式图像，单色, 12bit/pixel
            BRILELIN_PIXEL_Mono14                              = 0x1100025, ///< chinese Mono格式图像，单色, 14bit/pixel
            BRILELIN_PIXEL_Mono16                              = 0x1100007, ///< chinese Mono格式图像，单色, 16bit/pixel
            BRILELIN_PIXEL_RGB8                                = 0x2180014, ///< chinese RGB格式图像，8bit/pixel       
            BRILELIN_PIXEL_BGR8                                = 0x2180015, ///< chinese BGR格式图像，8bit/pixel           
            BRILELIN_PIXEL_BayerGR8                            = 0x1080008, ///< chinese Bayer格式图像，8bit/pixel       
            BRILELIN_PIXEL_BayerRG8                            = 0x1080009, ///< chinese Bayer格式图像，8bit/pixel       
            BRILELIN_PIXEL_BayerGB8                            = 0x108000A, ///< chinese Bayer格式图像，8bit/pixel       
            BRILELIN_PIXEL_BayerBG8                            = 0x108000B, ///< chinese Bayer格式图像，8bit/pixel        
            BRILELIN_PIXEL_YUV411_8_UYYVYY                     = 0x20C001E, ///< chinese YUV411格式图像，8bit/pixel        
            BRILELIN_PIXEL_YUV422_8_UYVY                       = 0x210001F, ///< chinese YUV422格式图像，8bit/pixel        
            BRILELIN_PIXEL_YUV8_UYV                            = 0x2180020, ///< chinese YUV444格式图像，8bit/pixel        
            BRILELIN_PIXEL_YCbCr709_8_CbYCr                    = 0x2180040, ///< chinese YUV444格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_8                      = 0x2100041, ///< chinese YUV422_Y411格式图像，8bit/pixel
            BRILELIN_PIXEL_YUV422_8                            = 0x2100032, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_RGB565p                             = 0x2100035, ///< chinese RGB565格式图像，16bit/pixel
            BRILELIN_PIXEL_BGR565p                             = 0x2100036, ///< chinese BGR565格式图像，16bit/pixel
            BRILELIN_PIXEL_Mono10Packed                        = 0x10C0004, ///< chinese Mono格式图像，单色，紧凑型，10bit/pixel
            BRILELIN_PIXEL_Mono12Packed                        = 0x10C0006, ///< chinese Mono格式图像，单色，紧凑型，12bit/pixel
            BRILELIN_PIXEL_BayerGR10                           = 0x110000C, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerRG10                           = 0x110000D, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerGB10                           = 0x110000E, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerBG10                           = 0x110000F, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerGR12                           = 0x1100010, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerRG12                           = 0x1100011, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerGB12                           = 0x1100012, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerBG12                           = 0x1100013, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_RGBa8                               = 0x2200016, ///< chinese RGB格式图像，8bit/pixel       
            BRILELIN_PIXEL_BGRa8                               = 0x2200017, ///< chinese BGR格式图像，8bit/pixel     
            BRILELIN_PIXEL_RGB10                               = 0x2300018, ///< chinese RGB格式图像，10bit/pixel       
            BRILELIN_PIXEL_BGR10                               = 0x2300019, ///< chinese BGR格式图像，10bit/pixel       
            BRILELIN_PIXEL_RGB12                               = 0x230001A, ///< chinese RGB格式图像，12bit/pixel       
            BRILELIN_PIXEL_BGR12                               = 0x230001B, ///< chinese BGR格式图像，12bit/pixel      
            BRILELIN_PIXEL_RGB10V1Packed                       = 0x220001C, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGB10p32                            = 0x220001D, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGB8_Planar                         = 0x2180021, ///< chinese RGB格式图像，8bit/pixel，平面
            BRILELIN_PIXEL_RGB10_Planar                        = 0x2300022, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGB12_Planar                        = 0x2300023, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_RGB16_Planar                        = 0x2300024, ///< chinese RGB格式图像，16bit/pixel
            BRILELIN_PIXEL_BayerGR10Packed                     = 0x10C0026, ///< chinese Bayer格式图像，10bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerRG10Packed                     = 0x10C0027, ///< chinese Bayer格式图像，10bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerGB10Packed                     = 0x10C0028, ///< chinese Bayer格式图像，10bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerBG10Packed                     = 0x10C0029, ///< chinese Bayer格式图像，10bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerGR12Packed                     = 0x10C002A, ///< chinese Bayer格式图像，12bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerRG12Packed                     = 0x10C002B, ///< chinese Bayer格式图像，12bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerGB12Packed                     = 0x10C002C, ///< chinese Bayer格式图像，12bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerBG12Packed                     = 0x10C002D, ///< chinese Bayer格式图像，12bit/pixel，紧凑型
            BRILELIN_PIXEL_BayerGR16                           = 0x110002E, ///< chinese Bayer格式图像，16bit/pixel
            BRILELIN_PIXEL_BayerRG16                           = 0x110002F, ///< chinese Bayer格式图像，16bit/pixel
            BRILELIN_PIXEL_BayerGB16                           = 0x1100030, ///< chinese Bayer格式图像，16bit/pixel
            BRILELIN_PIXEL_BayerBG16                           = 0x1100031, ///< chinese Bayer格式图像，16bit/pixel
            BRILELIN_PIXEL_RGB16                               = 0x2300033, ///< chinese RGB格式图像，16bit/pixel
            BRILELIN_PIXEL_RGB12V1Packed                       = 0x2240034, ///< chinese RGB格式图像，12bit/pixel     
            BRILELIN_PIXEL_YCbCr8_CbYCr                        = 0x218003A, ///< chinese YUV444格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr422_8                          = 0x210003B, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr411_8_CbYYCrYY                 = 0x20C003C, ///< chinese YUV411格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr601_8_CbYCr                    = 0x218003D, ///< chinese YUV444格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_8                      = 0x210003E, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr601_411_8_CbYYCrYY             = 0x20C003F, ///< chinese YUV411格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr709_411_8_CbYYCrYY             = 0x20C0042, ///< chinese YUV411格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr422_8_CbYCrY                   = 0x2100043, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_8_CbYCrY               = 0x2100044, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_8_CbYCrY               = 0x2100045, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_BGR10p                              = 0x21E0048, ///< chinese BGR格式图像，10bit/pixel
            BRILELIN_PIXEL_BGR12p                              = 0x2240049, ///< chinese BGR格式图像，12bit/pixel
            BRILELIN_PIXEL_BGR14                               = 0x230004A, ///< chinese BGR格式图像，14bit/pixel
            BRILELIN_PIXEL_BGR16                               = 0x230004B, ///< chinese BGR格式图像，16bit/pixel
            BRILELIN_PIXEL_BGRa10                              = 0x240004C, ///< chinese BGR格式图像，10bit/pixel
            BRILELIN_PIXEL_BGRa10p                             = 0x228004D, ///< chinese BGR格式图像，10bit/pixel
            BRILELIN_PIXEL_BGRa12                              = 0x240004E, ///< chinese BGR格式图像，12bit/pixel
            BRILELIN_PIXEL_BGRa12p                             = 0x230004F, ///< chinese BGR格式图像，12bit/pixel
            BRILELIN_PIXEL_BGRa14                              = 0x2400050, ///< chinese BGR格式图像，14bit/pixel
            BRILELIN_PIXEL_BGRa16                              = 0x2400051, ///< chinese BGR格式图像，16bit/pixel
            BRILELIN_PIXEL_BayerBG10p                          = 0x10A0052, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerBG12p                          = 0x10C0053, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerGB10p                          = 0x10A0054, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerGB12p                          = 0x10C0055, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerGR10p                          = 0x10A0056, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerGR12p                          = 0x10C0057, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_BayerRG10p                          = 0x10A0058, ///< chinese Bayer格式图像，10bit/pixel
            BRILELIN_PIXEL_BayerRG12p                          = 0x10C0059, ///< chinese Bayer格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr411_8                          = 0x20C005A, ///< chinese YUV411格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr8                              = 0x218005B, ///< chinese YUV444格式图像，8bit/pixel
            BRILELIN_PIXEL_RGB10p                              = 0x21E005C, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGB12p                              = 0x224005D, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_RGB14                               = 0x230005E, ///< chinese RGB格式图像，14bit/pixel
            BRILELIN_PIXEL_RGBa10                              = 0x240005F, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGBa10p                             = 0x2280060, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_RGBa12                              = 0x2400061, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_RGBa12p                             = 0x2300062, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_RGBa14                              = 0x2400063, ///< chinese RGB格式图像，14bit/pixel
            BRILELIN_PIXEL_RGBa16                              = 0x2400064, ///< chinese RGB格式图像，16bit/pixel
            BRILELIN_PIXEL_YCbCr422_10                         = 0x2200065, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr422_12                         = 0x2200066, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WBWG8                           = 0x1080067, ///< chinese Mono格式图像，8bit/pixel
            BRILELIN_PIXEL_SCF1WBWG10                          = 0x1100068, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WBWG10p                         = 0x10A0069, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WBWG12                          = 0x110006A, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WBWG12p                         = 0x10C006B, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WBWG14                          = 0x110006C, ///< chinese Mono格式图像，14bit/pixel
            BRILELIN_PIXEL_SCF1WBWG16                          = 0x110006D, ///< chinese Mono格式图像，16bit/pixel
            BRILELIN_PIXEL_SCF1WGWB8                           = 0x108006E, ///< chinese Mono格式图像，8bit/pixel
            BRILELIN_PIXEL_SCF1WGWB10                          = 0x110006F, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WGWB10p                         = 0x10A0070, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WGWB12                          = 0x1100071, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WGWB12p                         = 0x10C0072, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WGWB14                          = 0x1100073, ///< chinese Mono格式图像，14bit/pixel
            BRILELIN_PIXEL_SCF1WGWB16                          = 0x1100074, ///< chinese Mono格式图像，16bit/pixel
            BRILELIN_PIXEL_SCF1WGWR8                           = 0x1080075, ///< chinese Mono格式图像，8bit/pixel
            BRILELIN_PIXEL_SCF1WGWR10                          = 0x1100076, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WGWR10p                         = 0x10A0077, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WGWR12                          = 0x1100078, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WGWR12p                         = 0x10C0079, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WGWR14                          = 0x110007A, ///< chinese Mono格式图像，14bit/pixel
            BRILELIN_PIXEL_SCF1WGWR16                          = 0x110007B, ///< chinese Mono格式图像，16bit/pixel
            BRILELIN_PIXEL_SCF1WRWG8                           = 0x108007C, ///< chinese Mono格式图像，8bit/pixel
            BRILELIN_PIXEL_SCF1WRWG10                          = 0x110007D, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WRWG10p                         = 0x10A007E, ///< chinese Mono格式图像，10bit/pixel
            BRILELIN_PIXEL_SCF1WRWG12                          = 0x110007F, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WRWG12p                         = 0x10C0080, ///< chinese Mono格式图像，12bit/pixel
            BRILELIN_PIXEL_SCF1WRWG14                          = 0x1100081, ///< chinese Mono格式图像，14bit/pixel
            BRILELIN_PIXEL_SCF1WRWG16                          = 0x1100082, ///< chinese Mono格式图像，16bit/pixel
            BRILELIN_PIXEL_YCbCr10_CbYCr                       = 0x2300083, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr10p_CbYCr                      = 0x21E0084, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr12_CbYCr                       = 0x2300085, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr12p_CbYCr                      = 0x2240086, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr422_10p                        = 0x2140087, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr422_12p                        = 0x2180088, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_10_CbYCr                   = 0x2300089, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_10p_CbYCr                  = 0x21E008A, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_12_CbYCr                   = 0x230008B, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_12p_CbYCr                  = 0x224008C, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_10                     = 0x220008D, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_10p                    = 0x214008E, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_12                     = 0x220008F, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_12p                    = 0x2180090, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_10_CbYCr                   = 0x2300091, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_10p_CbYCr                  = 0x21E0092, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_12_CbYCr                   = 0x2300093, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_12p_CbYCr                  = 0x2240094, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_10                     = 0x2200095, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_10p                    = 0x2140096, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_12                     = 0x2200097, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_12p                    = 0x2180098, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr422_10_CbYCrY                  = 0x2200099, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr422_10p_CbYCrY                 = 0x214009A, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr422_12_CbYCrY                  = 0x220009B, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr422_12p_CbYCrY                 = 0x218009C, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_10_CbYCrY              = 0x220009D, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_10p_CbYCrY             = 0x214009E, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_12_CbYCrY              = 0x220009F, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr601_422_12p_CbYCrY             = 0x21800A0, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_10_CbYCrY              = 0x22000A1, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_10p_CbYCrY             = 0x21400A2, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_12_CbYCrY              = 0x22000A3, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr709_422_12p_CbYCrY             = 0x21800A4, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_BiColorRGBG8                        = 0x21000A5, ///< chinese RGB格式图像，8bit/pixel
            BRILELIN_PIXEL_BiColorBGRG8                        = 0x21000A6, ///< chinese BGR格式图像，8bit/pixel
            BRILELIN_PIXEL_BiColorRGBG10                       = 0x22000A7, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_BiColorRGBG10p                      = 0x21400A8, ///< chinese RGB格式图像，10bit/pixel
            BRILELIN_PIXEL_BiColorBGRG10                       = 0x22000A9, ///< chinese BGR格式图像，10bit/pixel
            BRILELIN_PIXEL_BiColorBGRG10p                      = 0x21400AA, ///< chinese BGR格式图像，10bit/pixel
            BRILELIN_PIXEL_BiColorRGBG12                       = 0x22000AB, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_BiColorRGBG12p                      = 0x21800AC, ///< chinese RGB格式图像，12bit/pixel
            BRILELIN_PIXEL_BiColorBGRG12                       = 0x22000AD, ///< chinese BGR格式图像，12bit/pixel
            BRILELIN_PIXEL_BiColorBGRG12p                      = 0x21800AE, ///< chinese BGR格式图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_A8                          = 0x10800AF, ///< chinese X向图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_B8                          = 0x10800B0, ///< chinese Y向图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_C8                          = 0x10800B1, ///< chinese Z向图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC8                        = 0x21800B2, ///< chinese 3D图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC8_Planar                 = 0x21800B3, ///< chinese 3D图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_AC8                         = 0x21000B4, ///< chinese 3D图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_AC8_Planar                  = 0x21000B5, ///< chinese 3D图像，8bit/pixel
            BRILELIN_PIXEL_Coord3D_A16                         = 0x11000B6, ///< chinese X向图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_B16                         = 0x11000B7, ///< chinese Y向图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_C16                         = 0x11000B8, ///< chinese Z向图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC16                       = 0x23000B9, ///< chinese 3D图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC16_Planar                = 0x23000BA, ///< chinese 3D图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_AC16                        = 0x22000BB, ///< chinese 3D图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_AC16_Planar                 = 0x22000BC, ///< chinese 3D图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_A32f                        = 0x12000BD, ///< chinese X向图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_B32f                        = 0x12000BE, ///< chinese Y向图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_C32f                        = 0x12000BF, ///< chinese Z向图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC32f                      = 0x26000C0, ///< chinese 3D图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC32f_Planar               = 0x26000C1, ///< chinese 3D图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_AC32f                       = 0x24000C2, ///< chinese 3D图像，32bit/pixel
            BRILELIN_PIXEL_Coord3D_AC32f_Planar                = 0x24000C3, ///< chinese 3D图像，32bit/pixel
            BRILELIN_PIXEL_Confidence1                         = 0x10800C4, ///< chinese 置信度图像，1bit/pixel
            BRILELIN_PIXEL_Confidence1p                        = 0x10100C5, ///< chinese 置信度图像，1bit/pixel
            BRILELIN_PIXEL_Confidence8                         = 0x10800C6, ///< chinese 置信度图像，8bit/pixel
            BRILELIN_PIXEL_Confidence16                        = 0x11000C7, ///< chinese 置信度图像，16bit/pixel
            BRILELIN_PIXEL_Confidence32f                       = 0x12000C8, ///< chinese 置信度图像，32bit/pixel
            BRILELIN_PIXEL_R8                                  = 0x10800C9, ///< chinese R通道图像，8bit/pixel
            BRILELIN_PIXEL_R10                                 = 0x10A00CA, ///< chinese R通道图像，10bit/pixel
            BRILELIN_PIXEL_R12                                 = 0x10C00CB, ///< chinese R通道图像，12bit/pixel
            BRILELIN_PIXEL_R16                                 = 0x11000CC, ///< chinese R通道图像，16bit/pixel
            BRILELIN_PIXEL_G8                                  = 0x10800CD, ///< chinese G通道图像，8bit/pixel
            BRILELIN_PIXEL_G10                                 = 0x10A00CE, ///< chinese G通道图像，10bit/pixel
            BRILELIN_PIXEL_G12                                 = 0x10C00CF, ///< chinese G通道图像，12bit/pixel
            BRILELIN_PIXEL_G16                                 = 0x11000D0, ///< chinese G通道图像，16bit/pixel
            BRILELIN_PIXEL_B8                                  = 0x10800D1, ///< chinese B通道图像，8bit/pixel
            BRILELIN_PIXEL_B10                                 = 0x10A00D2, ///< chinese B通道图像，10bit/pixel
            BRILELIN_PIXEL_B12                                 = 0x10C00D3, ///< chinese B通道图像，12bit/pixel
            BRILELIN_PIXEL_B16                                 = 0x11000D4, ///< chinese B通道图像，16bit/pixel
            BRILELIN_PIXEL_Coord3D_A10p                        = 0x10A00D5, ///< chinese X向图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_B10p                        = 0x10A00D6, ///< chinese Y向图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_C10p                        = 0x10A00D7, ///< chinese Z向图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_A12p                        = 0x10C00D8, ///< chinese X向图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_B12p                        = 0x10C00D9, ///< chinese Y向图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_C12p                        = 0x10C00DA, ///< chinese Z向图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC10p                      = 0x21E00DB, ///< chinese 3D图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC10p_Planar               = 0x21E00DC, ///< chinese 3D图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC12p                      = 0x22400DE, ///< chinese 3D图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_ABC12p_Planar               = 0x22400DF, ///< chinese 3D图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_AC10p                       = 0x21400F0, ///< chinese 3D图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_AC10p_Planar                = 0x21400F1, ///< chinese 3D图像，10bit/pixel
            BRILELIN_PIXEL_Coord3D_AC12p                       = 0x21800F2, ///< chinese 3D图像，12bit/pixel
            BRILELIN_PIXEL_Coord3D_AC12p_Planar                = 0x21800F3, ///< chinese 3D图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_8_CbYCr                   = 0x21800F4, ///< chinese YUV444格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr2020_10_CbYCr                  = 0x23000F5, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_10p_CbYCr                 = 0x21E00F6, ///< chinese YUV444格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_12_CbYCr                  = 0x23000F7, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_12p_CbYCr                 = 0x22400F8, ///< chinese YUV444格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_411_8_CbYYCrYY            = 0x20C00F9, ///< chinese YUV411格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_8                     = 0x21000FA, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_8_CbYCrY              = 0x21000FB, ///< chinese YUV422格式图像，8bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_10                    = 0x22000FC, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_10_CbYCrY             = 0x22000FD, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_10p                   = 0x21400FE, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_10p_CbYCrY            = 0x21400FF, ///< chinese YUV422格式图像，10bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_12                    = 0x2200100, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_12_CbYCrY             = 0x2200101, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_12p                   = 0x2180102, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_YCbCr2020_422_12p_CbYCrY            = 0x2180103, ///< chinese YUV422格式图像，12bit/pixel
            BRILELIN_PIXEL_Mono14p                             = 0x10E0104, ///< chinese Mono格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerGR14p                          = 0x10E0105, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerRG14p                          = 0x10E0106, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerGB14p                          = 0x10E0107, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerBG14p                          = 0x10E0108, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerGR14                           = 0x1100109, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerRG14                           = 0x110010A, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerGB14                           = 0x110010B, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerBG14                           = 0x110010C, ///< chinese Bayer格式图像，14bit/pixel
            BRILELIN_PIXEL_BayerGR4p                           = 0x104010D, ///< chinese Bayer格式图像，4bit/pixel
            BRILELIN_PIXEL_BayerRG4p                           = 0x104010E, ///< chinese Bayer格式图像，4bit/pixel
            BRILELIN_PIXEL_BayerGB4p                           = 0x104010F, ///< chinese Bayer格式图像，4bit/pixel
            BRILELIN_PIXEL_BayerBG4p                           = 0x1040110, ///< chinese Bayer格式图像，4bit/pixel
        }

        public enum BrileLinRecordFormatType
        {
            BRILELIN_RECORD_FORMAT_UNDEFINED = 0,            ///< 未定义     \~chinese Undefined format type 
            BRILELIN_RECORD_FORMAT_AVI = 1              ///< AVI 格式   \~chinese AVI format type
        };

        public enum BrileLinXmlType
        {
            BRILELIN_XML_CAMERA = 0,            ///< 相机xml         \~chinese camera xml
            BRILELIN_XML_CARD = 1,            ///< 采集卡xml       \~chinese card xml
            BRILELIN_XML_TL = 2,            ///< 传输层xml       \~chinese transport layer xml 
            BRILELIN_XML_IF = 3,            ///< 接口xml         \~chinese interface xml 
            BRILELIN_XML_DS = 4,            ///< 数据流xml       \~chinese datastream xml
        };

        public enum BrileLinNodeNamespace
        {
            BRILELIN_NODE_NAMESPACE_CUSTOM = 0x00000000,    ///< Custom node namespace \~chinese 厂商定义的节点类型                         \~english Custom node namespace
            BRILELIN_NODE_NAMESPACE_STANDARD = 0x00000001,     ///< standard node namespace \~chinese 统一标准定义的节点类型               \~english Standard node namespace
            BRILELIN_NODE_NAMESPACE_UNKNOWN = 0x00000002      ///< Unknown node namespace
        };

        public enum BrileLinNodeType                 // chinese 节点类型                    // english node type
        {
            BRILELIN_NODE_UNKNOWN = 0,          ///< chinese 未知型               \~english Unknown node
            BRILELIN_NODE_BOOL = 1,          ///< chinese BOOL型               \~english Bool node
            BRILELIN_NODE_INT = 2,          ///< chinese INT型                \~english Integer node
            BRILELIN_NODE_FLOAT = 3,          ///< chinese FLOAT型              \~english Float node
            BRILELIN_NODE_ENUM = 4,          ///< chinese ENUM型               \~english Enum node
            BRILELIN_NODE_CMD = 5,          ///< chinese CMD型                \~english command node
            BRILELIN_NODE_STRING = 6,          ///< chinese STRING型             \~english string node
            BRILELIN_NODE_CATEGORY = 7,          ///< chinese CATEGORY型           \~english Category node
            BRILELIN_NODE_REGISTER = 8           ///< chinese REGISTER型           \~english Register node
        };

        public enum BrileLinNodeVisibility
        {
            BRILELIN_NODE_VISIBILITY_BEGINNER = 0,          ///< chinese 初学者可见节点     \~english Visibility node for beginner
            BRILELIN_NODE_VISIBILITY_EXPERT = 1,          ///< chinese 专家可见节点       \~english Visibility node for expert
            BRILELIN_NODE_VISIBILITY_GURU = 2,          ///< chinese 资深专家可见节点   \~english Visibility node for guru
            BRILELIN_NODE_VISIBILITY_INVISIBLE = 3,          ///< chinese 不可见节点         \~english Invisibility node
            /// <summary>
            /// 99 breaks the 0 to 3 sequence. Code that treats visibility as an ordered level must
            /// handle it separately.
            /// </summary>
            BRILELIN_NODE_VISIBILITY_UNKNOWN = 99           ///< chinese 未知节点           \~english Unknown node
        };

        public enum BrileLinNodeAccessMode
        {
            BRILELIN_NODE_ACCESSMODE_NI = 0,          ///< chinese 不可实现             \~english Not Implemented
            BRILELIN_NODE_ACCESSMODE_NA = 1,          ///< chinese 不可获取             \~english Not available
            BRILELIN_NODE_ACCESSMODE_WO = 2,          ///< chinese 只写入               \~english Write Only
            BRILELIN_NODE_ACCESSMODE_RO = 3,          ///< chinese 只读                 \~english Read Only
            BRILELIN_NODE_ACCESSMODE_RW = 4,          ///< chinese 可读可写             \~english Read and write
            BRILELIN_NODE_ACCESSMODE_UNKNOWN = 5,          ///< chinese 未知                 \~english Unknown not tangible
            /// <summary>
            /// The values run contiguously from 0 to 6, as returned by the native side.
            /// </summary>
            BRILELIN_NODE_ACCESSMODE_CYCLEDETECT = 6           ///< chinese 无更改链接           \~english discovery loop connection
        };

        // Node data type: Int
        public struct BrileLinNodeIntVal
        {
            public long llVal;                     ///< chinese 值类型                   \~english Node value
            public long llMax;                     ///< chinese 最大值                   \~english Maximum
            public long llMin;                     ///< chinese 最小值                   \~english Minimum
            public long llInc;                     ///< chinese 步长                     \~english The increment ot the node value
        } ;


        // Node data type: Float
        public struct BrileLinNodeFloatVal
        {
            public double dVal;                     ///< chinese 值类型                   \~english Node value
            public double dMax;                     ///< chinese 最大值                   \~english Maximum
            public double dMin;                     ///< chinese 最小值                   \~english Minimum
            public double dInc;                     ///< chinese 步长                     \~english The increment ot the node value
        } ;

        // Node data type: Enum
        public struct BrileLinNodeEnumItemVal
        {
            public long llVal;                     ///< chinese 值类型                   \~english Node entry value
            /// <summary>
            /// At most 255 characters plus the terminator fit in a description.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string acDesc;                    ///< chinese 条目描述                 \~english Node entry description
        } ;

        /// <summary>
        /// astItems always has 64 slots after marshalling. Only the first uItemCount are filled,
        /// and native data with more than 64 entries cannot be represented.
        /// </summary>
        public struct BrileLinNodeEnumVal
        {
            public long llVal;                     ///< chinese 值类型                   \~english Node value
            public uint uItemCount;                ///< chinese 条目个数                 \~english Node number of Entries
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public BrileLinNodeEnumItemVal[] astItems;                ///< chinese 条目信息                 \~english Node Entry
        } ;

        // Node data type: String
        public struct BrileLinNodeStringVal
        {
            /// <summary>
            /// Node string values are limited to 1023 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)]
            public string acVal;                     ///< chinese 值类型                   \~english Node value
        }

        public struct BrileLinNode
        {
            public BrileLinNodeType eType;                           ///< chinese 节点类型                       \~english Node type
            public BrileLinNodeNamespace eNameSpace;                       ///< chinese 节点所属域                     \~english Node namespace
            public BrileLinNodeVisibility eVisibility;                      ///< chinese 节点人机交互可见性             \~english Node Visibility
            public BrileLinNodeAccessMode eAccessMode;        ///< chinese 节点可实现可访问可读可写可执行性   \~english Node Access Mode
            public int nLevel;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string acName;                            ///< chinese 节点名                         \~english Node name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string acDesc;                            ///< chinese 节点描述信息                   \~english Node description
        } ;

        public struct BrileLinNetTransInfo
        {
            public ulong ullReceiveDataSize;                ///< chinese 接收到的数据大小                       \~english Total size of received data
            public uint uThrowFrameCount;           ///< chinese 帧不完整的总帧数                       \~english Total number of incomplete frames
            public ulong ullNetRecvFrameCount;               ///< chinese 网络完整帧总数                         \~english Total number of frames received over network
            public ulong ullLostPacketCount;                 ///< chinese 丢失的包数量                           \~english Total number of lost packets
            public ulong ullRequestResendPacketCount;        ///< chinese 请求重发的包数量                       \~english Total number of resend request packets
            public ulong ullResendPacketCount;               ///< chinese 重发数据包的数量                       \~english Total number of resent packets
        } ;

        public struct BrileLinEvent                          // english Device Event
        {
            public ulong ullId;                             ///< chinese 事件ID                                 \~english Event type ID
            public ulong ullTick;                           ///< chinese 相机时间戳                             \~english Camera Time Stamp
            /// <summary>
            /// Native pointer valid only during the event callback. ullLen gives its length in
            /// bytes.
            /// </summary>
            public IntPtr pvData;                            ///< chinese 事件数据节点                           \~english Event data node
            public ulong ullLen;                            ///< chinese 长度                                   \~english Length
        } ;

        /// <summary>
        /// 0x3E9 is 1001. It is compared with ullId of BrileLinEvent.
        /// </summary>
        public const int BRILELIN_EVENT_OFFLINE = 0x000000003E9;          ///< chinese 设备离线事件        \~english Device offline
        /// <summary>
        /// 0x1389 is 5001.
        /// </summary>
        public const int BRILELIN_EVENT_FRAME_SKIP = 0x000001389;          ///< chinese 帧丢失事件信息      \~english Frame skip

        /// <summary>
        /// Every wrapper method returns 0 on success and one of these codes on failure. The codes
        /// are listed out of numeric order in places (100100006 precedes 100100005), so rely on the
        /// values, not on their position.
        /// </summary>
        public const uint BRILELIN_OK = 0u;
        public const uint BRILELIN_E_INCORRECT_INIT_OBJECT = 100100001u;
        public const uint BRILELIN_E_PARAM_INVALID = 100100002u;
        public const uint BRILELIN_E_SDK_VERSION_MISMATCH = 100100003u;
        public const uint BRILELIN_E_UNKNOWN = 100100004u;
        public const uint BRILELIN_E_FUNCTION_CONFLICT = 100100006u;
        public const uint BRILELIN_E_ENUM_DEVICES_FAILED = 100100005u;
        public const uint BRILELIN_E_MODIFY_IP_ADDRESS_FAILED = 100100007u;
        public const uint BRILELIN_E_SET_PERSISTENT_IP_FAILED = 100100008u;
        public const uint BRILELIN_E_CREATE_FAILED = 100100009u;
        public const uint BRILELIN_E_EXCEPTION = 100100010u;
        public const uint BRILELIN_E_NOT_FOUND = 100100011u;
        public const uint BRILELIN_E_OFFLINE = 100100012u;
        public const uint BRILELIN_E_OPEN_FAILED = 100100013u;
        public const uint BRILELIN_E_MISMATCH_ACQ = 100100014u;
        public const uint BRILELIN_E_NOT_SUPPORT = 100100015u;
        public const uint BRILELIN_E_NOT_OPEN = 100100016u;
        public const uint BRILELIN_E_ALREADY_OPEN = 100100017u;
        public const uint BRILELIN_E_OCCUPANCY = 100100018u;
        public const uint BRILELIN_E_REMOVED = 100100019u;
        public const uint BRILELIN_E_START_GRAB_FAILED = 100100020u;
        public const uint BRILELIN_E_NOT_GRABBING = 100100021u;
        public const uint BRILELIN_E_ALREADY_GRABBING = 100100022u;
        public const uint BRILELIN_E_GRAB_FAILED = 100100023u;
        public const uint BRILELIN_E_GRAB_TIMEOUT = 100100024u;
        public const uint BRILELIN_E_TRIGGER_WAIT_FAILED = 100100025u;
        public const uint BRILELIN_E_SOFTWARE_TRIGGER_FAILED = 100100026u;
        public const uint BRILELIN_E_GRAB_EXCEPTION = 100100027u;
        public const uint BRILELIN_E_GRAB_INTERRUPTED = 100100028u;
        public const uint BRILELIN_E_GRAB_INSUFFICIENT_BUFFER = 100100029u;
        public const uint BRILELIN_E_SET_VALUE_FAILED = 100100030u;
        public const uint BRILELIN_E_GET_VALUE_FAILED = 100100031u;
        public const uint BRILELIN_E_SEND_CMD_FAILED = 100100032u;
        public const uint BRILELIN_E_WRONG_ACK = 100100033u;
        public const uint BRILELIN_E_FILE_OPEN_FAILED = 100100034u;
        public const uint BRILELIN_E_NODE_XML_TYPE = 100100040u;
        public const uint BRILELIN_E_NODE_NAME_INVALID = 100100041u;
        public const uint BRILELIN_E_NODE_READ_FORBIDDEN = 100100042u;
        public const uint BRILELIN_E_NODE_WRITE_FORBIDDEN = 100100043u;
        public const uint BRILELIN_E_NODE_TYPE_INVALID = 100100044u;
        public const uint BRILELIN_E_NODE_TYPE_UNMATCH = 100100045u;
        public const uint BRILELIN_E_NODE_VALUE = 100100046u;
        public const uint BRILELIN_E_NODE_MAP_INVALID = 100100047u;
        public const uint BRILELIN_E_NODE_GET_ROOT_NODE_FAILED = 100100048u;
        public const uint BRILELIN_E_NODE_TRAVERSE = 100100049u;
        public const uint BRILELIN_E_IMAGE_INVALID = 100100050u;
        public const uint BRILELIN_E_IMAGE_CREATE_FAILED = 100100051u;
        public const uint BRILELIN_E_IMAGE_TYPE_NOT_SUPPORT = 100100052u;
        public const uint BRILELIN_E_IMAGE_NOT_COMPLETE = 100100053u;
        public const uint BRILELIN_E_IMAGE_DATACONVERT_FAILED = 100100054u;
        public const uint BRILELIN_E_IMAGE_FORMAT = 100100055u;
        public const uint BRILELIN_E_IMAGE_GET_PROPERTY = 100100056u;
        public const uint BRILELIN_E_IMAGE_OUT_OF_BOUNDS = 100100057u;
        public const uint BRILELIN_E_IMAGE_SAVE_FAILED = 100100058u;
        public const uint BRILELIN_E_CHUNKDATA_EMPTY = 100100060u;
        public const uint BRILELIN_E_CHUNKDATA_LENGTH = 100100061u;
        public const uint BRILELIN_E_CHUNKDATA_PARSING_EXCEPTION = 100100062u;
        public const uint BRILELIN_E_MEMORY_ALLOCATION_FAILED = 100100070u;
        public const uint BRILELIN_E_APPEND_BUFFER_FAILED = 100100071u;
        public const uint BRILELIN_E_SYSTEM_RESOURCE_EXHAUSTED = 100100072u;
        public const uint BRILELIN_E_INSUFFICIENT_MEMORY_LENGTH = 100100073u;
        public const uint BRILELIN_E_MODULE_FUNCTION_LOAD_FAILED = 100100080u;
        /// <summary>
        /// Codes from 100120001 up form a separate block from the 100100xxx range above.
        /// </summary>
        public const uint BRILELIN_E_GET_CTI_OBJECT_NULL = 100120001u;
        public const uint BRILELIN_E_GET_ANY_PORT_FAILED = 100120002u;
        public const uint BRILELIN_E_GET_IF_PORT_FAILED = 100120003u;
        public const uint BRILELIN_E_GET_DEVICE_PORT_FAILED = 100120004u;
        public const uint BRILELIN_E_GET_DEVICE_DATA_STREAM_PORT_FAILED = 100120005u;
        public const uint BRILELIN_E_GET_DEVICE_DATA_STREAM_FAILED = 100120006u;
        public const uint BRILELIN_E_GET_DEVICE_DATA_STREAM_COUNT_ZERO = 100120007u;
        public const uint BRILELIN_E_GET_DATA_STREAM_ID_FAILED = 100120008u;
        public const uint BRILELIN_E_OPEN_DATA_STREAM_FAILED = 100120009u;
        public const uint BRILELIN_E_NODEMAP_NULL = 100120010u;
        public const uint BRILELIN_E_PAYLOAD_SIZE_INVALID = 100120011u;
        public const uint BRILELIN_E_REGISTER_IMAGE_EVENT_FAILED = 100120012u;
        public const uint BRILELIN_E_CTI = 100120013u;
        public const uint BRILELIN_E_DS = 100120014u;
        public const uint BRILELIN_E_GEN_TL_EVENT = 100120015u;
        public const uint BRILELIN_E_BUF = 100120016u;

        /// <summary>
        /// Cdecl must match the native callback signature. The event struct arrives by reference
        /// and is only valid during the call, so copy out any fields needed later.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void fnOnEventDelegate(ref BrileLinEvent pstEvt, IntPtr pvUser);

        /// <summary>
        /// pvPayload is a native pointer that is valid only for the lifetime the native side gives
        /// it. With bAutoFree set in RegisterPayloadCallback, it should not be kept after the
        /// callback returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void fnOnPayloadDelegate(IntPtr pvPayload, IntPtr pvUser);

        public struct BrileLinChunkData                                 ///< English Chunk Data
        {
            public ulong ullId;         ///< English data ID
            public ulong ullLength;     ///< English Buffer length
            /// <summary>
            /// Points into native memory owned by the SDK, valid as long as the payload it came
            /// from. ullLength gives its byte count.
            /// </summary>
            public IntPtr pvData;        ///< English Buffer 
        } ;

        /// <summary>
        /// uCount gives the number of valid entries among the 256 fixed slots of astChunkData.
        /// </summary>
        public struct BrileLinChunkDataList                             ///< English Chunk Data List
        {
            public uint uCount;                           ///< English Number of node
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public BrileLinChunkData[] astChunkData;   ///< English Node data
        } ;

        public struct BrileLinImgPropertiesEx
        {
            public BrileLinPixelType ePixelFormat;           ///< chinese 像素格式
            public uint uWidth;                         ///< chinese 图像宽
            public uint uHeight;                        ///< chinese 图像高
            public uint uStep;                           ///< chinese 图像Step
            public ushort ushChannel;                       ///< chinese 图像通道数
            public BrileLinDataType eDataType;            ///< chinese 图像深度
        };

        public struct BrileLinPayloadPropertiesEx
        {
            public ulong ullFrameID;                 ///< chinese 图像帧ID
            /// <summary>
            /// One-byte bool to match the native flag. Without U1 the default 4-byte BOOL would
            /// shift every field after it.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool bIsComplete;               ///< chinese 图像完整性
            [MarshalAs(UnmanagedType.U1)]
            public bool bHasChunkData;             ///< chinese chunk 数据有效性
            public BrileLinPayloadMode ePayloadMode;                ///< chinese 数据类型
            public ulong ullWidth;                   ///< chinese 图像宽
            public ulong ullHeight;                  ///< chinese 图像高
            public ulong ullOffsetX;                 ///< chinese 图像ROI X
            public ulong ullOffsetY;                 ///< chinese 图像ROI Y
            public ulong ullPaddingX;                ///< chinese XPadding
            public ulong ullPaddingY;                ///< chinese YPadding
            public BrileLinPixelType ePixelType;                    ///< chinese 图像格式
            public uint uTimeStamp;                 ///< chinese 图像生成的时间戳
            public uint uCounter;                   ///< chinese 数据流counter
            public uint uFrameCounter;              ///< chinese 计数器值
            public float fExposure;                ///< chinese 图像曝光
            public float fGain;                    ///< chinese 图像增益
            public ulong ullLostPacketCount;                 /// 丢包数               \English number of lost package
            public ulong ullRequestResendPacketCount;        /// 请求重发的包数       \English number of resend request package
            public ulong ullResendPacketCount;               /// 重发数据包的数量     \English number of resend package
            /// <summary>
            /// Reserved tail that keeps the struct at the native size. Its contents are not
            /// interpreted here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] aucRsvExt;                  ///< chinese 保留字段
        }

        public struct BrileLinUsb3Info
        {
            /// <summary>
            /// C# char inside a struct with the default Ansi character set marshals as one byte,
            /// which keeps this status field at 1 byte and the struct at 577.
            /// </summary>
            public char ucStatus;                   ///< chinese 设备状态                    \~english Device status
            /// <summary>
            /// ByValTStr with SizeConst 64 holds at most 63 characters plus the terminating zero.
            /// Longer strings are cut when marshalled back to native memory.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucName;                   ///< chinese 设备名                      \~english Device name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucManufactureName;        ///< chinese 设备厂商名                  \~english Device manufacture name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucModelName;              ///< chinese 设备型号                    \~english Device model
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucVersion;                ///< chinese 设备号                      \~english Device version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucUserDefineName;         ///< chinese 设备用户自定义名            \~english Device user define name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucSerialNumber;           ///< chinese 设备序列号                  \~english Device serial number
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucGuid;                   ///< chinese 设备GUID                    \~english Device GUID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucUsb3Version;            ///< chinese 设备USB3版本号              \~english Device USB3 Version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucGenCPVersion;           ///< chinese 设备Gen CP版本号            \~english Device GenCP version
        } ;

        public struct BrileLinCLInfo
        {
            /// <summary>
            /// One-byte status field, marshalled as a single byte like ucStatus in
            /// BrileLinUsb3Info.
            /// </summary>
            public char ucCardStatus;                  ///< chinese 采集卡相关信息的状态        \~english acquisition card state
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardName;                  ///< chinese 采集卡名                    \~english acquisition card name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardManufacture;           ///< chinese 采集卡厂商名                \~english acquisition card manufacture
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardModel;                 ///< chinese 采集卡型号                  \~english acquisition card model
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardVersion;               ///< chinese 采集卡版本                  \~english acquisition card version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardUserDefineName;        ///< chinese 采集卡用户自定义名          \~english acquisition card user defined name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCardSerialNumber;          ///< chinese 采集卡序列号                \~english acquisition card serial number
            /// <summary>
            /// These two one-byte fields plus padding place uCamBaud at offset 388. Changing their
            /// types moves every later field.
            /// </summary>
            public char ucCamStatus;                   ///< chinese 相机相关信息              \~chinese camera state
            public char ucCamType;                     ///< chinese 相机类型                    \~english camera type
            public uint uCamBaud;                      ///< chinese 相机波特率                  \~english camera communication rate
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamManufacture;            ///< chinese 相机厂商名                  \~english camera manufacture
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamFamily;                 ///< chinese 相机家族名                  \~english camera family
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamModel;                  ///< chinese 相机型号                    \~english camera model
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamVersion;                ///< chinese 相机版本                    \~english camera version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamSerialNumber;           ///< chinese 相机序列号                  \~english camera serial number
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucCamSerialPort;             ///< chinese 相机串口标志                \~english camera port mark
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string aucCamProtocol;               ///< chinese 相机通信协议                \~english camera communication protocol
        } ;

        public struct BrileLinCXPInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public byte[] aucRsvExt;                 ///< chinese 预留                         \~english Reserved
        } ;

        public struct BrileLinGigEInfo
        {
            /// <summary>
            /// One-byte status at offset 0. The following strings start at offset 1, so the struct
            /// must not be given wider alignment or packing changes.
            /// </summary>
            public char ucStatus;                            ///< chinese 设备状态                    \~english Device status
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string aucName;                           ///< chinese 设备名                      \~english Device name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string aucManufactureName;                ///< chinese 设备厂商名                  \~english Device manufacture name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string aucModelName;                      ///< chinese 设备型号                    \~english Device model
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string aucVersion;                        ///< chinese 设备版本                    \~english Device version
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string aucUserDefineName;                 ///< chinese 设备用户自定义名            \~english Device user define name
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string aucSerialNumber;                   ///< chinese 设备序列号                  \~english Device serial number
            /// <summary>
            /// Exactly 6 bytes. Together with the preceding strings this ends at offset 199, and
            /// one padding byte aligns uDeviceIp to 200.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] aucDeviceMac;                      ///< chinese 设备MAC地址                 \~english Device MAC address
            /// <summary>
            /// Raw 32-bit address value copied from native memory. No byte-order conversion is done
            /// in this class.
            /// </summary>
            public uint uDeviceIp;                          ///< chinese 设备IP地址                  \~english Device IP address
            public uint uDeviceSubnetMask;                  ///< chinese 设备子网掩码                \~english Device subnet mask
            public uint uDeviceGateway;                     ///< chinese 设备网关                    \~english Device gateway
            public uint uAdapterIp;                         ///< chinese 主机网卡IP地址              \~english Host Network Adapter IP address
            public uint uAdapterMask;                       ///< chinese 主机网卡子网掩码            \~english Host Network Adapter mask
            /// <summary>
            /// A 260-byte name closes the struct at exactly 480 bytes, the size of stGigEInfo.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string aucAdapterName;                    ///< chinese 主机网卡名                  \~english Host Network Adapter name
        } ;

        /// <summary>
        /// Values 0 to 6 map to fixed element sizes: 1 byte (UCHAR, CHAR), 2 bytes (USHORT, SHORT),
        /// 4 bytes (INT, FLOAT) and 8 bytes (DOUBLE).
        /// </summary>
        public enum BrileLinDataType
        {
            BRILELIN_DATA_UCHAR = 0x00000,   ///< chinese 8位无符号整数                         \~english unsigned char numerical representation
            BRILELIN_DATA_CHAR = 0x00001,   ///< chinese 8位有符号整数                         \~english signed char numerical representation
            BRILELIN_DATA_USHORT = 0x00002,   ///< chinese 16为无符号整数                        \~english unsigned short numerical representation
            BRILELIN_DATA_SHORT = 0x00003,   ///< chinese 16位有符号整数                        \~english signed short numerical representation
            BRILELIN_DATA_INT = 0x00004,   ///< chinese 32位有符号整数                        \~english signed int numerical representation
            BRILELIN_DATA_FLOAT = 0x00005,   ///< chinese 32位浮点数                            \~english float numerical representation
            BRILELIN_DATA_DOUBLE = 0x00006,   ///< chinese 64位浮点数                            \~english double numerical representation
        } ;

        /// <summary>
        /// Field order and sizes must match the native layout byte for byte: 4 + 4 + 256 reserved +
        /// a 2048-byte union = 2312 bytes. DiscoveryDevices depends on this size for its buffer.
        /// </summary>
        public struct BrileLinDevInfo
        {
            public BrileLinTLType eTLType;                          ///< chinese 设备传输协议类型         \~english device transport layer protocol type
            public BrileLinDevType eDevType;                         ///< chinese 设备类型                 \~english device type
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] aucRsvExt;                        ///< chinese 保留字节                 \~english Reserved
            /// <summary>
            /// One marshalled 2048-byte array, the size of the largest member stCXPInfo. The other
            /// three names are read-only views of the same bytes (Mono refuses overlapping reference
            /// fields in an explicit layout). Only the member that matches eTLType holds meaningful
            /// data, and ByteToStruct reads only the first SizeOf bytes of it.
            /// </summary>
            public struct SciDeviceInfoUnion                      ///< chinese 数据                   \~english Device infomation
            {
                public byte[] stGigEInfo { get { return stCXPInfo; } }                      ///< chinese GigE设备信息             \~english GigE device information
                public byte[] stUsb3Info { get { return stCXPInfo; } }                      ///< chinese Usb3设备信息             \~english Usb3 device information
                public byte[] stCLInfo { get { return stCXPInfo; } }                        ///< chinese CL设备信息               \~english CameraLink device information
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
                public byte[] stCXPInfo;                       ///< chinese CXP设备信息              \~english CoaXPress device information
            } ;
            public SciDeviceInfoUnion unDevInfo;
        };

        /// <summary>
        /// uCount says how many of the 256 fixed slots are filled. The array length is always 256
        /// after marshalling, so iterate to uCount, not to astDevInfo.Length.
        /// </summary>
        public struct BrileLinDevInfoList
        {
            public uint uCount;                  ///< chinese 设备个数       \~english Number of devices
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public BrileLinDevInfo[] astDevInfo;         ///< chinese 设备数据       \~english device Infomation
        } ;

        public struct BrileLinImgProperties
        {
            public ulong ullWidth;                    ///< chinese 图像宽    \~english image width
            public ulong ullHeight;                   ///< chinese 图像高    \~english image height
            public ulong ullOffsetX;                  ///< chinese 图像偏移X \~english OffsetX
            public ulong ullOffsetY;                  ///< chinese 图像偏移Y \~english OffsetY
            public ulong ullPaddingX;                 ///< chinese 图像paddingX \~english paddingX
            public ulong ullPaddingY;                 ///< chinese 图像paddingY \~english paddingY
            public BrileLinPixelType ePixelType;                     ///< chinese 像素类     \~english pixel type
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] aucRsvExt;                   ///< chinese 保留字段         \~english Reserved
        } ;

        public struct BrileLinPayloadProperties
        {
            public ulong ullFrameID;                               ///< chinese 图像帧ID                 \~english Image frame ID
            /// <summary>
            /// One byte, like bHasChunkData below. Both must stay U1 to keep ullTimeStamp and the
            /// later fields in line with the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool bIsComplete;                              ///< chinese 图像完整性                 \~english Image completeness
            [MarshalAs(UnmanagedType.U1)]
            public bool bHasChunkData;                            ///< chinese chunk 数据有效性           \~english chunk data flag
            public ulong ullTimeStamp;                             ///< chinese 图像生成的时间戳           \~english Time stamp when image is generated 
            public BrileLinPayloadMode ePayloadMode;                                ///< chinese 数据类型                   \~english payload mode
            public BrileLinImgProperties stImgProperties;                             ///< chinese 图像属性结构体             \~english image properties
            public ulong ullLostPacketCount;                       ///< chinese 丢包数                      \~english lost package number
            public ulong ullRequestResendPacketCount;              ///< chinese 请求重发的包数              \~english apply for resending package number
            public ulong ullResendPacketCount;                     ///< chinese 重发数据包的数量            \~english resending package number
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] aucRsvExt;                               ///< chinese 保留字段                    \~english Reserved
        } ;

        public struct BrileLinRangeImgProperties
        {
            public uint uWidth;              ///<  chinese 图像宽
            public uint uHeight;                ///<  chinese 图像高
            public BrileLinDataType eDataType;             ///<  chinese 图像数据类型
            public double dMinVal;                 ///<  chinese 图像最小值
            public double dMaxVal;                 ///<  chinese 图像最大值
            public double dResolutionX;            ///<  chinese 图像X方向分辨率
            public double dResolutionY;            ///<  chinese 图像Y方向分辨率
            public double dResolutionZ;            ///<  chinese 图像Z方向分辨率
            public double dOffsetX;                ///<  chinese 坐标X方向偏移
            public double dOffsetY;                ///<  chinese 坐标Y方向偏移   
            public double dOffsetZ;                ///<  chinese 坐标Z方向偏移 
            public byte ucModelType;                ///<  chinese 图像3D算法模型类型
            /// <summary>
            /// 63 characters after the 1-byte ucModelType makes a 64-byte tail. ByValTStr keeps one
            /// of those bytes for the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 63)]
            public string aucRsvExt;                 ///<  chinese 保留字段
        };

        public struct BrileLinRecordInfo
        {
            public BrileLinPixelType ePixelType;                     ///< chinese 像素格式
            public uint uWidth;                   ///< chinese 图像宽
            public uint uHeight;                  ///< chinese 图像高
            public float fFrameRate;                    ///< chinese 帧率fps
            public uint uQuality;                    ///< chinese 质量因子0~100
            /// <summary>
            /// Backed by BrileLinRecordFormatType, where 0 means undefined and 1 means AVI.
            /// </summary>
            public BrileLinRecordFormatType uFormatType;                 ///< chinese 录像格式
            /// <summary>
            /// A string field with no MarshalAs attribute marshals as a pointer to an ANSI string,
            /// not as an inline buffer.
            /// </summary>
            public string  pcFilePath;                  ///< chinese 文件路径
        };
        #endregion

        #region 成员变量
        /// <summary>
        /// Every DllImport in this class loads this file name from the normal DLL search path, so
        /// the native library must sit beside the executable or on that path.
        /// </summary>
        protected const string BrileLinBase_dllPath = "BrileLinBase.dll";
        /// <summary>
        /// Native device handle owned by this instance. It is non-zero only between a successful
        /// CreateDevice and the next DeleteDevice.
        /// </summary>
        protected IntPtr m_hDev;
        #endregion

        #region DllImport C接口


        // Section: global
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetDriverVersion();

        /// <summary>
        /// The path is passed as an ANSI string, so characters outside the system code page may not
        /// survive marshalling.
        /// </summary>
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetSDKLogPath(string pcLogPath);

        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinDiscoverDevices(UInt32 tlType, IntPtr pstDevInfos);
        //获取网口设备
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGigESetDeviceIp(string pcDevSN, UInt32 uDevIp, UInt32 uDevSubnetMask, UInt32 uDevGateway);
        /// <summary>
        /// Address, mask and gateway are given as ANSI strings. The uint overload above takes the
        /// same settings as 32-bit numbers.
        /// </summary>
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGigESetDeviceIpEx(string pcDevSN, string pcDevIp, string pcDevSubNetMask, string pcDevGateway);
        //创建设备
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinCreateDevice(ref BrileLinDevInfo pstDevInfo, ref IntPtr ppvHDev);

        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinDeleteDevice(IntPtr pvHDev);

        /// <summary>
        /// The delegate is marshalled to a native function pointer that stays valid only while the
        /// managed delegate is alive.
        /// </summary>
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinRegisterEventCallback(IntPtr pvHDev, fnOnEventDelegate pfnCallback, IntPtr pvUser);

        /// <summary>
        /// bAutoFree is forced to a one-byte bool to match the native parameter. The default bool
        /// marshalling would send four bytes.
        /// </summary>
        [DllImport(BrileLinBase_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinRegisterPayloadCallback(IntPtr pvHDev, fnOnPayloadDelegate pfnCallback, IntPtr pvUser, [MarshalAs(UnmanagedType.U1)] bool bAutoFree);

        #endregion

        #region 通用功能
        // Section: global
        /// <summary>
        /// 获取SDK版本信息
        /// </summary>
        /// <returns></returns>
        public static UInt32 GetDriverVersion()
        {
            // Returns the native value unchanged. Its encoding is defined by the native library.
            return BrileLinGetDriverVersion();
        }

        /// <summary>
        /// 设置日志路径
        /// </summary>
        /// <param name="pcLogPath"></param>
        /// <returns></returns>
        public static UInt32 SetSDKLogPath(string pcLogPath)
        {
            return BrileLinSetSDKLogPath(pcLogPath);
        }

        #endregion

        #region 设备管理

        /// <summary>
        /// 发现枚举设备
        /// </summary>
        /// <param name="tlType"></param>
        /// <param name="devInfos"></param>
        /// <returns></returns>
        public static UInt32 DiscoveryDevices(UInt32 tlType, ref BrileLinDevInfoList devInfos)
        {
            IntPtr pDevInfoList = IntPtr.Zero;
            // The buffer holds the whole fixed-size list: each BrileLinDevInfo is 4 + 4 + 256 +
            // 2048 (largest union member) = 2312 bytes, times 256 entries = 591872 bytes, plus 4
            // for uCount = 591876 bytes. The native call writes into it, so it must be at least
            // this large.
            int devInfoListSize = Marshal.SizeOf(typeof(BrileLinDevInfoList));
            UInt32 nRet = 0;

            try
            {
                // AllocHGlobal throws OutOfMemoryException on failure instead of returning zero.
                // In that case pDevInfoList stays IntPtr.Zero and the finally block skips the free.
                pDevInfoList = Marshal.AllocHGlobal(devInfoListSize);
                // tlType is a bit mask of BrileLinTLType values. For example, BRILELIN_TL_GIGE |
                // BRILELIN_TL_USB3 = 0x0003 asks for both transport types in a single call.
                nRet = BrileLinDiscoverDevices(tlType, pDevInfoList);
                // devInfos is overwritten only on success. On any error code the caller's previous
                // list, count included, is kept as it was.
                if (nRet == BrileLinBase.BRILELIN_OK)
                {
                    // Only the first uCount entries of astDevInfo hold devices. The remaining
                    // entries, up to 256, are whatever the native side left in the unzeroed
                    // buffer.
                    devInfos = (BrileLinDevInfoList)Marshal.PtrToStructure(pDevInfoList, typeof(BrileLinDevInfoList));
                }
            }
            finally
            {
                // The buffer is freed on both the success and the exception path. The marshalled
                // copy in devInfos does not point into it, so freeing here is safe.
                if (pDevInfoList != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pDevInfoList);
                }
            }

            // Returns the native code unchanged: BRILELIN_OK (0) on success, otherwise one of the
            // BRILELIN_E_* constants.
            return nRet;
        }

        /// <summary>
        /// 获取网口设备信息
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="gigeInfo"></param>
        /// <returns></returns>
        public static UInt32 GetGigeInfo(BrileLinDevInfo devInfo, ref BrileLinGigEInfo gigeInfo)
        {
            // eTLType is a [Flags] enum, but this is an exact equality test. A value with any
            // other bit also set, such as BRILELIN_TL_CL_CAMONLY together with BRILELIN_TL_GIGE,
            // is rejected with BRILELIN_E_PARAM_INVALID and gigeInfo is left unchanged.
            if (devInfo.eTLType != BrileLinTLType.BRILELIN_TL_GIGE)
            {
                return BRILELIN_E_PARAM_INVALID;
            }

            // Marshal.SizeOf(BrileLinGigEInfo) is 480: 1 (status) + 64 + 32*3 + 16*2 + 6 (MAC) =
            // 199, padded to 200 for the uint fields, + 5*4 = 220, + 260 (adapter name) = 480. So
            // it fits in the 2048 bytes of stGigEInfo, and ByteToStruct never returns null here.
            gigeInfo = (BrileLinGigEInfo)ByteToStruct(devInfo.unDevInfo.stGigEInfo, typeof(BrileLinGigEInfo));

            return BrileLinBase.BRILELIN_OK;
        }

        /// <summary>
        /// 获取USB3设备信息
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="u3vInfo"></param>
        /// <returns></returns>
        public static UInt32 GetUsb3Info(BrileLinDevInfo devInfo, ref BrileLinUsb3Info u3vInfo)
        {
            // Exact match on BRILELIN_TL_USB3 only. On mismatch the ref argument keeps whatever
            // the caller passed in.
            if (devInfo.eTLType != BrileLinTLType.BRILELIN_TL_USB3)
            {
                return BRILELIN_E_PARAM_INVALID;
            }

            // BrileLinUsb3Info is 1 + 9*64 = 577 bytes, within the 2048 of stUsb3Info. Growing it
            // past 2048 makes ByteToStruct return null, and the unboxing cast then throws.
            u3vInfo = (BrileLinUsb3Info)ByteToStruct(devInfo.unDevInfo.stUsb3Info, typeof(BrileLinUsb3Info));

            return BrileLinBase.BRILELIN_OK;
        }

        /// <summary>
        /// 获取CL相机设备信息
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="clInfo"></param>
        /// <returns></returns>
        public static UInt32 GetClInfo(BrileLinDevInfo devInfo, ref BrileLinCLInfo clInfo)
        {
            // Exact match on BRILELIN_TL_CL. A device reported with BRILELIN_TL_CL_CAMONLY, alone
            // or combined, does not pass this check.
            if (devInfo.eTLType != BrileLinTLType.BRILELIN_TL_CL)
            {
                return BRILELIN_E_PARAM_INVALID;
            }

             // BrileLinCLInfo is 1032 bytes: 1 + 6*64 = 385, + 2 single-byte fields = 387, padded
             // to 388 for uCamBaud, + 4 = 392, + 6*64 = 776, + 256 = 1032. This fits in stCLInfo.
             clInfo = (BrileLinCLInfo)ByteToStruct(devInfo.unDevInfo.stCLInfo, typeof(BrileLinCLInfo));

            return BrileLinBase.BRILELIN_OK;
        }


        /// <summary>
        /// 获取CXP相机设备信息
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="cxpInfo"></param>
        /// <returns></returns>
        public static UInt32 GetCxpInfo(BrileLinDevInfo devInfo, ref BrileLinCXPInfo cxpInfo)
        {
            // Exact match on BRILELIN_TL_CXP. On mismatch cxpInfo is not written.
            if (devInfo.eTLType != BrileLinTLType.BRILELIN_TL_CXP)
            {
                return BRILELIN_E_PARAM_INVALID;
            }

            // BrileLinCXPInfo is a single 2048-byte reserved array, so the result is only a copy
            // of the raw union bytes.
            cxpInfo = (BrileLinCXPInfo)ByteToStruct(devInfo.unDevInfo.stCXPInfo, typeof(BrileLinCXPInfo));

            return BrileLinBase.BRILELIN_OK;
        }

        /// <summary>
        /// 设置设备IP地址
        /// </summary>
        /// <param name="pcDevSN"></param>
        /// <param name="uDevIp"></param>
        /// <param name="uDevSubnetMask"></param>
        /// <param name="uDevGateway"></param>
        /// <returns></returns>
        public static UInt32 GigESetDeviceIp(string pcDevSN, UInt32 uDevIp, UInt32 uDevSubnetMask, UInt32 uDevGateway)
        {
            // Addresses are raw 32-bit values passed unchanged. pcDevSN selects the device by
            // serial number, and no device handle is needed.
            return BrileLinGigESetDeviceIp(pcDevSN, uDevIp, uDevSubnetMask, uDevGateway);
        }

        /// <summary>
        /// 设置设备IP地址
        /// </summary>
        /// <param name="pcDevSN"></param>
        /// <param name="pcDevIp"></param>
        /// <param name="pcDevSubNetMask"></param>
        /// <param name="pcDevGateway"></param>
        /// <returns></returns>
        public static UInt32 GigESetDeviceIpEx(string pcDevSN, string pcDevIp, string pcDevSubNetMask, string pcDevGateway)
        {
            // String form of GigESetDeviceIp. All four arguments are marshalled as ANSI strings.
            return BrileLinGigESetDeviceIpEx(pcDevSN, pcDevIp, pcDevSubNetMask, pcDevGateway);
        }


        /// <summary>
        /// 创建设备实例
        /// </summary>
        /// <param name="pstDevInfo"></param>
        /// <returns></returns>
        public UInt32 CreateDevice(ref BrileLinDevInfo pstDevInfo)
        {
           // The native call writes the new handle into m_hDev. Calling this again without
           // DeleteDevice replaces the stored handle, and the previous one is no longer reachable
           // from this instance.
           return BrileLinCreateDevice(ref pstDevInfo, ref m_hDev);            
        }

        /// <summary>
        /// 删除设备实例
        /// </summary>
        /// <returns></returns>
        public UInt32 DeleteDevice()
        {
            // m_hDev is passed as is, including when it is IntPtr.Zero because no device was
            // created or it was already deleted. The native return code then reports the outcome.
            UInt32 nRet = BrileLinDeleteDevice(m_hDev);

            // The handle is cleared whatever nRet is, so after this call the instance never reuses
            // the old handle, even if deletion failed.
            m_hDev = System.IntPtr.Zero;

            return nRet;
        }


        #endregion

        #region 构造函数
        public BrileLinBase()
        {
            // IntPtr.Zero marks "no device". CreateDevice sets the handle and DeleteDevice resets
            // it to zero.
            m_hDev = IntPtr.Zero;
        }
        #endregion

        #region 其他函数

        /// <summary>
        /// 字节格式转结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Object ByteToStruct(Byte[] bytes, Type type)
        {
            // Returns null instead of throwing when the array is shorter than the struct. The
            // Get*Info callers unbox the result straight to a struct type, so a too-short array
            // makes them throw NullReferenceException rather than return an error code. A null
            // array throws at the length check.
            int size = Marshal.SizeOf(type);

            // Only the first Marshal.SizeOf(type) bytes are read, so a longer array is fine. Each
            // union member in BrileLinDevInfo is a view of the same 2048 bytes, and the structs
            // read from it take GigE 480, USB3 577, CL 1032, CXP 2048 bytes.
            if (size > bytes.Length)
            {
                return null;
            }

            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间
            Marshal.Copy(bytes, 0, structPtr, size);

            //将内存空间转换为目标结构体
            Object obj = Marshal.PtrToStructure(structPtr, type);
            //释放内存空间
            Marshal.FreeHGlobal(structPtr);
            // The returned object is boxed. Casting it to the wrong struct type throws
            // InvalidCastException.
            return obj;
        }

        /// <summary>
        /// 结构体转字节
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] StructToByte(Object obj)
        {
            // Marshal.SizeOf needs a marshalable struct or formatted class. Passing null or a type
            // without a marshalable layout throws. The byte count is the unmanaged size, which
            // differs from the managed size for string and array fields.
            int objSize = Marshal.SizeOf(obj);
            // The result is always exactly the unmanaged size of obj, so ByteToStruct with the
            // same type reads it back in full.
            byte[] b = new byte[objSize];

            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(objSize);
            //将结构体拷到分配好的内存空间
            Marshal.StructureToPtr(obj, structPtr, false);
            //从内存空间拷到byte数组
            Marshal.Copy(structPtr, b, 0, objSize);
            //释放内存空间
            Marshal.FreeHGlobal(structPtr);

            // The byte array is independent of the freed buffer.
            return b;
        }

        #endregion

        #region 事件处理
        public UInt32 RegisterEventCallback(fnOnEventDelegate pfnCallback, IntPtr pvUser)
        {
            // The native side keeps a function pointer made from pfnCallback. The caller must hold
            // a reference to the delegate for as long as callbacks can arrive, or the garbage
            // collector may collect it and the next callback hits a freed thunk. Requires
            // CreateDevice to have set m_hDev first.
            return BrileLinRegisterEventCallback(m_hDev, pfnCallback, pvUser);
        }
        #endregion

        #region 图像回调
        public UInt32 RegisterPayloadCallback(fnOnPayloadDelegate pfnCallback, IntPtr pvUser, Boolean bAutoFree)
        {
            // Same lifetime rule as the event callback: keep the delegate referenced while the
            // device can still deliver payloads. bAutoFree is sent as a one-byte bool.
            return BrileLinRegisterPayloadCallback(m_hDev, pfnCallback, pvUser, bAutoFree);
        }
        #endregion
    }
}
