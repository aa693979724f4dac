/*
 * Keeps the rectangles to blur, in the current picture's pixels, and blurs them with OpenCV when
 * asked. Rectangles come from Haar-cascade face detection or from the caller, and a new one lying
 * inside an existing one is dropped. On the first crop the list in source coordinates is saved and
 * crop origins are summed from then on, so rectangles added while cropped are also stored, shifted
 * back, in the saved list that UndoCrop restores.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using OpenCvSharp;


class FaceDetector
{
    /// <summary>
    /// Rectangles for the picture as currently cropped.
    /// </summary>
    List<Rectangle> mRectList;
    /// <summary>
    /// List from before the first crop, in source-picture pixels; null when no crop is in force.
    /// </summary>
    List<Rectangle> mOrigList;
    /// <summary>
    /// Sum of the crop origins since the first crop: crops at (100, 50) then (20, 10) give (120,
    /// 60).
    /// </summary>
    int mTotalCropDX;
    int mTotalCropDY;

    public FaceDetector()
    {
        mTotalCropDX = 0;
        mTotalCropDY = 0;
        mRectList = new List<Rectangle>();
    }

    /// <summary>
    /// Clips each rectangle to subRect, drops those outside it and moves the rest to its origin.
    /// </summary>
    public void AdjustForCrop(Rectangle rect, Rectangle subRect)
    {
        List<Rectangle> newRectList = new List<Rectangle>();
        mTotalCropDX += subRect.X;
        mTotalCropDY += subRect.Y;
        for (int i = 0; i < mRectList.Count; i++)
        {
            Rectangle newRect = mRectList[i];
            if (newRect.X < subRect.X && newRect.Right > subRect.X)
            {
                // A rectangle (80, 40, 60, 30) cropped at (100, 50) clips to (100, 50, 40, 20) and
                // ends at (0, 0, 40, 20).
                int dx = newRect.Width - subRect.X;
                newRect.Width = newRect.X + dx;
                newRect.X = subRect.X;
            }
            if (newRect.Y < subRect.Y && newRect.Bottom > subRect.Y)
            {
                int dy = newRect.Height - subRect.Y;
                newRect.Height = newRect.Y + dy;
                newRect.Y = subRect.Y;
            }
            if (newRect.Right > subRect.Right && newRect.Left < subRect.Right)
            {
                newRect.Width = subRect.Right - newRect.X;
            }
            if (newRect.Bottom > subRect.Bottom && newRect.Top < subRect.Bottom)
            {
                newRect.Height = subRect.Bottom - newRect.Y;
            }
            // A rectangle wholly outside the crop is not clipped, so it fails this test and is
            // dropped.
            if (subRect.Contains(newRect))
            {
                newRect.X = newRect.X - subRect.X;
                newRect.Y = newRect.Y - subRect.Y;
                newRectList.Add(newRect);
            }
        }
        // Only the first crop saves the list, so undo returns to the source picture in one step.
        if (mOrigList == null)
            mOrigList = mRectList;
        mRectList = newRectList;
    }

    public void UndoCrop()
    {
        mTotalCropDX = 0;
        mTotalCropDY = 0;
        if (mOrigList != null)
        {
            mRectList = mOrigList;
            mOrigList = null;
        }
    }

    public void ClearBlurred()
    {
        // A crop still in force keeps its offsets, which place later rectangles in the saved list.
        if (mOrigList == null)
        {
            mTotalCropDX = 0;
            mTotalCropDY = 0;
        }
        if (mRectList != null)
            mRectList.Clear();
        if (mOrigList != null)
            mOrigList.Clear();
    }

    /// <summary>
    /// blurRect is in current pixels; the saved copy is shifted by the crop offsets into source
    /// pixels.
    /// </summary>
    public void AddBlurRect(Rectangle blurRect)
    {
        InternalAddBlurRect(blurRect);
        if (mOrigList != null)
        {
            blurRect.X += mTotalCropDX;
            blurRect.Y += mTotalCropDY;
            mOrigList.Add(blurRect);
        }
    }

    /// <summary>
    /// Counts rectangles only; whether blurring is switched on is held by the caller.
    /// </summary>
    public bool IsBlurred()
    {
        return mRectList.Count != 0;
    }

    /// <summary>
    /// Returns a copy of the bitmap with every blur rectangle blurred and the pixels outside them
    /// unchanged.
    /// </summary>
    public Bitmap GetBlurredBitmap(Bitmap bitmap)
    {
        // A 32-bit ARGB copy, because Graphics.FromImage cannot draw on indexed pixel formats.
        Bitmap newBmp = CreateNonIndexedImage(bitmap);
        Mat mat = ToMat(newBmp);
        Graphics graphics = Graphics.FromImage(newBmp);
        Rectangle bounds = new Rectangle(0, 0, newBmp.Width, newBmp.Height);
        for (int i = 0; i < mRectList.Count; i++)
        {
            // OpenCV refuses a region that reaches past the picture, so each one is clipped to it.
            Rectangle blurRect = Rectangle.Intersect(mRectList[i], bounds);
            if (blurRect.Width == 0 || blurRect.Height == 0)
                continue;
            // The region shares pixels with mat, so blurring it in place leaves the rest alone.
            Mat region = new Mat(mat, new Rect(blurRect.X, blurRect.Y, blurRect.Width, blurRect.Height));
            // The kernel grows with the rectangle so that a face of any size becomes unreadable.
            int kernel = Math.Max(blurRect.Width, blurRect.Height) / 4 * 2 + 1;
            // Dividing by 4, doubling and adding 1 keeps the size odd, as GaussianBlur requires:
            // 100 by 80 gives 51, and a longest side under 4 gives 1, which leaves the pixels as
            // they were.
            Cv2.GaussianBlur(region, region, new OpenCvSharp.Size(kernel, kernel), 0);
            // The blurred region goes back through BMP bytes into a Bitmap and is drawn over the
            // same rectangle.
            Bitmap blurred = new Bitmap(new MemoryStream(region.ToBytes(".bmp")));
            graphics.DrawImage(blurred, blurRect);
            blurred.Dispose();
            region.Dispose();
        }
        graphics.Dispose();
        mat.Dispose();
        return newBmp;
    }

    /// <summary>
    /// Adds every frontal face found in the bitmap as a blur rectangle and returns the bitmap to
    /// show. The cascade is read from the program's folder.
    /// </summary>
    public Bitmap DetectFaces(Bitmap bitmap)
    {
        string cascadePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "haarcascade_frontalface_default.xml");
        // The cascade file is loaded afresh on every call.
        CascadeClassifier classifier = new CascadeClassifier(cascadePath);
        Mat colour = ToMat(bitmap);
        Mat gray = new Mat();
        Cv2.CvtColor(colour, gray, ColorConversionCodes.BGR2GRAY);
        // 1.1 is the scale step between search sizes and 5 the number of overlapping hits a face
        // needs.
        Rect[] faces = classifier.DetectMultiScale(gray, 1.1, 5);
        colour.Dispose();
        gray.Dispose();
        classifier.Dispose();
        for (int i = 0; i < faces.Length; i++)
            AddBlurRect(new Rectangle(faces[i].X, faces[i].Y, faces[i].Width, faces[i].Height));
        return bitmap;
    }

    /// <summary>
    /// OpenCV reads the bitmap from its BMP bytes, as three colour channels.
    /// </summary>
    private static Mat ToMat(Bitmap bitmap)
    {
        MemoryStream stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Bmp);
        return Cv2.ImDecode(stream.ToArray(), ImreadModes.Color);
    }

    private Bitmap CreateNonIndexedImage(Bitmap src)
    {
        Bitmap newBmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
        Graphics thisGraphics = Graphics.FromImage(newBmp);
        thisGraphics.DrawImage(src, 0, 0);
        thisGraphics.Dispose();
        return newBmp;
    }

    /// <summary>
    /// Keeps one rectangle per nested group: a new rectangle inside an existing one is not added,
    /// and existing ones inside the new one are replaced by it, so adding (0, 0, 100, 100) over
    /// (10, 10, 20, 20) leaves only the larger.
    /// </summary>
    private void InternalAddBlurRect(Rectangle blur)
    {
        List<Rectangle> newList = new List<Rectangle>();
        bool bAddRect = true;
        for (int i = 0; i < mRectList.Count; i++)
        {
            if (mRectList[i].Contains(blur))
            {
                newList.Add(mRectList[i]);
                bAddRect = false;
            }
            else if (!blur.Contains(mRectList[i]))
                newList.Add(mRectList[i]);
        }
        if(bAddRect)
            newList.Add(blur);
        mRectList = newList;
    }
}
