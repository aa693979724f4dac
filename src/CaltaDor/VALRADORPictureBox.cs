/*
 * Paints, prints and saves one picture through a single rendering path: the current bitmap gets a
 * white caption band with text below it, then a colour matrix for brightness and saturation, then
 * blurring of the face detector's rectangles. Zoom is held as a level plus a top-left origin in
 * bitmap pixels. Crops replace the working bitmap, while the bitmap as read is kept so a crop can
 * be undone. DrawImage records where the picture landed on screen and which part was shown.
 * GetBitmapWithText stores the caption's share of the height in Module1.mPercentText. Crop,
 * AddBlurRect and panning read those values, so a paint must come before them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


using System.Drawing.Printing;

namespace CaltaDor
{
    public class VALRADORPictureBox : UserControl
    {
        /// <summary>
        /// The picture every render starts from; after a crop it is the cropped copy, and the
        /// control disposes it when disposed.
        /// </summary>
        private Bitmap mOriginalBitmap;
        /// <summary>
        /// The picture as ReadBitmap loaded it; a crop never replaces it, so UndoCrop can go back
        /// to it.
        /// </summary>
        private Bitmap mSourceBitmap;
        private float mBrightness;
        private float mContrast;
        private float mSaturation;
        /// <summary>
        /// Part of the rendered bitmap shown at the last paint, in its pixels; ChangeZoomPoint
        /// scales moves by its width, so moves are zero until DrawImage has run.
        /// </summary>
        private Rectangle mZoomRect;
        /// <summary>
        /// Where the last paint put the picture inside the draw rectangle; screen selections are
        /// mapped to bitmap pixels through it.
        /// </summary>
        private Rectangle mPicRect;
        /// <summary>
        /// Magnification factor; at 2 the view shows half the width and half the height.
        /// </summary>
        private float mZoomLevel;
        /// <summary>
        /// With miZoomX, the top-left of the visible region in bitmap pixels, kept inside the
        /// bitmap by ChangeZoomPoint and GetZoomRect.
        /// </summary>
        private float miZoomY;
        private float miZoomX;
        private string mXmlDisplayString;
        private string mDisplayString;
        private int mFontSize;
        private int mXmlFontSize;
        private int localFont;
        private int localXmlFont;
        private bool mbIsCropped;
        /// <summary>
        /// When set, each render blurs the face detector's rectangles on a copy; the pixels of
        /// mOriginalBitmap are not changed by it.
        /// </summary>
        private bool mbBlurFaces;
        /// <summary>
        /// Whether the second caption line is drawn; it also needs mXmlDisplayString to be
        /// non-empty.
        /// </summary>
        private bool mbAddXml;
        private FaceDetector mFaceDetector;
        private System.ComponentModel.Container components;
        private bool mbDataLoaded;
        

        #region Public Methods
        public VALRADORPictureBox()
        {
            // If setup throws, the partly built control releases its resources before the
            // exception goes on.
            try
            {
                mFaceDetector = new FaceDetector();
                InitializeComponent();
                mbAddXml = false;
                // With saturation 1 and brightness 0 the colour matrix leaves colours as they are.
                mBrightness = 0.0f;
                mContrast = 1.0f;
                mSaturation = 1.0f;
                mZoomLevel = 1.0f;
                miZoomX = 0.0f;
                miZoomY = 0.0f;
                mDisplayString = "";
                mXmlDisplayString = "";
                mbIsCropped = false;
                // Each shown caption line adds this many pixels of height below the picture.
                mFontSize = 20;
                mXmlFontSize = 20;
                
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public bool SaveBitmap(string filename, ImageFormat format)
        {
            // Saves the rendered picture, with colour changes, caption and blur, not the raw
            // bitmap; an error from Save reaches the caller, so true is the only value returned.
            Bitmap bmp = GetAdjustedBitmapWithText();
            bmp.Save(filename, format);
            bmp.Dispose();
            return true;
        }

        /// <summary>
        /// Loads the file as a new picture with no crop, blur or caption to undo. A file that
        /// cannot be read leaves no picture loaded.
        /// </summary>
        public void ReadBitmap(string filename)
        {
            mFaceDetector = new FaceDetector();
            mbBlurFaces = false;
            mbIsCropped = false;
            mDisplayString = "";
            try
            {
                mOriginalBitmap = new Bitmap(filename);
            }
            catch (System.Exception)
            {
                // The load error is swallowed here; isBitmapLoaded then reports false.
                mOriginalBitmap = null;
            }
            // Kept so that UndoCrop can return to the picture as it was read.
            mSourceBitmap = mOriginalBitmap;
        }

        /// <summary>
        /// DrawImage checks for a picture itself, but zoom, crop, blur, save and print use
        /// mOriginalBitmap directly, so callers test this first.
        /// </summary>
        public bool isBitmapLoaded()
        {
            return (mOriginalBitmap != null);
        }

        /// <summary>
        /// Print-page handler: a small picture is first enlarged to at least 300 units on each
        /// side, then shrunk to fit the margins with its aspect ratio kept, and drawn centred
        /// across the page at the top margin.
        /// </summary>
        public void PrintBitmap(Object sender, PrintPageEventArgs e)
        {
            double fdWidth;
            double fdHeight;
            Bitmap adjustedBitmap = GetAdjustedBitmapWithText();
            fdWidth = adjustedBitmap.Width;
            fdHeight = adjustedBitmap.Height;
            double dScale;
            // For a 200 by 100 picture, the width scale 1.5 gives 300 by 150, then the height
            // scale 2 gives 600 by 300; with a 500-wide margin the third step scales by 500/600 to
            // 500 by 250.
            if (fdWidth < 300.0)
            {
                dScale = 300.0 / adjustedBitmap.Width;
                fdWidth = dScale * fdWidth;
                fdHeight = dScale * fdHeight;
            }
            if (fdHeight < 300.0)
            {
                dScale = 300.0 / fdHeight;
                fdWidth = dScale * fdWidth;
                fdHeight = dScale * fdHeight;
            }
            // The fit-to-margin steps run after the enlargement, so the margins win when both
            // apply.
            if (fdWidth > e.MarginBounds.Width)
            {
                dScale = e.MarginBounds.Width / fdWidth;
                fdWidth = dScale * fdWidth;
                fdHeight = dScale * fdHeight;
            }
            if (fdHeight > e.MarginBounds.Height)
            {
                dScale = e.MarginBounds.Height / fdHeight;
                fdWidth = dScale * fdWidth;
                fdHeight = dScale * fdHeight;
            }
            // Half of the margin's left plus right is its centre; subtracting half the width
            // centres the picture on it.
            int nLeft = (int)((e.MarginBounds.Right + e.MarginBounds.Left) / 2 - fdWidth*.5);
            int nTop = e.MarginBounds.Top;
            e.Graphics.DrawImage(adjustedBitmap, nLeft, nTop, (int)fdWidth, (int)fdHeight);
            adjustedBitmap.Dispose();
        }

        /// <summary>
        /// Only stores the value; it shows at the next render, where GetColorMatrix adds it to each
        /// colour channel.
        /// </summary>
        public bool ChangeBrightness(float NewBrightness)
        {
            mBrightness = NewBrightness;
            return true;
        }

        public bool ChangeContrast(float NewContrast)
        {
            mContrast = NewContrast;
            return true;
        }

        /// <summary>
        /// Only stores the value; GetColorMatrix reads it at the next render.
        /// </summary>
        public bool ChangeSaturation(float NewSaturation)
        {
            mSaturation = NewSaturation;
            return true;
        }

        /// <summary>
        /// Changes magnification about the centre of the visible region.
        /// </summary>
        public bool ChangeZoom(float NewZoomLevel)
        {
            // GetZoomRect may also pull the stored origin back inside the bitmap while measuring.
            Rectangle oldZoomedRect = GetZoomRect(mOriginalBitmap);
            mZoomLevel = NewZoomLevel;
            // For an 800-wide picture going from zoom 1 to 2, the width shrinks from 800 to 400
            // and the origin moves right by 200, keeping the centre at 400.
            Rectangle newZoomedRect = GetZoomRect(mOriginalBitmap);
            // The size change is already in bitmap pixels, so the origin moves by it directly and
            // ChangeZoomPoint, which scales its arguments, is only asked to clamp.
            miZoomX += (float)((oldZoomedRect.Width - newZoomedRect.Width) * .5);
            miZoomY += (float)((oldZoomedRect.Height - newZoomedRect.Height) * .5);
            ChangeZoomPoint(0.0f, 0.0f);
            return true;
        }

        /// <summary>
        /// Pans by the given amounts scaled by the visible share of the bitmap, then clamps the
        /// origin so the visible region stays inside the bitmap.
        /// </summary>
        public bool ChangeZoomPoint(float NewZoomX, float NewZoomY)
        {
            // At zoom 2 on an 800-wide picture mZoomRect.Width is 400, so a move of 100 shifts the
            // origin by 50 bitmap pixels.
            miZoomX += (float)mZoomRect.Width / mOriginalBitmap.Width * NewZoomX;
            miZoomY += (float)mZoomRect.Height / mOriginalBitmap.Height * NewZoomY;
            if (miZoomX < 0.0f)
            {
                miZoomX = 0.0f;
            }
            if (miZoomY < 0.0f)
            {
                miZoomY = 0.0f;
            }
            // The upper limits use the bitmap's own size over the zoom, without any caption band.
            if (GetWidthOfZoomRect() + miZoomX > mOriginalBitmap.Width)
                miZoomX = mOriginalBitmap.Width - GetWidthOfZoomRect();
            if (GetHeightOfZoomRect() + miZoomY > mOriginalBitmap.Height)
                miZoomY = mOriginalBitmap.Height - GetHeightOfZoomRect();

            return true;
        }

        /// <summary>
        /// Both rectangles are in screen terms; the selected part replaces mOriginalBitmap at full
        /// resolution.
        /// </summary>
        public void Crop(Rectangle cropRect, Rectangle clientRect)
        {
            Rectangle imgRect = ScreenRectToPicRect(cropRect, clientRect);
            // A selection that misses the picture trims to an empty or negative size and is
            // ignored.
            if (imgRect.Width > 0 && imgRect.Height > 0)
            {
                // Blur rectangles move into the cropped coordinates along with the picture.
                mFaceDetector.AdjustForCrop(mPicRect, imgRect);
                // bOut has the picture's own size, so the caption band drawn below the picture
                // falls outside it and only picture pixels are cropped.
                Bitmap bOut = new Bitmap(mOriginalBitmap.Width, mOriginalBitmap.Height);
                Graphics g = Graphics.FromImage(bOut);
                Bitmap bitmap = GetBitmapWithText(mOriginalBitmap);
                g.DrawImage(bitmap, 0, 0);
                Bitmap bitmapNew = bOut.Clone(imgRect, bOut.PixelFormat);
                // The clone is redrawn into a fresh bitmap of the same size, so the stored picture
                // is a separate 32-bit ARGB bitmap.
                Bitmap newSize = new Bitmap(imgRect.Width, imgRect.Height);
                // The picture as read stays for UndoCrop; an earlier crop is no longer needed.
                if (mOriginalBitmap != mSourceBitmap)
                    mOriginalBitmap.Dispose();
                mOriginalBitmap = newSize;
                Graphics g2 = Graphics.FromImage(newSize);
                Rectangle rect = new Rectangle(0, 0, imgRect.Width, imgRect.Height);
                g2.DrawImage(bitmapNew, rect);
                g.Dispose();
                g2.Dispose();
                bOut.Dispose();
                bitmap.Dispose();
                bitmapNew.Dispose();
                mbIsCropped = true;
            }

        }

        /// <summary>
        /// Also restores the blur rectangles saved at the first crop; the zoom origin is left as it
        /// is.
        /// </summary>
        public void UndoCrop()
        {
            mFaceDetector.UndoCrop();
            // Returns to the picture as ReadBitmap read it.
            if (mOriginalBitmap != mSourceBitmap)
                mOriginalBitmap.Dispose();
            mOriginalBitmap = mSourceBitmap;
            mbIsCropped = false;
        }

        /// <summary>
        /// Turning on adds detected faces to any rectangles already set; turning off deletes every
        /// rectangle, including those added by hand.
        /// </summary>
        public void BlurFaces(bool bBlur)
        {
            mbBlurFaces = bBlur;
            if (bBlur)
            {
                // DetectFaces returns the same bitmap it is given, so only the face list changes
                // here.
                mOriginalBitmap = mFaceDetector.DetectFaces(mOriginalBitmap);
            }
            else
            {
                mFaceDetector.ClearBlurred();
            }
        }

        public void AddBlurRect(Rectangle blurRect, Rectangle winRect)
        {
            Rectangle bitmapBlurRect = ScreenRectToPicRect(blurRect, winRect);
            // A selection at least as wide or as tall as the window is skipped, as is one that
            // misses the picture.
            if (bitmapBlurRect.Width > 0 && 
                bitmapBlurRect.Height > 0 &&
                blurRect.Width < winRect.Width &&
                blurRect.Height < winRect.Height)
            {
                
                mFaceDetector.AddBlurRect(bitmapBlurRect);
                // Setting the flag makes the new rectangle show at the next render without a call
                // to BlurFaces.
                mbBlurFaces = true;
            }
        }

        public bool IsCropped()
        {
            return mbIsCropped;
        }

        public bool isZoomed()
        {
            // An exact comparison: any level other than exactly 1 counts as zoomed.
            return (mZoomLevel != 1.0);
        }

        public bool IsBlurred()
        {
            return mFaceDetector.IsBlurred();
        }

        public bool isAddXml()
        {
            return mbAddXml;
        }

        public void doAddXml()
        {
            mbAddXml = true;
        }

        public void doNotAddXml()
        {
            mbAddXml = false;
        }

        public void AddText(string text)
        {
            mDisplayString = text;
        }

        public void RemoveText()
        {
            mDisplayString = "";
        }

        public string GetText()
        {
            return mDisplayString;
        }

        public void ChangeFontSize(int NewFontSize)
        {
            // Both caption lines share one size.
            mFontSize = NewFontSize;
            mXmlFontSize = NewFontSize;
        }

        public int GetFontSize()
        {
            return mFontSize;
        }

        public int GetXmlFontSize()
        {
            return mXmlFontSize;
        }

        /// <summary>
        /// Paint step; it also records mPicRect and mZoomRect, which later crops, blur rectangles
        /// and pans depend on.
        /// </summary>
        public void DrawImage(Rectangle drawRect, PaintEventArgs e)
        {
            if (mOriginalBitmap != null)
            {
                Bitmap adjustedBitmap = GetAdjustedBitmapWithText();
                mPicRect = GetDrawRect(adjustedBitmap, drawRect);
                // Measured on the rendered bitmap, which is taller than mOriginalBitmap when a
                // caption is shown.
                mZoomRect = GetZoomRect(adjustedBitmap);
                e.Graphics.DrawImage(
                    adjustedBitmap,
                    mPicRect,
                    mZoomRect.X,
                    mZoomRect.Y,
                    mZoomRect.Width,
                    mZoomRect.Height,
                    GraphicsUnit.Pixel);
                adjustedBitmap.Dispose();
            }
        }

        public bool IsVehicleDataLoaded()
        {
            return mbDataLoaded;
        }
    #endregion

    #region Private Methods

    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The rendered copies are disposed by the methods that make them; only the working
                // picture is held here.
                if (mOriginalBitmap != null)
                    mOriginalBitmap.Dispose();
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Builds a GDI+ colour matrix in which each row gives one input channel's share of each output
    /// channel and the last row adds a constant.
    /// </summary>
    ColorMatrix GetColorMatrix()
    {
        ColorMatrix colorMatrix = new ColorMatrix();

        // At saturation 1 the colour rows are the identity; at 0 every output channel gets 0.3086
        // red + 0.6094 green + 0.0820 blue, weights summing to 1, so pure red becomes grey 0.3086.
        colorMatrix.Matrix00 = (float)((1.0 - mSaturation) * 0.3086 + mSaturation);
        colorMatrix.Matrix01 = (float)((1.0 - mSaturation) * 0.3086);
        colorMatrix.Matrix02 = (float)((1.0 - mSaturation) * 0.3086);
        colorMatrix.Matrix03 = 0.0f;
        colorMatrix.Matrix04 = 0.0f;
        colorMatrix.Matrix10 = (float)((1.0 - mSaturation) * 0.6094);
        colorMatrix.Matrix11 = (float)((1.0 - mSaturation) * 0.6094 + mSaturation);
        colorMatrix.Matrix12 = (float)((1.0 - mSaturation) * 0.6094);
        colorMatrix.Matrix13 = 0.0f;
        colorMatrix.Matrix14 = 0.0f;
        colorMatrix.Matrix20 = (float)((1.0 - mSaturation) * 0.0820);
        colorMatrix.Matrix21 = (float)((1.0 - mSaturation) * 0.0820);
        colorMatrix.Matrix22 = (float)((1.0 - mSaturation) * 0.0820 + mSaturation);
        colorMatrix.Matrix23 = 0.0f;
        colorMatrix.Matrix24 = 0.0f;
        colorMatrix.Matrix30 = 0.0f;
        colorMatrix.Matrix31 = 0.0f;
        colorMatrix.Matrix32 = 0.0f;
        colorMatrix.Matrix33 = 1.0f;
        colorMatrix.Matrix34 = 0.0f;
        // Added to red, green and blue in units where 1 is full intensity, so 0.1 lifts each
        // channel by a tenth.
        colorMatrix.Matrix40 = mBrightness;
        colorMatrix.Matrix41 = mBrightness;
        colorMatrix.Matrix42 = mBrightness;
        colorMatrix.Matrix43 = 0.0f;
        colorMatrix.Matrix44 = 1.0f;

        return colorMatrix;
    }

    /// <summary>
    /// Returns a new bitmap the caller must dispose; colour is applied by drawing the captioned
    /// bitmap onto itself through the matrix, so the white band and black text pass through it too.
    /// </summary>
    Bitmap GetAdjustedBitmapWithText()
     {
        Bitmap bitmap = GetBitmapWithText(mOriginalBitmap);
        ImageAttributes imAttr = new ImageAttributes();
        imAttr.SetColorMatrix(GetColorMatrix(),ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        Graphics graphics = Graphics.FromImage(bitmap);
        Rectangle drawRect = new Rectangle(0,0, bitmap.Width, bitmap.Height);
        graphics.DrawImage(bitmap, drawRect, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imAttr);
        graphics.Dispose();
        imAttr.Dispose();
        if(mbBlurFaces)
        {
            // The blurred copy replaces the bitmap, which nothing else holds.
            Bitmap blurredBitmap = mFaceDetector.GetBlurredBitmap(bitmap);
            bitmap.Dispose();
            bitmap = blurredBitmap;
        }

        return bitmap;
    }

    /// <summary>
    /// Returns a new bitmap, taller by one band per shown caption line, with the picture at the top
    /// on white.
    /// </summary>
    Bitmap GetBitmapWithText(Bitmap bmp)
    {
        int localFont;
        int localXmlFont;
        if (mDisplayString.Length > 0) localFont = mFontSize;
        else localFont = 0;
        if (mXmlDisplayString.Length > 0 && mbAddXml) localXmlFont = mXmlFontSize;
        else localXmlFont = 0;
        ImageAttributes imAttr = new ImageAttributes();
        Bitmap newBmp = new Bitmap(bmp.Width, bmp.Height + localXmlFont + localFont);
        Graphics graphics = Graphics.FromImage(newBmp);
        // A 400-high picture with one 20-pixel band gives 20/420; TrimRect and ScreenRectToPicRect
        // read this share to keep selections off the band.
        Module1.mPercentText = (float)(localXmlFont + localFont) / newBmp.Height;
        graphics.Clear(Color.White);


        Rectangle drawRect = new Rectangle(0, 0, bmp.Width, bmp.Height);
        graphics.DrawImage(bmp, drawRect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imAttr);
        
        int drawBound = bmp.Height;
        
        if (mDisplayString.Length > 0)
        {

            // A 20-pixel band gives 20/10 + 20/2 = 12 points with integer division, for text drawn
            // inside the band.
            Font drawFont = new Font("Arial", localFont / 10 + localFont / 2);
            SolidBrush drawBrush = new SolidBrush(Color.Black);

            PointF drawPoint = new PointF(0, drawBound);
            
            graphics.DrawString(mDisplayString, drawFont,
                    drawBrush, drawPoint);
            drawFont.Dispose();
            drawBrush.Dispose();

            // The second line starts below the first band.
            drawBound += localFont;

        }

        if (mXmlDisplayString.Length > 0 && mbAddXml)
        {

            Font drawFont = new Font("Arial", localXmlFont / 10 + localXmlFont / 2);
            SolidBrush drawBrush = new SolidBrush(Color.Black);

            PointF drawPoint = new PointF(0, drawBound);

            graphics.DrawString(mXmlDisplayString, drawFont,
                    drawBrush, drawPoint);
            drawFont.Dispose();
            drawBrush.Dispose();
        }
        graphics.Dispose();
        imAttr.Dispose();
        return newBmp;
    }

    /// <summary>
    /// Fits the bitmap into drawRect with the smaller scale and centres it against drawRect's size,
    /// not its location; 800 by 420 into 600 by 600 gives scale 0.75 and 600 by 315 at (0, 143).
    /// </summary>
    Rectangle GetDrawRect(Bitmap adjustedBitmap, Rectangle drawRect)
    {
        Rectangle picRect = new Rectangle();
        double newWidth = adjustedBitmap.Width;
        double newHeight = adjustedBitmap.Height;
        double widthScale = drawRect.Width / newWidth;
        double heightScale = drawRect.Height / newHeight;
        float scale;
        if (heightScale < widthScale)
        {
            scale = (float)heightScale;
        }
        else
        {
            scale = (float)widthScale;
        }
        picRect.Width = (int)(newWidth * scale);
        picRect.Height = (int)(newHeight * scale);
        picRect.X = (drawRect.Width / 2) - picRect.Width / 2;
        picRect.Y = (drawRect.Height / 2) - picRect.Height / 2;
        return picRect;
    }

    /// <summary>
    /// Size is the bitmap size over the zoom level and the origin comes from miZoomX/Y; an origin
    /// that runs past the right or bottom edge is pulled back and written to the fields as well.
    /// </summary>
    Rectangle GetZoomRect(Bitmap adjustedBitmap)
    {
        Rectangle zoomRect = new Rectangle();
        zoomRect.X = (int)miZoomX;
        zoomRect.Y = (int)miZoomY;
        zoomRect.Width = (int)(adjustedBitmap.Width / mZoomLevel);
        zoomRect.Height = (int)(adjustedBitmap.Height / mZoomLevel);
        if (zoomRect.Width + zoomRect.X > adjustedBitmap.Width)
        {
            zoomRect.X = adjustedBitmap.Width - zoomRect.Width;
            miZoomX = zoomRect.X;
        }
        if (zoomRect.Height + zoomRect.Y > adjustedBitmap.Height)
        {
            zoomRect.Y = adjustedBitmap.Height - zoomRect.Height;
            miZoomY = zoomRect.Y;
        }
        return zoomRect;
    }

    /// <summary>
    /// Clips a screen rectangle to the shown picture, with the bottom limit raised by the caption's
    /// share so a selection cannot reach the band.
    /// </summary>
    Rectangle TrimRect(Rectangle rectToTrim, Rectangle boundsRect)
    {
        if (rectToTrim.X < boundsRect.X)
        {
            // Width becomes Right minus the bound's left, so the right edge stays: X 0 and width
            // 50 against a bound at 10 give X 10 and width 40.
            int dx = rectToTrim.Width - boundsRect.X;
            rectToTrim.Width = rectToTrim.X + dx;
            rectToTrim.X = boundsRect.X;
        }
        if (rectToTrim.Y < boundsRect.Y)
        {
            int dy = rectToTrim.Height - boundsRect.Y;
            rectToTrim.Height = rectToTrim.Y + dy;
            rectToTrim.Y = boundsRect.Y;
        }
        if (rectToTrim.Right > boundsRect.Right)
        {
            rectToTrim.Width = boundsRect.Right - rectToTrim.X;
        }
        if (rectToTrim.Bottom > boundsRect.Bottom - boundsRect.Height * Module1.mPercentText)
        {
            // A bound at Y 10, 420 high, with share 20/420 gives a limit of 410.
            double fdBottom = boundsRect.Bottom - boundsRect.Height * Module1.mPercentText;
            rectToTrim.Height = (int)((float)fdBottom - rectToTrim.Y);
        }
        return rectToTrim;
    }

    /// <summary>
    /// Visible width in mOriginalBitmap pixels at the current zoom, without the caption band;
    /// ChangeZoomPoint clamps against it.
    /// </summary>
    int GetWidthOfZoomRect()
    {
        return (int)(mOriginalBitmap.Width / mZoomLevel);
    }

    int GetHeightOfZoomRect()
    {
        return (int)(mOriginalBitmap.Height / mZoomLevel);
    }

    Rectangle ScreenRectToPicRect(Rectangle ScreenRect, Rectangle clientRect)
    {
        // Return the rectangle using bitmap coordinates to be used with
        // mOriginalBitmap.
        Rectangle trimmedRect = TrimRect(ScreenRect, mPicRect);
        float scaleX;
        float scaleY;
        // With a client rectangle at the origin, subtracting these deltas makes the rectangle
        // relative to the picture's top-left corner.
        int DeltaX = mPicRect.X - clientRect.X;
        int DeltaY = mPicRect.Y - clientRect.Y;
        trimmedRect.X = trimmedRect.X - DeltaX;
        trimmedRect.Y = trimmedRect.Y - DeltaY;
        scaleX = (float)mPicRect.Width / mOriginalBitmap.Width;
        // Recovers the band height from its share: 400 * (20/420) / (400/420) = 20, so the
        // vertical scale divides by the rendered height of 420.
        double fdTextBandHeight = mOriginalBitmap.Height * Module1.mPercentText / (1.0 - Module1.mPercentText);
        scaleY = (float)mPicRect.Height / (mOriginalBitmap.Height + (float)fdTextBandHeight);
        // A picture shown 600 wide for an 800-wide bitmap gives a scale of 0.75, so 150 screen
        // pixels become 200.
        trimmedRect.X = (int)(trimmedRect.X / scaleX);
        trimmedRect.Y = (int)(trimmedRect.Y / scaleY);
        trimmedRect.Width = (int)(trimmedRect.Width / scaleX);
        trimmedRect.Height = (int)(trimmedRect.Height / scaleY);
        // Undoes the zoom: at zoom 2 with origin 100, a point 200 across becomes 200/2 + 100 =
        // 200.
        trimmedRect.X = (int)(trimmedRect.X / mZoomLevel + miZoomX);
        trimmedRect.Y = (int)(trimmedRect.Y / mZoomLevel + miZoomY);
        trimmedRect.Width = (int)(trimmedRect.Width / mZoomLevel);
        trimmedRect.Height = (int)(trimmedRect.Height / mZoomLevel);

        return trimmedRect;
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "VALRADORPictureBox";
        this.Size = new System.Drawing.Size(436, 408);
        this.ResumeLayout(false);
    }
    #endregion
}
}
