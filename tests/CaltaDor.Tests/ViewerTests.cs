/*
 * Drives the viewer's main window and picture box through every job a user reaches: loading, zoom
 * and pan, lasso and crop, colour sliders, saving, blurring, captions, printing, e-mail and help.
 * Helpers write generated pictures to temporary files and open them in a window. They reach
 * private fields, protected event methods and the drop-down sliders by reflection and control
 * names, so every step takes the same path a real mouse or keyboard event would. Tests then read
 * results back from a saved file or an offscreen paint. Launching outside programs is checked by
 * swapping in small shell scripts that record how they were started.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CaltaDor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the viewer, through the window and picture box as the program joins them
/// </summary>
public class ViewerTests
{
    /// <summary>
    /// Before any picture is read, only the open tool is enabled; a path that does not exist must
    /// leave the window in that state.
    /// </summary>
    [Fact]
    public void Start_EnablesThePictureToolsOnlyOnceAPictureIsRead()
    {
        MainWindow window = new MainWindow();
        Assert.True(Tool(window, "openToolStripButton").Enabled);
        Assert.False(Tool(window, "saveToolStripButton").Enabled);
        Assert.False(Tool(window, "Lasso").Enabled);

        window.LoadPicture(Path.Combine(Path.GetTempPath(), "no such picture.bmp"));
        Assert.False(PictureBox(window).isBitmapLoaded());
        Assert.False(Tool(window, "saveToolStripButton").Enabled);

        window.LoadPicture(WritePicture(300, 200));
        Assert.True(Tool(window, "saveToolStripButton").Enabled);
        Assert.True(Tool(window, "Lasso").Enabled);
        Assert.True(Tool(window, "ZoomDropDown").Enabled);
    }

    [Fact]
    public void ZoomAndPan_ShowTheDraggedPartAndStopAtThePictureEdges()
    {
        MainWindow window = Window(400, 300);
        Rectangle view = PicRect(window, 400, 300);
        // The zoom slider is the first item of the ZoomDropDown menu; 200 and 400 give zoom 2 and
        // 4.
        Slider(window, "ZoomDropDown", 0, 200);
        Paint(window);
        Slider(window, "ZoomDropDown", 0, 400);
        Bitmap screen = Paint(window);
        // Each zoom step keeps the middle of the picture in the middle of the view.
        Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(view.Left + view.Width * 2 / 5, view.Top + view.Height * 2 / 5).ToArgb());
        Assert.Equal(Color.Yellow.ToArgb(), screen.GetPixel(view.Left + view.Width * 3 / 5, view.Top + view.Height * 3 / 5).ToArgb());
        Tool(window, "CursorButton").PerformClick();

        // The drag distance is far larger than the picture, so the result only holds if panning is
        // clamped at the picture edge.
        Drag(window, new Point(300, 300), new Point(-5000, -5000));
        screen = Paint(window);
        // Zoomed 4 times and dragged past the corner, the view is the bottom right quadrant only.
        Assert.Equal(Color.Yellow.ToArgb(), screen.GetPixel(view.Left + 10, view.Top + 10).ToArgb());
        Assert.Equal(Color.Yellow.ToArgb(), screen.GetPixel(view.Right - 10, view.Bottom - 10).ToArgb());

        Drag(window, new Point(300, 300), new Point(5000, 5000));
        screen = Paint(window);
        Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(view.Left + 10, view.Top + 10).ToArgb());
        Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(view.Right - 10, view.Bottom - 10).ToArgb());
    }

    [Fact]
    public void Crop_KeepsTheLassoSelectionAtFullZoomAndUndoBringsThePictureBack()
    {
        MainWindow window = Window(400, 300);
        VALRADORPictureBox box = PictureBox(window);
        Rectangle view = PicRect(window, 400, 300);
        Slider(window, "ZoomDropDown", 0, 200);
        Tool(window, "Lasso").PerformClick();
        Paint(window);

        // A click without a drag selects nothing.
        Drag(window, new Point(view.X + 50, view.Y + 50), new Point(view.X + 50, view.Y + 50));
        Assert.False(Tool(window, "Crop").Enabled);

        // The drag runs from the top-left corner of the fitted picture to a quarter of its width
        // and height.
        Drag(window, new Point(view.X, view.Y), new Point(view.X + view.Width / 4, view.Y + view.Height / 4));
        Tool(window, "Crop").PerformClick();
        // A quarter of the view at zoom 2 is an eighth of the picture.
        Bitmap cropped = Save(box, ImageFormat.Png);
        // 400 / 8 = 50 and 300 / 8 = 37.5, so the ranges allow for rounding when screen points are
        // mapped to picture pixels.
        Assert.InRange(cropped.Width, 48, 52);
        Assert.InRange(cropped.Height, 36, 39);
        // After a crop the zoom slider reads 100 again, so the cropped picture is shown unzoomed.
        Assert.Equal(100, SliderBar(window, "ZoomDropDown", 0).Value);
        Assert.True(Tool(window, "UndoCrop").Enabled);

        Tool(window, "UndoCrop").PerformClick();
        Assert.Equal(new Size(400, 300), Save(box, ImageFormat.Png).Size);
    }

    [Fact]
    public void BrightnessAndSaturationSliders_ChangeTheSavedColours()
    {
        MainWindow window = Window(400, 300);
        Color plain = Save(PictureBox(window), ImageFormat.Bmp).GetPixel(10, 10);

        // Item 3 of PictureSettings set to 0 must turn the red pixel grey (equal R, G and B); item
        // 1 set to 50 then must lift it well above that grey while keeping R equal to B.
        Slider(window, "PictureSettings", 3, 0);
        Color grey = Save(PictureBox(window), ImageFormat.Bmp).GetPixel(10, 10);
        Assert.Equal(Color.Red.ToArgb(), plain.ToArgb());
        Assert.True(grey.R == grey.G && grey.G == grey.B, grey.ToString());

        Slider(window, "PictureSettings", 1, 50);
        Color bright = Save(PictureBox(window), ImageFormat.Bmp).GetPixel(10, 10);
        Assert.True(bright.R == bright.B && bright.R > grey.R + 100, bright.ToString());
    }

    [Fact]
    public void Save_WritesEachFormatOfTheFilterAtThePictureSizeWithoutTheZoom()
    {
        VALRADORPictureBox box = new VALRADORPictureBox();
        box.ReadBitmap(WritePicture(300, 200));
        // Zoom 3 must not change the saved size: each saved file has to keep the bitmap's 300 ×
        // 200 and carry the requested format in its header.
        box.ChangeZoom(3.0f);
        ImageFormat[] formats = { ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Tiff };
        foreach (ImageFormat format in formats)
        {
            Bitmap saved = Save(box, format);
            Assert.Equal(format.Guid, saved.RawFormat.Guid);
            Assert.Equal(new Size(300, 200), saved.Size);
        }
    }

    [Fact]
    public void BlurDrag_BlursOnlyTheDraggedRegionAndClearRemovesIt()
    {
        // A checkered picture is used so that blurring visibly changes pixels; a single flat
        // colour would look the same blurred.
        MainWindow window = Window(400, 300, true);
        VALRADORPictureBox box = PictureBox(window);
        Bitmap before = Save(box, ImageFormat.Png);
        Rectangle view = PicRect(window, 400, 300);
        Tool(window, "Lasso").PerformClick();
        Tool(window, "BlurButton").PerformClick();
        Paint(window);

        // A quarter of the view covers picture pixels 0 to 99 across and 0 to 74 down, so (41, 41)
        // lies inside, while (200, 41) and (41, 200) lie outside and must stay unchanged.
        Drag(window, new Point(view.X, view.Y), new Point(view.X + view.Width / 4, view.Y + view.Height / 4));
        Assert.True(Tool(window, "UndoBlur").Enabled);
        Bitmap blurred = Save(box, ImageFormat.Png);
        Assert.NotEqual(before.GetPixel(41, 41), blurred.GetPixel(41, 41));
        Assert.Equal(before.GetPixel(200, 41), blurred.GetPixel(200, 41));
        Assert.Equal(before.GetPixel(41, 200), blurred.GetPixel(41, 200));

        Tool(window, "UndoBlur").PerformClick();
        Assert.Equal(before.GetPixel(41, 41), Save(box, ImageFormat.Png).GetPixel(41, 41));

        // A large picture shown scaled down takes a selection that is larger than the window in
        // picture pixels.
        window = Window(1200, 900);
        view = PicRect(window, 1200, 900);
        Tool(window, "Lasso").PerformClick();
        Tool(window, "BlurButton").PerformClick();
        Paint(window);
        // Three quarters of the view of a 1200 × 900 picture is 900 × 675 picture pixels, which
        // the blur must still accept and make undoable.
        Drag(window, new Point(view.X, view.Y), new Point(view.X + view.Width * 3 / 4, view.Y + view.Height * 3 / 4));
        Assert.True(Tool(window, "UndoBlur").Enabled);
    }

    [Fact]
    public void BlurRect_FollowsThePictureThroughCropAndUndoCrop()
    {
        VALRADORPictureBox box = new VALRADORPictureBox();
        box.ReadBitmap(WritePicture(200, 150, true));
        Bitmap original = Save(box, ImageFormat.Png);
        Rectangle client = new Rectangle(0, 0, 200, 150);
        // Painted at its own size, screen and picture pixels are the same.
        box.DrawImage(client, new PaintEventArgs(Graphics.FromImage(new Bitmap(200, 150)), client));
        box.AddBlurRect(new Rectangle(20, 20, 40, 40), client);

        // Picture pixel (31, 31) lies in the blur at 20..59 and becomes (21, 21) after cropping at
        // (10, 10); (81, 71) lies outside and becomes (71, 61).
        box.Crop(new Rectangle(10, 10, 100, 80), client);
        Bitmap cropped = Save(box, ImageFormat.Png);
        Assert.Equal(new Size(100, 80), cropped.Size);
        Assert.NotEqual(original.GetPixel(31, 31), cropped.GetPixel(21, 21));
        Assert.Equal(original.GetPixel(81, 71), cropped.GetPixel(71, 61));

        box.UndoCrop();
        Bitmap undone = Save(box, ImageFormat.Png);
        Assert.NotEqual(original.GetPixel(31, 31), undone.GetPixel(31, 31));
        Assert.Equal(original.GetPixel(81, 71), undone.GetPixel(81, 71));

        // A rectangle added after Clear while still cropped also returns to its uncropped place.
        box.Crop(new Rectangle(10, 10, 100, 80), client);
        // BlurFaces(false) stands for Clear here; the check at (22, 22) below fails if the first
        // rectangle were still there.
        box.BlurFaces(false);
        Rectangle croppedClient = new Rectangle(0, 0, 100, 80);
        box.DrawImage(croppedClient, new PaintEventArgs(Graphics.FromImage(new Bitmap(100, 80)), croppedClient));
        // In the 100 × 80 cropped picture the rectangle covers 20..59, which is 30..69 in the
        // uncropped picture, so after undo (51, 51) is blurred and (22, 22) is not.
        box.AddBlurRect(new Rectangle(20, 20, 40, 40), croppedClient);
        box.UndoCrop();
        undone = Save(box, ImageFormat.Png);
        Assert.Equal(original.GetPixel(22, 22), undone.GetPixel(22, 22));
        Assert.NotEqual(original.GetPixel(51, 51), undone.GetPixel(51, 51));
    }

    [Fact]
    public void BlurFaces_BlursTheFaceFoundAndNothingWithoutOne()
    {
        VALRADORPictureBox box = new VALRADORPictureBox();
        box.ReadBitmap(WritePicture(300, 200, true));
        // The checkered test picture holds no face, so face detection must blur nothing.
        box.BlurFaces(true);
        Assert.False(box.IsBlurred());

        // The path climbs from the test output folder to a data folder; the picture is 512 × 512,
        // as the rectangle of rows 300 to 511 below shows.
        string astronaut = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../data/astronaut.png");
        box.ReadBitmap(astronaut);
        Bitmap before = Save(box, ImageFormat.Png);
        box.BlurFaces(true);
        Assert.True(box.IsBlurred());
        Bitmap after = Save(box, ImageFormat.Png);
        // The face lies about (177, 66) to (272, 161); the rest of the picture stays sharp.
        Assert.True(Difference(before, after, new Rectangle(185, 75, 80, 80)) > 10);
        Assert.Equal(0, Difference(before, after, new Rectangle(0, 300, 512, 212)));

        // Found in a cropped picture, the face is blurred there and still once the crop is undone.
        box.BlurFaces(false);
        Rectangle client = new Rectangle(0, 0, 512, 512);
        box.DrawImage(client, new PaintEventArgs(Graphics.FromImage(new Bitmap(512, 512)), client));
        // The crop spans columns 100 to 399 and rows 0 to 299, which contains the whole face at
        // (177, 66) to (272, 161).
        box.Crop(new Rectangle(100, 0, 300, 300), client);
        box.BlurFaces(true);
        Assert.Equal(new Size(300, 300), Save(box, ImageFormat.Png).Size);
        box.UndoCrop();
        Assert.True(Difference(before, Save(box, ImageFormat.Png), new Rectangle(185, 75, 80, 80)) > 10);
    }

    [Fact]
    public void AddText_PutsTheDialogsCaptionUnderTheSavedPictureAndCancelKeepsIt()
    {
        MainWindow window = Window(300, 200);
        VALRADORPictureBox box = PictureBox(window);
        // The answer is queued before the click, because the click opening the dialog does not
        // return until the dialog is closed.
        AnswerTextDialog("Depot 7", 30, "OkButton");
        Tool(window, "AddEditText").PerformClick();
        Assert.True(Tool(window, "RemoveText").Enabled);
        Bitmap saved = Save(box, ImageFormat.Png);
        // A caption of size 30 adds a band of that height below the 200-pixel picture: 200 + 30 =
        // 230 rows.
        Assert.Equal(230, saved.Height);
        // The band rows 200 to 229 are compared with a blank bitmap, so at least one drawn caption
        // pixel must show up.
        Assert.True(Difference(saved, new Bitmap(300, 230), new Rectangle(0, 200, 300, 30)) > 0);

        // Cancel must keep both the caption text and its 30-pixel band, though the dialog was
        // given other values.
        AnswerTextDialog("other", 50, "CancelButton1");
        Tool(window, "AddEditText").PerformClick();
        Assert.Equal("Depot 7", box.GetText());
        Assert.Equal(230, Save(box, ImageFormat.Png).Height);
    }

    [Fact]
    public void PrintBitmap_DrawsThePictureScaledIntoTheMarginsAtTheTop()
    {
        VALRADORPictureBox box = new VALRADORPictureBox();
        box.ReadBitmap(WritePicture(1200, 900));
        Bitmap page = new Bitmap(850, 1100);
        Graphics graphics = Graphics.FromImage(page);
        graphics.Clear(Color.White);
        Rectangle margins = new Rectangle(100, 100, 650, 900);
        // A null sender and printer settings are enough; only the graphics and the margin bounds
        // are passed to the drawing.
        box.PrintBitmap(null, new PrintPageEventArgs(graphics, margins, new Rectangle(0, 0, 850, 1100), null));

        // 1200 x 900 scaled to the 650 margin width is 650 x 487, centred and at the top margin.
        Assert.Equal(Color.Red.ToArgb(), page.GetPixel(102, 102).ToArgb());
        Assert.Equal(Color.Yellow.ToArgb(), page.GetPixel(747, 584).ToArgb());
        Assert.Equal(Color.White.ToArgb(), page.GetPixel(98, 300).ToArgb());
        Assert.Equal(Color.White.ToArgb(), page.GetPixel(752, 300).ToArgb());
        Assert.Equal(Color.White.ToArgb(), page.GetPixel(400, 98).ToArgb());
        Assert.Equal(Color.White.ToArgb(), page.GetPixel(400, 592).ToArgb());
    }

    [Fact]
    public void Email_WritesTheAttachmentAndStartsTheMailClient()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        // A recorder script named outlook goes into a fresh folder put first on PATH, so starting
        // the mail client runs the script instead; the ':' separator follows Unix PATH syntax.
        string record = Recorder(Path.Combine(folder, "outlook"));
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        try
        {
            MainWindow window = Window(300, 200);
            Tool(window, "emailToolStripButton").PerformClick();
            Assert.Contains("/c ipm.note /a", WaitFor(record));
            // The attachment is written to the current working directory under a fixed name.
            Assert.Contains(Directory.GetFiles("."), name => name.EndsWith("bw_email_attachment.bmp"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void HelpItems_StartTheManualReaderWithTheManualAndTheAboutProgram()
    {
        MainWindow window = new MainWindow();
        ToolStripDropDownButton help = (ToolStripDropDownButton)Tool(window, "HelpDropDownButton1");
        string reader = Path.Combine(Application.StartupPath, "manual", "REIPDFReader.exe");
        string about = Path.Combine(Application.StartupPath, "Valrador About.exe");
        // The reader and about programs under the startup path are replaced by recorder scripts,
        // so their bytes are saved first and written back in finally, even when an assertion
        // fails.
        byte[] readerStub = File.ReadAllBytes(reader);
        byte[] aboutStub = File.ReadAllBytes(about);
        try
        {
            string readerRecord = Recorder(reader);
            help.DropDownItems["usersManualToolStripMenuItem"].PerformClick();
            Assert.Contains("viewer.pdf", WaitFor(readerRecord));

            string aboutRecord = Recorder(about);
            help.DropDownItems["aboutVALRADORImagerViewerToolStripMenuItem"].PerformClick();
            // The recorder writes its own path as $0, so the program's file name appears in the
            // record.
            Assert.Contains("Valrador About.exe", WaitFor(aboutRecord));
        }
        finally
        {
            File.WriteAllBytes(reader, readerStub);
            File.WriteAllBytes(about, aboutStub);
        }
    }

    #region Helpers

    /// <summary>
    /// Writes a bitmap whose quadrants are red, green, blue and yellow, as a checkerboard with
    /// black when checked, and returns its path
    /// </summary>
    static string WritePicture(int width, int height, bool checkered = false)
    {
        // Quarters run red top-left, lime top-right, blue bottom-left and yellow bottom-right.
        // Checkered pictures use 10-pixel squares, black where (x/10 + y/10) is odd; for example
        // (15, 5) gives 1 + 0 = 1 and is black.
        Bitmap bitmap = new Bitmap(width, height);
        Color[] colors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                bool black = checkered && (x / 10 + y / 10) % 2 == 1;
                Color color = colors[(x < width / 2 ? 0 : 1) + (y < height / 2 ? 0 : 2)];
                bitmap.SetPixel(x, y, black ? Color.Black : color);
            }
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bmp");
        bitmap.Save(path, ImageFormat.Bmp);
        return path;
    }

    static MainWindow Window(int width, int height, bool checkered = false)
    {
        MainWindow window = new MainWindow();
        window.LoadPicture(WritePicture(width, height, checkered));
        return window;
    }

    static VALRADORPictureBox PictureBox(MainWindow window)
    {
        // The window gives no public way to reach its picture box, so the private field is read by
        // reflection.
        FieldInfo field = typeof(MainWindow).GetField("mPictureBox", BindingFlags.Instance | BindingFlags.NonPublic);
        return (VALRADORPictureBox)field.GetValue(window);
    }

    static ToolStripItem Tool(MainWindow window, string name)
    {
        // Tools are found by item name on the control named ToolStrip.
        return ((ToolStrip)window.Controls["ToolStrip"]).Items[name];
    }

    static TrackBar SliderBar(MainWindow window, string dropDown, int index)
    {
        ToolStripDropDownButton button = (ToolStripDropDownButton)Tool(window, dropDown);
        // Each slider is a TrackBar hosted by a ToolStripControlHost at the given index of the
        // drop-down.
        return (TrackBar)((ToolStripControlHost)button.DropDownItems[index]).Control;
    }

    /// <summary>
    /// Moves a slider of a drop-down menu as the user does
    /// </summary>
    static void Slider(MainWindow window, string dropDown, int index, int value)
    {
        TrackBar bar = SliderBar(window, dropDown, index);
        bar.Value = value;
        // Setting Value does not raise Scroll, which TrackBar only raises for user movement, so
        // the protected OnScroll is invoked to run the window's handler.
        Call(bar, "OnScroll", EventArgs.Empty);
    }

    static void Call(object target, string method, params object[] args)
    {
        // The On... event methods are protected, so they are looked up with NonPublic binding and
        // invoked on the instance.
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    static void Drag(MainWindow window, Point from, Point to)
    {
        // A drag is one press, a single move straight to the end point, and a release, all with
        // the left button.
        Call(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
        Call(window, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
        Call(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
    }

    static Bitmap Paint(MainWindow window)
    {
        // Paint draws into an offscreen bitmap the size of the client area, so pixels can be read
        // back without showing the window.
        Bitmap screen = new Bitmap(window.ClientSize.Width, window.ClientSize.Height);
        Call(window, "OnPaint", new PaintEventArgs(Graphics.FromImage(screen), window.ClientRectangle));
        return screen;
    }

    /// <summary>
    /// Where the window shows a picture of that size: fitted and centred
    /// </summary>
    static Rectangle PicRect(MainWindow window, int width, int height)
    {
        Size client = window.ClientSize;
        // The smaller of the two ratios fits the whole picture; for a 800 × 600 client and a 400 ×
        // 300 picture the scale is 2 and the rectangle is (0, 0, 800, 600).
        float scale = Math.Min((float)client.Width / width, (float)client.Height / height);
        int w = (int)(width * scale);
        int h = (int)(height * scale);
        // Centring uses integer halves, so odd leftover pixels fall on the right and bottom.
        return new Rectangle(client.Width / 2 - w / 2, client.Height / 2 - h / 2, w, h);
    }

    static Bitmap Save(VALRADORPictureBox box, ImageFormat format)
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The picture box writes the file and it is read back, so tests check what would reach
        // disk rather than the on-screen view.
        box.SaveBitmap(path, format);
        return new Bitmap(path);
    }

    static int Difference(Bitmap a, Bitmap b, Rectangle area)
    {
        // Counts differing pixels in area; both bitmaps must cover it.
        int count = 0;
        for (int y = area.Top; y < area.Bottom; y++)
            for (int x = area.Left; x < area.Right; x++)
                if (a.GetPixel(x, y) != b.GetPixel(x, y))
                    count++;
        return count;
    }

    /// <summary>
    /// Fills in the caption dialog once it is open and closes it with the named button
    /// </summary>
    static void AnswerTextDialog(string text, int size, string buttonName)
    {
        // The handler is declared before it is assigned so the lambda can remove itself.
        EventHandler answer = null;
        answer = (sender, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is EnterTextDlg && form.Visible)
                {
                    // Unhooking first makes the dialog be answered only once, even though Idle
                    // fires again while the dialog closes.
                    Application.Idle -= answer;
                    form.Controls["CaptionBox"].Text = text;
                    ((NumericUpDown)form.Controls["SizeBox"]).Value = size;
                    ((Button)form.Controls[buttonName]).PerformClick();
                    return;
                }
            }
        };
        Application.Idle += answer;
    }

    /// <summary>
    /// Writes a program at path that records how it was started, and returns the record's path
    /// </summary>
    static string Recorder(string path)
    {
        string record = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The script prints its own path followed by all of its arguments into the record file.
        File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$0 $*\" > '" + record + "'\n");
        // The script must be executable to be started as a program.
        Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        return record;
    }

    static string WaitFor(string record)
    {
        // Polls for up to 100 × 100 ms, about 10 seconds, for the recorder to start.
        for (int i = 0; i < 100 && !File.Exists(record); i++)
            Thread.Sleep(100);
        // The extra pause lets the recorder finish writing once the file exists; if it never
        // appeared, ReadAllText throws and the test fails.
        Thread.Sleep(100);
        return File.ReadAllText(record);
    }

    #endregion
}
