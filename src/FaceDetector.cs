using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;


/// <summary>
/// Keeps the list of blur rectangles in current image coordinates and, after a crop, a second list
/// in uncropped coordinates so the crop can be undone.
/// </summary>
class FaceDetector
{
    List<Rectangle> mRectList;
    List<Rectangle> mOrigList;
    int mTotalCropDX;
    int mTotalCropDY;

    public FaceDetector()
    {
        mTotalCropDX = 0;
        mTotalCropDY = 0;
        mRectList = new List<Rectangle>();
    }

    /// <summary>
    /// Shifts every blur rectangle into the coordinates of subRect and drops any that do not end up
    /// fully inside it. The rect argument is not used.
    /// </summary>
    public void AdjustForCrop(Rectangle rect, Rectangle subRect)
    {
        List<Rectangle> newRectList = new List<Rectangle>();
        // Offsets accumulate over repeated crops so later rectangles can be mapped back to the
        // uncropped image.
        mTotalCropDX += subRect.X;
        mTotalCropDY += subRect.Y;
        for (int i = 0; i < mRectList.Count; i++)
        {
            Rectangle newRect = mRectList[i];
            if (newRect.X < subRect.X && newRect.Right > subRect.X)
            {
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
            // Rectangles wholly outside the crop fail this test and are discarded, so they do not
            // come back unless the crop is undone.
            if (subRect.Contains(newRect))
            {
                newRect.X = newRect.X - subRect.X;
                newRect.Y = newRect.Y - subRect.Y;
                newRectList.Add(newRect);
            }
        }
        // Only the first crop saves the list, so undo returns to the state before any crop rather
        // than before the last one.
        if (mOrigList == null)
            mOrigList = mRectList;
        mRectList = newRectList;
    }

    /// <summary>
    /// With no saved list the current rectangles are kept, because no crop took place.
    /// </summary>
    public void UndoCrop()
    {
        mTotalCropDX = 0;
        mTotalCropDY = 0;
        List<Rectangle> toList = mOrigList;
        if (toList != null)
        {
            mRectList = toList;
            mOrigList = null;
        }
    }

    public void ClearBlurred()
    {
        mTotalCropDX = 0;
        mTotalCropDY = 0;
        if (mRectList != null)
            mRectList.Clear();
        if (mOrigList != null)
            mOrigList.Clear();
    }

    /// <summary>
    /// The rectangle is stored in cropped coordinates and, if a crop is active, also in uncropped
    /// coordinates so it survives UndoCrop.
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

    public bool IsBlurred()
    {
        return mRectList.Count != 0;
    }

    private Bitmap CreateNonIndexedImage(Bitmap src)
    {
        Bitmap newBmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
        Graphics thisGraphics = Graphics.FromImage(newBmp);
        thisGraphics.DrawImage(src, 0, 0);
        return newBmp;
    }

    /// <summary>
    /// A new rectangle already covered by an existing one is not added. Existing rectangles that
    /// fit entirely inside the new one are replaced by it.
    /// </summary>
    private void InternalAddBlurRect(Rectangle blur)
    {
        List<Rectangle> newList = new List<Rectangle>();
        bool bHasRect = true;
        for (int i = 0; i < mRectList.Count; i++)
        {
            if (mRectList[i].Contains(blur))
            {
                newList.Add(mRectList[i]);
                bHasRect = false;
            }
            else if (!blur.Contains(mRectList[i]))
                newList.Add(mRectList[i]);
        }
        if(bHasRect)
            newList.Add(blur);
        mRectList = newList;
    }
}
