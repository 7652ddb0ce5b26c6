/*
 * Uses the camera library directly, without the tool, in the order its calls need. After discovery
 * and a listing of every camera found, the first one is created and opened, exposure is set, and
 * one frame is grabbed, converted and saved. Each step is then undone in reverse: free the
 * payload, stop grabbing, close, delete. Step prints every call's code, and 0 means success.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ObvaRix.Net;

namespace ObvaRixNetExample
{
    /// <summary>
    /// Discovers the cameras, opens the first one, grabs one frame and saves it as frame.png.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Prints the call name padded to 28 characters and its code, then returns the code so
        /// callers can test it inline.
        /// </summary>
        static uint Step(string name, uint ret)
        {
            Console.WriteLine("{0,-28} -> {1}", name, ret);
            return ret;
        }

        static int Main(string[] args)
        {
            var list = new BrileLinBase.BrileLinDevInfoList();
            // Both transport flags are ORed so one discovery call finds GigE and USB3 cameras
            // alike.
            uint mask = (uint)(BrileLinBase.BrileLinTLType.BRILELIN_TL_GIGE | BrileLinBase.BrileLinTLType.BRILELIN_TL_USB3);
            // Exit code 1 if discovery fails or finds no camera, so astDevInfo[0] below always
            // exists.
            if (Step("DiscoveryDevices", BrileLinBase.DiscoveryDevices(mask, ref list)) != 0 || list.uCount == 0)
                return 1;
            for (int i = 0; i < list.uCount; i++)
            {
                var gige = new BrileLinBase.BrileLinGigEInfo();
                var usb = new BrileLinBase.BrileLinUsb3Info();
                // Each entry is tried as GigE, then as USB3; an entry that is neither prints
                // nothing.
                if (BrileLinBase.GetGigeInfo(list.astDevInfo[i], ref gige) == 0)
                    Console.WriteLine("  [{0}] GigE {1} {2}", i, gige.aucModelName, gige.aucSerialNumber);
                else if (BrileLinBase.GetUsb3Info(list.astDevInfo[i], ref usb) == 0)
                    Console.WriteLine("  [{0}] USB3 {1} {2}", i, usb.aucModelName, usb.aucSerialNumber);
            }

            var dev = new BrileLin();
            // A failed create ends the program before anything needs undoing; after a successful
            // create, DeleteDevice is reached on every path.
            if (Step("CreateDevice", dev.CreateDevice(ref list.astDevInfo[0])) != 0) return 1;
            if (Step("OpenDevice", dev.OpenDevice()) == 0)
            {
                Step("SetNodeFloatValue Exposure", dev.SetNodeFloatValue("ExposureTime", 8000));
                Step("StartGrabbing", dev.StartGrabbing());
                IntPtr payload = IntPtr.Zero;
                // The payload is converted and saved before FreePayload releases it.
                if (Step("Grab", dev.Grab(ref payload)) == 0)
                {
                    Bitmap bitmap = null;
                    if (Step("PayloadToBitmap", BrileLin.PayloadToBitmap(payload, ref bitmap)) == 0 && bitmap != null)
                    {
                        bitmap.Save("frame.png", ImageFormat.Png);
                        Console.WriteLine("saved frame.png ({0} x {1})", bitmap.Width, bitmap.Height);
                    }
                    Step("FreePayload", dev.FreePayload(payload));
                }
                Step("StopGrabbing", dev.StopGrabbing());
                Step("CloseDevice", dev.CloseDevice());
            }
            Step("DeleteDevice", dev.DeleteDevice());
            return 0;
        }
    }
}
