/*
 * Checks that the zoom commands of ZoomPictureBox change its zoom factor and the size of the
 * region the image is drawn in.
 */
using System.Drawing;
using System.Linq;
using de.torriren.controls;
using Xunit;

namespace SoltaNor.Tests {
	public class ControlsTests {
		[Fact]
		public void ZoomPictureBoxZoomsAsItsCommandsSay() {
			// Worked numbers: a 200 by 100 image drawn at 100% is 200 wide; "200%" gives 400 by
			// 200 and "25%" gives 50 by 25, each relative to the image size and not to the
			// previous zoom.
			using (var box = new ZoomPictureBox { Size = new Size(400, 300) })
			using (var img = new Bitmap(200, 100)) {
				box.Image = img;
				Assert.Equal(1f, box.Zoom);
				Assert.Equal(200, box.ImageRegion.Width);

				box.Commands.First(c => c.Text == "200%").NotifyAction();
				Assert.Equal(2f, box.Zoom);
				Assert.Equal(new Size(400, 200), box.ImageRegion.Size);

				box.Commands.First(c => c.Text == "25%").NotifyAction();
				Assert.Equal(new Size(50, 25), box.ImageRegion.Size);
			}
		}
	}
}
