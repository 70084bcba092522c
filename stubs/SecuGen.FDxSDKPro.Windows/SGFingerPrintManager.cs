// Stand-in for SecuGen's FDx SDK Pro (SecuGen.FDxSDKPro.Windows), the fingerprint reader's SDK,
// which no registry serves. There is no reader: GetImage takes the finger from the image file that
// the environment variable SGFPM_IMAGE names, as 8-bit grey pixels at the size GetDeviceInfo reports.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace SecuGen.FDxSDKPro.Windows
{
    public enum SGFPMError { ERROR_NONE = 0, ERROR_NO_FINGER = 1 }
    public enum SGFPMDeviceName { DEV_UNKNOWN, DEV_FDU03 }
    public enum SGFPMPortAddr { USB_AUTO_DETECT = 0x255 }
    public enum SGFPMSecurityLevel { NORMAL }
    public enum SGFPMTemplateFormat { ANSI378 }
    public enum SGFPMFingerPosition { UNKNOWN }
    public enum SGFPMImpressionType { SG_IMPTYPE_LP }

    public class SGFPMDeviceInfoParam
    {
        public int ImageWidth;
        public int ImageHeight;
    }

    public class SGFPMFingerInfo
    {
        public SGFPMFingerPosition FingerNumber;
        public short ImageQuality;
        public short ImpressionType;
        public short ViewNumber;
    }

    public class SGFingerPrintManager
    {
        const int Width = 260, Height = 300;

        public int Init(SGFPMDeviceName deviceName) { return (int)SGFPMError.ERROR_NONE; }

        public int GetDeviceInfo(SGFPMDeviceInfoParam info)
        {
            info.ImageWidth = Width;
            info.ImageHeight = Height;
            return (int)SGFPMError.ERROR_NONE;
        }

        public int SetTemplateFormat(SGFPMTemplateFormat format) { return (int)SGFPMError.ERROR_NONE; }

        public int GetMaxTemplateSize(ref int size)
        {
            size = 400;
            return (int)SGFPMError.ERROR_NONE;
        }

        public int OpenDevice(int deviceId) { return (int)SGFPMError.ERROR_NONE; }

        // Waits as a capture does, then reads the finger; with no image file there is no finger.
        public int GetImage(byte[] buffer)
        {
            Thread.Sleep(300);
            string file = Environment.GetEnvironmentVariable("SGFPM_IMAGE");
            if (!File.Exists(file))
                return (int)SGFPMError.ERROR_NO_FINGER;
            using (Bitmap original = new Bitmap(file))
            using (Bitmap finger = new Bitmap(original, Width, Height))
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        Color c = finger.GetPixel(x, y);
                        buffer[y * Width + x] = (byte)((c.R + c.G + c.B) / 3);
                    }
            return (int)SGFPMError.ERROR_NONE;
        }

        // Quality: the share, 0 to 100, of the image that the finger darkens.
        public int GetImageQuality(int width, int height, byte[] buffer, ref int quality)
        {
            quality = 100 * buffer.Take(width * height).Count(b => b < 128) / (width * height);
            return (int)SGFPMError.ERROR_NONE;
        }
    }
}
