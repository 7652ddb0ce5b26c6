/*
 * Wraps the native library BrileLin.dll so that .NET code can open a device, grab frames, read and
 * write named nodes, record, and turn frames into bitmaps. Each instance method passes m_hDev as
 * the first native argument and returns the native uint status unchanged, with 0 taken as success.
 * The static Payload methods need no device and work on the payload pointer that Grab writes out,
 * which FreePayload later takes back. GetNodes and GetNodesEx copy node records through a
 * temporary unmanaged buffer. PayloadToBitmap and the ManualFree converters call the native
 * converter twice: first with a null destination to learn the size, then with a buffer of that
 * size.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;

namespace ObvaRix.Net
{
    /// <summary>
    /// BrileLin class
    /// </summary>
    public class BrileLin : BrileLinBase
    {
        /// <summary>
        /// Static, so it can be called before any device call; the version value comes straight
        /// from the native function.
        /// </summary>
        public static uint GetSDKVersion()
        {
            return BrileLinGetSDKVersion();
        }

        /// <summary>
        /// None of the instance wrappers keep managed state, so any order the native library needs
        /// between open, grab and close calls is checked only on the native side.
        /// </summary>
        public uint OpenDevice()
        {
            return BrileLinOpenDevice(m_hDev);
        }

        public uint CloseDevice()
        {
            return BrileLinCloseDevice(m_hDev);
        }

        /// <summary>
        /// The native result is read as a one-byte boolean, as the I1 return attribute on the
        /// import declares.
        /// </summary>
        public Boolean IsDeviceOpened()
        {
            return BrileLinIsDeviceOpened(m_hDev);
        }

        /// <summary>
        /// The CL camera calls use the same m_hDev as OpenDevice, but nothing in this class ties
        /// the two open states together.
        /// </summary>
        public uint CLOpenCamera()
        {
            return BrileLinCLOpenCamera(m_hDev);
        }

        public uint CLCloseCamera()
        {
            return BrileLinCLCloseCamera(m_hDev);
        }

        public Boolean CLIsCameraOpened()
        {
            return BrileLinCLIsCameraOpened(m_hDev);
        }

        public Boolean IsGrabbing()
        {
            return BrileLinIsGrabbing(m_hDev);
        }

        /// <summary>
        /// Getters write their result through the ref argument into a variable the caller supplies;
        /// the returned uint only tells whether the native call succeeded.
        /// </summary>
        public uint GetGrabStrategy(ref BrileLinGrabStrategy peGrabStrategy)
        {
            return BrileLinGetGrabStrategy(m_hDev, ref peGrabStrategy);
        }

        public uint SetGrabStrategy(BrileLinGrabStrategy eGrabStrategy)
        {
            return BrileLinSetGrabStrategy(m_hDev, eGrabStrategy);
        }

        public uint GetGrabTimeout(ref uint puTimeout)
        {
            return BrileLinGetGrabTimeout(m_hDev, ref puTimeout);
        }

        public uint SetGrabTimeout(uint uTimeout)
        {
            return BrileLinSetGrabTimeout(m_hDev, uTimeout);
        }

        /// <summary>
        /// The buffer count and the timeout are plain uint values handed to the native side without
        /// any range check here.
        /// </summary>
        public uint GetGrabBufferCount(ref uint puBufferCount)
        {
            return BrileLinGetGrabBufferCount(m_hDev, ref puBufferCount);
        }

        public uint SetGrabBufferCount(uint uBufferCount)
        {
            return BrileLinSetGrabBufferCount(m_hDev, uBufferCount);
        }

        /// <summary>
        /// StartGrabbing and StopGrabbing forward only m_hDev; IsGrabbing is a separate native
        /// query.
        /// </summary>
        public uint StartGrabbing()
        {
            return BrileLinStartGrabbing(m_hDev);
        }

        public uint StopGrabbing()
        {
            return BrileLinStopGrabbing(m_hDev);
        }

        /// <summary>
        /// On success ppvPayload holds a native pointer to one frame, which is the input for the
        /// static Payload methods, InputOneFrame and FreePayload.
        /// </summary>
        public uint Grab(ref IntPtr ppvPayload)
        {
            return BrileLinGrab(m_hDev, ref ppvPayload);
        }

        /// <summary>
        /// Takes the pointer that Grab wrote out, together with the same m_hDev; it does not free
        /// buffers from the ManualFree converters, which belong to FreeData.
        /// </summary>
        public uint FreePayload(IntPtr pvPayload)
        {
            return BrileLinFreePayload(m_hDev, pvPayload);
        }

        /// <summary>
        /// Forwards only m_hDev and makes no change to any managed state.
        /// </summary>
        public uint ClearPayloadBuffer()
        {
            return BrileLinClearPayloadBuffer(m_hDev);
        }

        /// <summary>
        /// Node accessors look a node up by its string key, and the key is marshalled as an ANSI
        /// string, as CharSet.Ansi on the import sets.
        /// </summary>
        public uint GetNodeIntValue(String pcKey, ref BrileLinNodeIntVal pstValue)
        {
            return BrileLinGetNodeIntValue(m_hDev, pcKey, ref pstValue);
        }

        public uint SetNodeIntValue(String pcKey, Int64 llValue)
        {
            return BrileLinSetNodeIntValue(m_hDev, pcKey, llValue);
        }

        public uint GetNodeFloatValue(String pcKey, ref BrileLinNodeFloatVal pstValue)
        {
            return BrileLinGetNodeFloatValue(m_hDev, pcKey, ref pstValue);
        }

        public uint SetNodeFloatValue(String pcKey, double dValue)
        {
            return BrileLinSetNodeFloatValue(m_hDev, pcKey, dValue);
        }

        public uint GetNodeBoolValue(String pcKey, ref Boolean pbValue)
        {
            return BrileLinGetNodeBoolValue(m_hDev, pcKey, ref pbValue);
        }

        public uint SetNodeBoolValue(String pcKey, Boolean bValue)
        {
            return BrileLinSetNodeBoolValue(m_hDev, pcKey, bValue);
        }

        /// <summary>
        /// The string value comes back inside a BrileLinNodeStringVal struct, filled in place
        /// through the ref argument.
        /// </summary>
        public uint GetNodeStringValue(String pcKey, ref BrileLinNodeStringVal pstValue)
        {
            return BrileLinGetNodeStringValue(m_hDev, pcKey, ref pstValue);
        }

        public uint SetNodeStringValue(String pcKey, String pcValue)
        {
            return BrileLinSetNodeStringValue(m_hDev, pcKey, pcValue);
        }

        public uint GetNodeEnumValue(String pcKey, ref BrileLinNodeEnumVal pstValue)
        {
            return BrileLinGetNodeEnumValue(m_hDev, pcKey, ref pstValue);
        }

        /// <summary>
        /// An enum node can be set either by its integer value here or by its text name through
        /// SetNodeEnumValueByString.
        /// </summary>
        public uint SetNodeEnumValue(String pcKey, Int64 llValue)
        {
            return BrileLinSetNodeEnumValue(m_hDev, pcKey, llValue);
        }

        public uint SetNodeEnumValueByString(String pcKey, String pcValue)
        {
            return BrileLinSetNodeEnumValueByString(m_hDev, pcKey, pcValue);
        }

        /// <summary>
        /// Command nodes take a key but no value; the call itself is the action.
        /// </summary>
        public uint SetNodeCommandValue(String pcKey)
        {
            return BrileLinSetNodeCommandValue(m_hDev, pcKey);
        }

        /// <summary>
        /// Two-call pattern: with a null array, puNodesCount is only filled with the count. The
        /// caller then passes an array of at least that many elements, with puNodesCount as the
        /// capacity.
        /// </summary>
        public uint GetNodes(ref BrileLinNode[] pstNodes, ref uint puNodesCount)
        {
            if (null == pstNodes)
            {
                // IntPtr.Zero tells the native side there is no destination buffer, so only the
                // count is written back.
                return BrileLinGetNodes(m_hDev, System.IntPtr.Zero, ref puNodesCount);
            }

            IntPtr pTemp = IntPtr.Zero;
            // The marshalled size of one record sets the stride inside the unmanaged buffer, and
            // it can differ from the managed layout.
            Int32 sizeNode = Marshal.SizeOf(typeof(BrileLinNode));
            try
            {
                // The buffer holds puNodesCount records; for example, with a 100-byte record and a
                // count of 3, 300 bytes are allocated. The product is cast to Int32 before
                // allocation.
                pTemp = Marshal.AllocHGlobal(sizeNode * (Int32)(puNodesCount));
                uint ret = BrileLinGetNodes(m_hDev, pTemp, ref puNodesCount);
                if (ret == 0)
                {
                    // The loop runs to the count as written back by the native call, so pstNodes
                    // must have at least that many slots or the indexer throws, and the finally
                    // block still frees the buffer.
                    for (Int32 i = 0; i < puNodesCount; ++i)
                    {
                        // The base address is widened to Int64 before the offset is added, so
                        // 64-bit addresses survive; with 100-byte records, element 2 starts 200
                        // bytes in.
                        IntPtr pTemp2 = new IntPtr((Int64)pTemp + i * sizeNode);
                        // PtrToStructure copies each record into the managed array, so the array
                        // stays valid after the buffer is freed.
                        pstNodes[i] = (BrileLinNode)(Marshal.PtrToStructure(pTemp2, typeof(BrileLinNode)));
                    }
                }
                return ret;
            }
            finally
            {
                // pTemp stays IntPtr.Zero if AllocHGlobal throws, and the check skips the free in
                // that case.
                if (pTemp != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pTemp);
                }
            }
        }

        /// <summary>
        /// These four metadata queries write an enum describing the keyed node into the caller's
        /// variable.
        /// </summary>
        public uint GetNodeType(String pcKey, ref BrileLinNodeType peType)
        {
            return BrileLinGetNodeType(m_hDev, pcKey, ref peType);
        }

        public uint GetNodeNamespace(String pcKey, ref BrileLinNodeNamespace peNamespace)
        {
            return BrileLinGetNodeNamespace(m_hDev, pcKey, ref peNamespace);
        }

        public uint GetNodeVisibility(String pcKey, ref BrileLinNodeVisibility peVisibility)
        {
            return BrileLinGetNodeVisibility(m_hDev, pcKey, ref peVisibility);
        }

        public uint GetNodeAccessMode(String pcKey, ref BrileLinNodeAccessMode peAccessMode)
        {
            return BrileLinGetNodeAccessMode(m_hDev, pcKey, ref peAccessMode);
        }

        /// <summary>
        /// The file name is passed as an ANSI string; any file format and path rules are set by the
        /// native side.
        /// </summary>
        public uint FeatureSave(String pcFilename)
        {
            return BrileLinFeatureSave(m_hDev, pcFilename);
        }

        public uint FeatureLoad(String pcFilename)
        {
            return BrileLinFeatureLoad(m_hDev, pcFilename);
        }

        /// <summary>
        /// Each Ex variant passes a BrileLinXmlType value straight through ahead of the key and
        /// otherwise mirrors its counterpart without the suffix.
        /// </summary>
        public uint GetNodeIntValueEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeIntVal pstValue)
        {
            return BrileLinGetNodeIntValueEx(m_hDev, eXmlType, pcKey, ref pstValue);
        }

        public uint SetNodeIntValueEx(BrileLinXmlType eXmlType, String pcKey, Int64 llValue)
        {
            return BrileLinSetNodeIntValueEx(m_hDev, eXmlType, pcKey, llValue);
        }

        public uint GetNodeFloatValueEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeFloatVal pstValue)
        {
            return BrileLinGetNodeFloatValueEx(m_hDev, eXmlType, pcKey, ref pstValue);
        }

        public uint SetNodeFloatValueEx(BrileLinXmlType eXmlType, String pcKey, double dValue)
        {
            return BrileLinSetNodeFloatValueEx(m_hDev, eXmlType, pcKey, dValue);
        }

        public uint GetNodeBoolValueEx(BrileLinXmlType eXmlType, String pcKey, ref Boolean pbValue)
        {
            return BrileLinGetNodeBoolValueEx(m_hDev, eXmlType, pcKey, ref pbValue);
        }

        public uint SetNodeBoolValueEx(BrileLinXmlType eXmlType, String pcKey, Boolean bValue)
        {
            return BrileLinSetNodeBoolValueEx(m_hDev, eXmlType, pcKey, bValue);
        }

        public uint GetNodeStringValueEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeStringVal pstValue)
        {
            return BrileLinGetNodeStringValueEx(m_hDev, eXmlType, pcKey, ref pstValue);
        }

        public uint SetNodeStringValueEx(BrileLinXmlType eXmlType, String pcKey, String pcValue)
        {
            return BrileLinSetNodeStringValueEx(m_hDev, eXmlType, pcKey, pcValue);
        }

        public uint GetNodeEnumValueEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeEnumVal pstValue)
        {
            return BrileLinGetNodeEnumValueEx(m_hDev, eXmlType, pcKey, ref pstValue);
        }

        public uint SetNodeEnumValueEx(BrileLinXmlType eXmlType, String pcKey, Int64 llValue)
        {
            return BrileLinSetNodeEnumValueEx(m_hDev, eXmlType, pcKey, llValue);
        }

        public uint SetNodeEnumValueByStringEx(BrileLinXmlType eXmlType, String pcKey, String pcValue)
        {
            return BrileLinSetNodeEnumValueByStringEx(m_hDev, eXmlType, pcKey, pcValue);
        }

        public uint SetNodeCommandValueEx(BrileLinXmlType eXmlType, String pcKey)
        {
            return BrileLinSetNodeCommandValueEx(m_hDev, eXmlType, pcKey);
        }

        /// <summary>
        /// Same two-call count-then-fill pattern as GetNodes, with eXmlType added to both native
        /// calls.
        /// </summary>
        public uint GetNodesEx(BrileLinXmlType eXmlType, ref BrileLinNode[] pstNodes, ref uint puNodesCount)
        {
            if (null == pstNodes)
            {
                return BrileLinGetNodesEx(m_hDev, eXmlType, System.IntPtr.Zero, ref puNodesCount);
            }

            IntPtr pTemp = IntPtr.Zero;
            Int32 sizeNode = Marshal.SizeOf(typeof(BrileLinNode));
            try
            {
                // As in GetNodes, the allocation uses the caller's puNodesCount as the capacity of
                // the array they passed.
                pTemp = Marshal.AllocHGlobal(sizeNode * (Int32)(puNodesCount));
                uint ret = BrileLinGetNodesEx(m_hDev, eXmlType, pTemp, ref puNodesCount);
                if (ret == 0)
                {
                    // The copy loop uses the count written back by the native call, so pstNodes
                    // must be at least that long.
                    for (Int32 i = 0; i < puNodesCount; ++i)
                    {
                        IntPtr pTemp2 = new IntPtr((Int64)pTemp + i * sizeNode);
                        pstNodes[i] = (BrileLinNode)(Marshal.PtrToStructure(pTemp2, typeof(BrileLinNode)));
                    }
                }
                return ret;
            }
            finally
            {
                // The unmanaged buffer is freed on every path, including when the copy loop
                // throws.
                if (pTemp != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pTemp);
                }
            }
        }

        public uint GetNodeTypeEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeType peType)
        {
            return BrileLinGetNodeTypeEx(m_hDev, eXmlType, pcKey, ref peType);
        }

        public uint GetNodeNamespaceEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeNamespace peNamespace)
        {
            return BrileLinGetNodeNamespaceEx(m_hDev, eXmlType, pcKey, ref peNamespace);
        }

        public uint GetNodeVisibilityEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeVisibility peVisibility)
        {
            return BrileLinGetNodeVisibilityEx(m_hDev, eXmlType, pcKey, ref peVisibility);
        }

        public uint GetNodeAccessModeEx(BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeAccessMode peAccessMode)
        {
            return BrileLinGetNodeAccessModeEx(m_hDev, eXmlType, pcKey, ref peAccessMode);
        }

        /// <summary>
        /// Saving and loading features for one eXmlType take a file name marshalled as ANSI.
        /// </summary>
        public uint FeatureSaveEx(BrileLinXmlType eXmlType, String pcFileName)
        {
            return BrileLinFeatureSaveEx(m_hDev, eXmlType, pcFileName);
        }

        public uint FeatureLoadEx(BrileLinXmlType eXmlType, String pcFilename)
        {
            return BrileLinFeatureLoadEx(m_hDev, eXmlType, pcFilename);
        }

        /// <summary>
        /// The record settings struct is passed by value, so later changes to the caller's copy do
        /// not reach the native side.
        /// </summary>
        public uint StartRecord(BrileLinRecordInfo stRecordInfo)
        {
            return BrileLinStartRecord(m_hDev, stRecordInfo);
        }

        /// <summary>
        /// Takes a payload pointer from Grab, the same kind of pointer the static Payload methods
        /// read.
        /// </summary>
        public uint InputOneFrame(IntPtr pvPayload)
        {
            return BrileLinInputOneFrame(m_hDev, pvPayload);
        }

        public uint StopRecord()
        {
            return BrileLinStopRecord(m_hDev);
        }

        /// <summary>
        /// The transfer statistics are written into the caller's struct through the ref argument.
        /// </summary>
        public uint GetNetTransInfo(ref BrileLinNetTransInfo pstNetTransInfo)
        {
            return BrileLinGetNetTransInfo(m_hDev, ref pstNetTransInfo);
        }

        /// <summary>
        /// Static: reads the frame's description from the payload pointer alone, without m_hDev.
        /// </summary>
        public static uint PayloadGetProperties(IntPtr pvPayload, ref BrileLinPayloadProperties pstPayloadProperties)
        {
            return BrileLinPayloadGetProperties(pvPayload, ref pstPayloadProperties);
        }

        /// <summary>
        /// Same as PayloadGetProperties but fills the larger BrileLinPayloadPropertiesEx struct.
        /// </summary>
        public static uint PayloadGetPropertiesEx(IntPtr pvPayload, ref BrileLinPayloadPropertiesEx pstPayloadProperties)
        {
            return BrileLinPayloadGetPropertiesEx(pvPayload, ref pstPayloadProperties);
        }

        /// <summary>
        /// Writes a pointer to the raw image bytes through ppvImgData; PayloadToBitmap uses it as
        /// the source for conversion.
        /// </summary>
        public static uint PayloadGetImageData(IntPtr pvPayload, ref IntPtr ppvImgData)
        {
            return BrileLinPayloadGetImageData(pvPayload, ref ppvImgData);
        }

        /// <summary>
        /// Builds a GDI+ Bitmap from a complete 2D payload: mono pixel types become an 8-bit grey
        /// indexed bitmap, and any other type becomes 24-bit BGR. bitmapImg is replaced only on
        /// success.
        /// </summary>
        public static uint PayloadToBitmap(
            IntPtr payload,
            ref Bitmap bitmapImg
            )
        {
            // A fresh struct is passed by ref so the native call can fill every field.
            BrileLinPayloadProperties attr;
            attr = new BrileLinPayloadProperties();
            UInt32 ret = PayloadGetProperties(payload, ref attr);
            if (0 != ret)
            {
                return ret;
            }


            // These fields are copied into locals before the checks and the bitmap sizing; the
            // conversion calls still take attr.stImgProperties by ref.
            Boolean bComplete = attr.bIsComplete;
            BrileLinPayloadMode payloadMode = attr.ePayloadMode;
            BrileLinPixelType pixelType = attr.stImgProperties.ePixelType;
            UInt64 width = attr.stImgProperties.ullWidth;
            UInt64 height = attr.stImgProperties.ullHeight;

            // only for 2D image
            if (false == bComplete || payloadMode != BrileLinPayloadMode.BRILELIN_PAYLOAD_MODE_2D)
            {
                // An incomplete frame or a payload that is not in 2D mode gets BRILELIN_E_UNKNOWN,
                // and bitmapImg is left unchanged.
                return BRILELIN_E_UNKNOWN;
            }

            // get image data
            IntPtr imgDataPtr = IntPtr.Zero;
            // This calls the native import directly, which does the same as the public
            // PayloadGetImageData wrapper.
            ret = BrileLinPayloadGetImageData(payload, ref imgDataPtr);
            if (0 != ret)
            {
                return ret;
            }

            // convert image
            Int64 imgSize = 0;

            // Fourteen mono and packed-mono pixel types take the Mono8 branch, so every one of
            // them ends up as one byte per pixel.
            if (BrileLinPixelType.BRILELIN_PIXEL_Mono1p == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono2p == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono4p == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono8s == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono8 == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono10 == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono10p == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono12 == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono12p == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono14 == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono16 == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono10Packed == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono12Packed == pixelType ||
                BrileLinPixelType.BRILELIN_PIXEL_Mono14p == pixelType
                )
            {
                // The call with IntPtr.Zero as destination only writes the number of bytes needed
                // into imgSize; bZoom is passed as true.
                ret = PayloadConvertImage(ref attr.stImgProperties, imgDataPtr, BrileLinPixelType.BRILELIN_PIXEL_Mono8, true, IntPtr.Zero, ref imgSize);
                if (ret != 0)
                {
                    // A failed size query returns its error code, and bitmapImg is left as it was.
                    return ret;
                }

                // malloc image
                IntPtr imgConvertedDataPtr = Marshal.AllocHGlobal((Int32)imgSize);
                // The try block makes sure the unmanaged buffer is freed even if building the
                // bitmap throws.
                try
                {
                    // The same arguments as the size query, now with the real buffer; imgSize is
                    // passed by ref again and may be rewritten.
                    ret = PayloadConvertImage(ref attr.stImgProperties, imgDataPtr, BrileLinPixelType.BRILELIN_PIXEL_Mono8, true, imgConvertedDataPtr, ref imgSize);
                    if (ret == 0)
                    {
                        // The converted bytes are copied to a managed array, and imgSize is cast
                        // to Int32 for the copy length.
                        byte[] bytes = new byte[imgSize];
                        Marshal.Copy(imgConvertedDataPtr, bytes, 0, (Int32)imgSize);

                        // The bitmap takes its size from the payload properties, and both 64-bit
                        // values are narrowed to Int32. It replaces bitmapImg only once it is whole.
                        Bitmap bitmap = new Bitmap(
                            (Int32)width,
                            (Int32)height,
                            PixelFormat.Format8bppIndexed
                            );

                        // The lock covers the whole image in the same 8bpp format, so Scan0 and
                        // Stride describe the bitmap's own memory.
                        BitmapData bitmapData =
                            bitmap.LockBits(
                            new Rectangle(0, 0, (Int32)width, (Int32)height),
                            ImageLockMode.WriteOnly,
                            PixelFormat.Format8bppIndexed
                            );

                        // The converted bytes are copied a row at a time: GDI+ pads each row to a
                        // multiple of 4 bytes, so a width of 641 gives a stride of 644.
                        for (Int32 y = 0; y < (Int32)height; y++)
                            Marshal.Copy(bytes, y * (Int32)width, bitmapData.Scan0 + y * bitmapData.Stride, (Int32)width);
                        // UnlockBits must come before the palette is changed or the bitmap is
                        // handed out; the pixel writes are committed here.
                        bitmap.UnlockBits(bitmapData);

                        // Bitmap.Palette returns a copy, so the grey ramp takes effect only when
                        // the copy is assigned back below; for example, index 128 becomes
                        // RGB(128,128,128).
                        ColorPalette pal = bitmap.Palette;
                        for (int i = 0; i < 256; i++)
                        {
                            pal.Entries[i] = Color.FromArgb(i, i, i);
                        }
                        bitmap.Palette = pal;
                        // The caller's reference changes only here, after the pixels and the
                        // palette are both in place.
                        bitmapImg = bitmap;
                    }
                }
                catch (System.Exception)
                {
                    // Any exception, for example the ArgumentException that Bitmap throws for a
                    // zero width, is reported as BRILELIN_E_UNKNOWN instead of being thrown.
                    ret = BRILELIN_E_UNKNOWN;
                }
                finally
                {
                    // The converted buffer is freed whether the conversion succeeded, failed or
                    // threw, since only the managed copy is kept.
                    Marshal.FreeHGlobal(imgConvertedDataPtr);
                }
            }
            else
            {
                // Every pixel type that is not in the mono list above is converted to BGR8, the byte
                // order of a 24bpp bitmap. The first call with a null destination only queries the size.
                ret = PayloadConvertImage(ref attr.stImgProperties, imgDataPtr, BrileLinPixelType.BRILELIN_PIXEL_BGR8, true, IntPtr.Zero, ref imgSize);
                // If the BGR size query fails, nothing is converted, and its error code is
                // returned at the end.
                if (0 == ret)
                {
                    // malloc image
                    IntPtr imgConvertedDataPtr = Marshal.AllocHGlobal((Int32)imgSize);
                    // As in the mono branch, the try block guarantees the unmanaged buffer is
                    // released.
                    try
                    {
                        // The second call fills the buffer with BGR8 data of the size just
                        // queried.
                        ret = PayloadConvertImage(ref attr.stImgProperties, imgDataPtr, BrileLinPixelType.BRILELIN_PIXEL_BGR8, true, imgConvertedDataPtr, ref imgSize);
                        if (ret == 0)
                        {
                            // The whole converted image is copied into a managed array before the
                            // rows are written.
                            byte[] bytes = new byte[imgSize];
                            Marshal.Copy(imgConvertedDataPtr, bytes, 0, (Int32)imgSize);

                            // 3-channel image, copied a row at a time into the padded stride
                            Bitmap bitmap = new Bitmap((Int32)width, (Int32)height, PixelFormat.Format24bppRgb);

                            // Format24bppRgb stores bytes in B, G, R order in memory, which
                            // matches the BGR8 output, so no channel swap is needed.
                            BitmapData bitmapData =
                                bitmap.LockBits(
                                new Rectangle(0, 0, (Int32)width, (Int32)height),
                                ImageLockMode.WriteOnly,
                                PixelFormat.Format24bppRgb
                                );

                            // Each source row is width × 3 bytes; for width 641 that is 1923
                            // bytes, written into a destination row whose stride is 1924.
                            for (Int32 y = 0; y < (Int32)height; y++)
                                Marshal.Copy(bytes, y * (Int32)width * 3, bitmapData.Scan0 + y * bitmapData.Stride, (Int32)width * 3);
                            // Pixel writes are committed here, before the bitmap is handed to the
                            // caller.
                            bitmap.UnlockBits(bitmapData);
                            // With a 24bpp bitmap no palette is set, and the caller's reference is
                            // replaced only once the bitmap is filled.
                            bitmapImg = bitmap;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any exception while building the bitmap becomes BRILELIN_E_UNKNOWN.
                        ret = BRILELIN_E_UNKNOWN;
                    }
                    finally
                    {
                        // The finally block frees the converted buffer on every path through the
                        // try.
                        Marshal.FreeHGlobal(imgConvertedDataPtr);
                    }
                }
            }

            // Every path reaches here with 0 only when a bitmap was produced; otherwise with the
            // failed conversion's code, or BRILELIN_E_UNKNOWN when building the bitmap threw.
            return ret;
        }

        /// <summary>
        /// Fills a BrileLinChunkDataList for the payload through the ref argument; no device handle
        /// is used.
        /// </summary>
        public static uint PayloadGetChunkList(IntPtr pvPayload, ref BrileLinChunkDataList pstChunkDataList)
        {
            return BrileLinPayloadGetChunkList(pvPayload, ref pstChunkDataList);
        }

        /// <summary>
        /// With pvDstImgData as IntPtr.Zero, the call only writes the needed byte count into
        /// llDstImgDataSize. With a real buffer of that size, it writes the converted image.
        /// </summary>
        public static uint PayloadConvertImage(ref BrileLinImgProperties pstImgProperties, IntPtr pvSrcImgData, 
            BrileLinPixelType eDstImgPixelType, Boolean bZoom, IntPtr pvDstImgData, ref Int64 llDstImgDataSize)
        {
            return BrileLinPayloadConvertImage(ref pstImgProperties, pvSrcImgData, eDstImgPixelType, bZoom, pvDstImgData, ref llDstImgDataSize);
        }

        /// <summary>
        /// Same as PayloadConvertImage with nAlgorithmType passed through between bZoom and the
        /// destination.
        /// </summary>
        public static uint PayloadConvertImageEx(ref BrileLinImgProperties pstImgProperties, IntPtr pvSrcImgData,
            BrileLinPixelType eDstImgPixelType, Boolean bZoom, int nAlgorithmType, IntPtr pvDstImgData, ref Int64 llDstImgDataSize)
        {
            return BrileLinPayloadConvertImageEx(ref pstImgProperties, pvSrcImgData, eDstImgPixelType, bZoom, nAlgorithmType, pvDstImgData, ref llDstImgDataSize);
        }

        /// <summary>
        /// The status code is discarded; outSize starts at 0, so a failed call that does not write
        /// it gives 0. bZoom is always true here.
        /// </summary>
        public static Int64 PayloadGetConvertImageSize(ref BrileLinImgProperties imgAttr,
            IntPtr srcImg, 
            BrileLinPixelType outType)
        {
            Int64 outSize = 0;
            BrileLinPayloadConvertImage(ref imgAttr, srcImg, outType, true, IntPtr.Zero, ref outSize);

            return outSize;
        }

        /// <summary>
        /// Size query through the Ex converter with algorithm type 0 and bZoom true; the status
        /// code is discarded as in the non-Ex version.
        /// </summary>
        public static Int64 PayloadGetConvertImageSizeEx(ref BrileLinImgProperties imgAttr,
            IntPtr srcImg,
            BrileLinPixelType outType)
        {
            Int64 outSize = 0;
            BrileLinPayloadConvertImageEx(ref imgAttr, srcImg, outType, true, 0, IntPtr.Zero, ref outSize);

            return outSize;
        }

        /// <summary>
        /// Returns an AllocHGlobal buffer holding the converted image, which the caller must
        /// release with FreeData. The byte count is not returned, so the caller gets it from
        /// PayloadGetConvertImageSize.
        /// </summary>
        public static IntPtr PayloadConvertImageManualFree(ref BrileLinImgProperties imgAttr,
            IntPtr srcImg, 
            BrileLinPixelType outType,
            Boolean zoom)
        {
            Int64 outSize = 0;

            UInt32 ret = BrileLinPayloadConvertImage(ref imgAttr, srcImg, outType, zoom, IntPtr.Zero, ref outSize);
            // A failed query or a zero size returns IntPtr.Zero before any memory is allocated, so
            // no zero-byte buffer is ever handed out.
            if ((0 != ret) || (0 == outSize))
            {
                return IntPtr.Zero;
            }

            // The 64-bit size is cast to Int32 for the allocation.
            IntPtr outImg = Marshal.AllocHGlobal((Int32)outSize);

            // The same zoom flag is used as in the size query, so the buffer matches the size the
            // query reported.
            ret = BrileLinPayloadConvertImage(ref imgAttr, srcImg, outType, zoom, outImg, ref outSize);
            if (0 != ret)
            {
                // If the second conversion fails, the buffer allocated above is freed before
                // returning zero.
                Marshal.FreeHGlobal(outImg);
                return IntPtr.Zero;
            }

            return outImg;
        }

        /// <summary>
        /// Overload of the ManualFree converter that goes through the Ex native call and passes
        /// algorithmType in both the size query and the conversion.
        /// </summary>
        public static IntPtr PayloadConvertImageManualFree(ref BrileLinImgProperties imgAttr,
            IntPtr srcImg,
            BrileLinPixelType outType,
            Boolean zoom,
            Int32 algorithmType)
        {
            Int64 outSize = 0;

            UInt32 ret = BrileLinPayloadConvertImageEx(ref imgAttr, srcImg, outType, zoom, algorithmType, IntPtr.Zero, ref outSize);
            // Same early return as the other overload: IntPtr.Zero on an error or on a zero size.
            if ((0 != ret) || (0 == outSize))
            {
                return IntPtr.Zero;
            }

            IntPtr outImg = Marshal.AllocHGlobal((Int32)outSize);

            ret = BrileLinPayloadConvertImageEx(ref imgAttr, srcImg, outType, zoom, algorithmType, outImg, ref outSize);
            if (0 != ret)
            {
                // The buffer is freed on conversion failure, so a zero return never leaves memory
                // for the caller to release.
                Marshal.FreeHGlobal(outImg);
                return IntPtr.Zero;
            }

            return outImg;
        }

        /// <summary>
        /// Calls Marshal.FreeHGlobal, so it matches memory from AllocHGlobal such as the ManualFree
        /// buffers, and not payload pointers from Grab.
        /// </summary>
        public static void FreeData(IntPtr pData)
        {
            Marshal.FreeHGlobal(pData);
        }

        /// <summary>
        /// Passes raw image bytes with their pixel type and size to the native saver; width and
        /// height are Int64 on this side.
        /// </summary>
        public static uint PayloadSaveImage(String pcFilepath, BrileLinPixelType ePixelType, IntPtr pvImgData, Int64 ullWidth, Int64 ullHeight)
        {
            return BrileLinPayloadSaveImage(pcFilepath, ePixelType, pvImgData, ullWidth, ullHeight);
        }


        //////////////////////////////////////////////////////////////////////////
        // import brileLin.dll functions
        //////////////////////////////////////////////////////////////////////////
        private const String BrileLin_dllPath = @"BrileLin.dll";



        /// <summary>
        /// Each import uses the Cdecl convention and ANSI string marshalling. The library is found
        /// by the file name BrileLin.dll when one of these functions is first called.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetSDKVersion();

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinOpenDevice(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinCloseDevice(IntPtr pvHDev);

        /// <summary>
        /// The return value is read as a one-byte boolean (I1) instead of the default 4-byte Win32
        /// BOOL.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern Boolean BrileLinIsDeviceOpened(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinCLOpenCamera(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinCLCloseCamera(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern Boolean BrileLinCLIsCameraOpened(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern Boolean BrileLinIsGrabbing(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetGrabStrategy(IntPtr pvHDev, ref BrileLinGrabStrategy peGrabStrategy);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetGrabStrategy(IntPtr pvHDev, BrileLinGrabStrategy eGrabStrategy);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetGrabTimeout(IntPtr pvHDev, ref UInt32 puTimeout);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetGrabTimeout(IntPtr pvHDev, UInt32 uTimeout);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetGrabBufferCount(IntPtr pvHDev, ref UInt32 puBufferCount);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetGrabBufferCount(IntPtr pvHDev, UInt32 uBufferCount);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinStartGrabbing(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinStopGrabbing(IntPtr pvHDev);

        /// <summary>
        /// The payload pointer is returned through ref, so the caller's IntPtr is overwritten on
        /// each call.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGrab(IntPtr pvHDev, ref IntPtr ppvPayload);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinFreePayload(IntPtr pvHDev, IntPtr pvPayload);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinClearPayloadBuffer(IntPtr pvHDev);


        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeIntValue(IntPtr pvHDev, String pcKey, ref BrileLinNodeIntVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeIntValue(IntPtr pvHDev, String pcKey, Int64 llValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeFloatValue(IntPtr pvHDev, String pcKey, ref BrileLinNodeFloatVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeFloatValue(IntPtr pvHDev, String pcKey, double dValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeBoolValue(IntPtr pvHDev, String pcKey, ref Boolean pbValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeBoolValue(IntPtr pvHDev, String pcKey, Boolean bValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeStringValue(IntPtr pvHDev, String pcKey, ref BrileLinNodeStringVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeStringValue(IntPtr pvHDev, String pcKey, String pcValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeEnumValue(IntPtr pvHDev, String pcKey, ref BrileLinNodeEnumVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeEnumValue(IntPtr pvHDev, String pcKey, Int64 llValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeEnumValueByString(IntPtr pvHDev, String pcKey, String pcValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeCommandValue(IntPtr pvHDev, String pcKey);

        /// <summary>
        /// The node array is declared as a raw IntPtr so that GetNodes can pass IntPtr.Zero for the
        /// count query or its own unmanaged buffer.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodes(IntPtr pvHDev, IntPtr pstNodes, ref UInt32 puNodesCount);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeType(IntPtr pvHDev, String pcKey, ref BrileLinNodeType peType);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeNamespace(IntPtr pvHDev, String pcKey, ref BrileLinNodeNamespace peNamespace);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeVisibility(IntPtr pvHDev, String pcKey, ref BrileLinNodeVisibility peVisibility);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeAccessMode(IntPtr pvHDev, String pcKey, ref BrileLinNodeAccessMode peAccessMode);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinFeatureSave(IntPtr pvHDev, String pcFilename);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinFeatureLoad(IntPtr pvHDev, String pcFilename);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeIntValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeIntVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeIntValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, Int64 llValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeFloatValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeFloatVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeFloatValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, double dValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeBoolValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref Boolean pbValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeBoolValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, Boolean bValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeStringValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeStringVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeStringValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, String pcValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeEnumValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeEnumVal pstValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeEnumValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, Int64 llValue);
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeEnumValueByStringEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, String pcValue);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinSetNodeCommandValueEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey);

        /// <summary>
        /// Raw-pointer form of the node list for a given eXmlType, used the same way by GetNodesEx.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodesEx(IntPtr pvHDev, BrileLinXmlType eXmlType, IntPtr pstNodes, ref UInt32 puNodesCount);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeTypeEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeType peType);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeNamespaceEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeNamespace peNamespace);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeVisibilityEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeVisibility peVisibility);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNodeAccessModeEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcKey, ref BrileLinNodeAccessMode peAccessMode);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinFeatureSaveEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcFilename);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinFeatureLoadEx(IntPtr pvHDev, BrileLinXmlType eXmlType, String pcFilename);


        /// <summary>
        /// The record settings struct is marshalled by value into the native call.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinStartRecord(IntPtr pvHDev, BrileLinRecordInfo stRecordInfo);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinInputOneFrame(IntPtr pvHDev, IntPtr pvPayload);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinStopRecord(IntPtr pvHDev);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinGetNetTransInfo(IntPtr pvHDev, ref BrileLinNetTransInfo pstNetTransInfo);


        /// <summary>
        /// The properties struct is passed by ref so that the native side fills it in place.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadGetProperties(IntPtr pvPayload, ref BrileLinPayloadProperties pstPayloadProperties);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadGetPropertiesEx(IntPtr pvPayload, ref BrileLinPayloadPropertiesEx pstPayloadProperties);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadGetImageData(IntPtr pvPayload, ref IntPtr ppvImgData);

        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadGetChunkList(IntPtr pvPayload, ref BrileLinChunkDataList pstChunkDataList);

        /// <summary>
        /// The image properties are passed by ref, and the size is an in/out Int64 that carries
        /// both the query result and the buffer size.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadConvertImage(ref BrileLinImgProperties pstImgProperties, IntPtr pvSrcImgData,
            BrileLinPixelType eDstImgPixelType, Boolean bZoom, IntPtr pvDstImgData, ref Int64 llDstImgDataSize);

        /// <summary>
        /// Adds an Int32 algorithm selector to the PayloadConvertImage signature; the other
        /// arguments are marshalled the same way.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadConvertImageEx(ref BrileLinImgProperties pstImgProperties, IntPtr pvSrcImgData,
            BrileLinPixelType eDstImgPixelType, Boolean bZoom, Int32 nAlgorithmType, IntPtr pvDstImgData, ref Int64 llDstImgDataSize);
        
        
        /// <summary>
        /// The file path is marshalled as ANSI, and the image data is a raw pointer read by the
        /// native side.
        /// </summary>
        [DllImport(BrileLin_dllPath, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 BrileLinPayloadSaveImage(String pcFilepath, BrileLinPixelType ePixelType, IntPtr pvImgData, Int64 ullWidth, Int64 ullHeight);
    }

}
