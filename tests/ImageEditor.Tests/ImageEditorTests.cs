/*
 * Drives the image editor as a user would, through the form's tool buttons and mouse events sent
 * to its ImageEditPanel, then checks pixels of the panel's BackBitmap. Each test image is a 20x10
 * PNG in the temp folder, with one colour on its left half and another on its right. Mouse reads
 * the panel's private StartX and StartY by reflection and calls Control's protected OnMouseDown or
 * OnMouseUp, so image pixels map to panel points at zoom 1. Tests in this assembly run one at a
 * time, since they share the program statics set up in the static constructor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using n_ImageEditForm;
using n_ImageEditPanel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ImageEditorTests
{
	static ImageEditorTests()
	{
		TestHost.ProgramBase();
	}

	static string TempImage(Color left, Color right)
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		using (Bitmap b = new Bitmap(20, 10))
		{
			for (int x = 0; x < 20; x++)
				for (int y = 0; y < 10; y++)
					b.SetPixel(x, y, x < 10 ? left : right);
			b.Save(path);
		}
		return path;
	}

	//a mouse event on the panel at a pixel of the image (zoom 1)
	static void Mouse(ImageEditPanel p, string ev, MouseButtons b, int x, int y)
	{
		// These names must match the panel's private fields, or GetField returns null and the cast
		// throws.
		int sx = (int)typeof(ImageEditPanel).GetField("StartX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
		int sy = (int)typeof(ImageEditPanel).GetField("StartY", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
		// ev becomes OnMouseDown or OnMouseUp, called with a click count of 1 and a wheel delta of
		// 0.
		typeof(Control).GetMethod("OnMouse" + ev, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(p, new object[] { new MouseEventArgs(b, 1, sx + x, sy + y, 0) });
	}
	static ImageEditForm Open(string path)
	{
		ImageEditForm f = new ImageEditForm(path);
		f.Show();
		f.checkHighQ.Checked = false;
		return f;
	}
	static void Click(ImageEditPanel p, int x, int y)
	{
		Mouse(p, "Down", MouseButtons.Left, x, y);
		Mouse(p, "Up", MouseButtons.Left, x, y);
	}

	[Fact]
	public void StartsBlankWithoutFileAndPaintsBeforeAnyImage()
	{
		ImageEditForm f = new ImageEditForm(null);
		// With no path the editor starts on a white back bitmap.
		Assert.Equal(Color.White.ToArgb(), f.EditPanel.BackBitmap.GetPixel(3, 3).ToArgb());
		// This part passes if painting a panel that has no image returns without throwing.
		ImageEditPanel empty = new ImageEditPanel(f, 50, 50);
		using (Bitmap b = new Bitmap(50, 50))
		using (Graphics g = Graphics.FromImage(b))
			empty.ShowImage(g);
	}

	[Fact]
	public void PenDrawsAndSaveKeepsItAcrossReopen()
	{
		string path = TempImage(Color.Red, Color.Blue);
		ImageEditForm f = Open(path);
		f.buttonPen.PerformClick();
		Click(f.EditPanel, 5, 5);
		Assert.Equal(Color.Black.ToArgb(), f.EditPanel.BackBitmap.GetPixel(5, 5).ToArgb());
		// (8,8) keeps its red, so the pen changed pixels only near the click.
		Assert.Equal(Color.Red.ToArgb(), f.EditPanel.BackBitmap.GetPixel(8, 8).ToArgb());

		f.SaveImage(path);
		// A new form reads the saved file, which holds both the pen mark and the untouched blue
		// right half.
		ImageEditForm again = new ImageEditForm(path);
		Assert.Equal(Color.Black.ToArgb(), again.EditPanel.BackBitmap.GetPixel(5, 5).ToArgb());
		Assert.Equal(Color.Blue.ToArgb(), again.EditPanel.BackBitmap.GetPixel(15, 5).ToArgb());
	}

	[Fact]
	public void BucketFillsOnlyWithinTolerance()
	{
		ImageEditForm f = Open(TempImage(Color.FromArgb(200, 0, 0), Color.FromArgb(210, 0, 0)));
		f.buttonBucket.PerformClick();
		Click(f.EditPanel, 2, 2);
		Assert.Equal(Color.Black.ToArgb(), f.EditPanel.BackBitmap.GetPixel(9, 9).ToArgb());
		Assert.Equal(Color.FromArgb(210, 0, 0).ToArgb(), f.EditPanel.BackBitmap.GetPixel(15, 5).ToArgb());

		f.numericRC_H.Value = 220;
		// This second fill starts on the now-black left half and, with numericRC_H at 220, also
		// reaches the right half, which the first fill left alone.
		Click(f.EditPanel, 2, 2);
		Assert.Equal(Color.Black.ToArgb(), f.EditPanel.BackBitmap.GetPixel(15, 5).ToArgb());
	}

	[Fact]
	public void EraserEyedropperAndUndo()
	{
		ImageEditForm f = Open(TempImage(Color.Red, Color.Blue));
		f.buttonEraser.PerformClick();
		Click(f.EditPanel, 5, 5);
		// The eraser leaves the pixel fully transparent.
		Assert.Equal(0, f.EditPanel.BackBitmap.GetPixel(5, 5).A);

		f.buttonUndo.PerformClick();
		Assert.Equal(Color.Red.ToArgb(), f.EditPanel.BackBitmap.GetPixel(5, 5).ToArgb());

		f.buttonGetColor.PerformClick();
		// The eyedropper takes blue from the right half, and the pen then draws with that colour.
		Click(f.EditPanel, 15, 5);
		f.buttonPen.PerformClick();
		Click(f.EditPanel, 5, 5);
		Assert.Equal(Color.Blue.ToArgb(), f.EditPanel.BackBitmap.GetPixel(5, 5).ToArgb());
	}

	[Fact]
	public void ShapesTakeTwoClicks()
	{
		ImageEditForm f = Open(TempImage(Color.White, Color.White));
		f.buttonLine.PerformClick();
		Click(f.EditPanel, 1, 5);
		// The first click only sets the line's start, so nothing is drawn until the second.
		Assert.Equal(Color.White.ToArgb(), f.EditPanel.BackBitmap.GetPixel(10, 5).ToArgb());
		Click(f.EditPanel, 18, 5);
		Assert.Equal(Color.Black.ToArgb(), f.EditPanel.BackBitmap.GetPixel(10, 5).ToArgb());

		f.buttonRectangle.PerformClick();
		Click(f.EditPanel, 2, 1);
		Click(f.EditPanel, 17, 8);
		Assert.Equal(Color.Black.ToArgb(), f.EditPanel.BackBitmap.GetPixel(2, 3).ToArgb());
		// (2,3) lies on the rectangle's left edge and (8,3) lies inside it, so the rectangle is
		// drawn as an outline only.
		Assert.Equal(Color.White.ToArgb(), f.EditPanel.BackBitmap.GetPixel(8, 3).ToArgb());
	}

	[Fact]
	public void FlipRotateAndWheel()
	{
		ImageEditForm f = Open(TempImage(Color.Red, Color.Blue));
		f.buttonSwapX.PerformClick();
		Assert.Equal(Color.Blue.ToArgb(), f.EditPanel.BackBitmap.GetPixel(2, 2).ToArgb());

		// Setting the track bar rebuilds BackBitmap. The asserts show it 30 pixels wide, with blue
		// at x 20 and red at x 9 on row 15.
		f.trackBarRol.Value = 180;
		Bitmap r = f.EditPanel.BackBitmap;
		Assert.Equal(30, r.Width);
		Assert.Equal(Color.Blue.ToArgb(), r.GetPixel(20, 15).ToArgb());
		Assert.Equal(Color.Red.ToArgb(), r.GetPixel(9, 15).ToArgb());

		// With the right button down, a wheel delta of 120 raises the pen width to 2.
		Mouse(f.EditPanel, "Down", MouseButtons.Right, 0, 0);
		f.EditPanel.UserMouseWheel(0, 0, 120);
		Assert.Equal(2, f.EditPanel.PenW);
	}
}
