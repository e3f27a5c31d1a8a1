// Stands in for DirectShowLib's DsDevice and the device moniker (DirectShow is a Windows host and
// not served here): the video input category holds one device, a camera showing a test picture
// (colour bars, 320 x 240); binding its moniker gives a new capture filter.
using System;
using System.Drawing;

namespace DirectShowLib
{
    public class DsDevice
    {
        public string Name { get; private set; }
        public string DevicePath { get; private set; }
        public DeviceMoniker Mon { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            if (category != FilterCategory.VideoInputDevice)
                return new DsDevice[0];
            DsDevice camera = new DsDevice();
            camera.Name = "Test Picture Camera";
            camera.DevicePath = @"@device:sw:test-picture\0";
            camera.Mon = new DeviceMoniker();
            return new[] { camera };
        }
    }

    /// <summary>Stands in for the device's moniker: BindToObject creates the capture filter.</summary>
    public class DeviceMoniker
    {
        private static readonly Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue, Color.Black };

        public void BindToObject(object pbc, object pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            using (Bitmap picture = new Bitmap(320, 240))
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    for (int i = 0; i < bars.Length; i++)
                        using (Brush brush = new SolidBrush(bars[i]))
                            g.FillRectangle(brush, i * 40, 0, 40, 240);
                }
                ppvResult = new PictureSource(picture, true, "0", "Capture", PinCategory.Capture);
            }
        }
    }
}
