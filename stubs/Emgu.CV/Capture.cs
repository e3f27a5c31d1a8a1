// Stands in for Emgu CV's camera capture (Emgu CV is not served here): there is no camera.
namespace Emgu.CV
{
    public interface ICapture
    {
        Image<Bgr, byte> QuerySmallFrame();
    }

    /// <summary>Opens no camera and does not throw; it never has a frame.</summary>
    public class Capture : ICapture, System.IDisposable
    {
        private readonly int camera;

        public Capture(int camera)
        {
            this.camera = camera;
        }

        /// <summary>Null: no camera was found.</summary>
        public Image<Bgr, byte> QuerySmallFrame()
        {
            return null;
        }

        /// <summary>No camera was opened, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }
}
