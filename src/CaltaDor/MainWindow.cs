/*
 * Hosts the picture viewer's main window: a toolbar and two slider menus in front of a
 * VALRADORPictureBox, which does all reading, drawing, zooming, cropping, blurring, captioning,
 * saving and printing of the image. A single window-state value, changed only through
 * SetWindowState, decides which toolbar buttons are enabled, which cursor and highlight are shown,
 * and what each mouse event does. Mouse down, move and up record the two corners of a selection or
 * the last drag point. GetSelectionRect turns those corners into a rectangle, which Paint outlines
 * over the image and which Crop_Click and the blur release hand to the picture box along with the
 * client rectangle. Most handlers finish by invalidating the client area so that Paint redraws the
 * image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace CaltaDor
{
    /// <summary>
    /// The main VALRADOR Image viewer application window
    /// </summary>
    public class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// All image work is delegated to this object, and SetWindowState and SetPictureLoaded
        /// query it, so it has to exist before either of them runs.
        /// </summary>
        private VALRADORPictureBox   mPictureBox;               // Reference to the containing picture box object
        /// <summary>
        /// Only read in RemoveBlur_Click, where a visible instance is taken out of the window's
        /// controls.
        /// </summary>
        private Form            mFaceBlurDlg;
        private TrackBar        mZoomBar;              // Zoom slider bar
        private TrackBar        mBrightnessBar;        // Brightness slider bar
        private TrackBar        mContrastBar;          // Contrast slider bar
        /// <summary>
        /// Saturation slider, 0 to 100; saturationBar_Scroll divides the value by 100 to get a
        /// factor from 0.0 to 1.0.
        /// </summary>
        private TrackBar        mSaturationBar;

        /// <summary>
        /// Selects the behaviour of MouseDown, MouseMove, MouseUp and Paint; it is assigned only
        /// inside SetWindowState.
        /// </summary>
        private eWindowState    meCurrWindowState;          // Current window state

        /// <summary>
        /// mouseDownPos and mouseMovePos are the opposite corners of the lasso or blur selection,
        /// in window client coordinates.
        /// </summary>
        private Point           mouseDownPos;               // Stored mouse down position
        private Point           mouseMovePos;               // Stored mouse move position
        /// <summary>
        /// Last point seen while panning, so each MouseMove turns only the movement since the
        /// previous event into a pan offset.
        /// </summary>
        private Point           draggingLastPos;            // Stored dragging position
	
        // CLASSES //
	
        /// <summary>
        /// Class contructor
        /// </summary>
        public MainWindow()
        {
            // Becomes true only after every step below succeeds; if anything throws, the finally
            // block disposes the half-built form and the exception still propagates.
            bool constructed = false;
            try
            {
                // Created ahead of InitializeComponent and SetWindowState, because the state code
                // calls IsBlurred and isZoomed on it.
                mPictureBox = new VALRADORPictureBox();
                // Required for Windows Form Designer support
                InitializeComponent();

                // Initalize zoom slider
                mZoomBar = new TrackBar();
                // AutoSize must be off for the fixed Height of 24 to take effect inside the
                // drop-down.
                mZoomBar.AutoSize = false;
                mZoomBar.Height = 24;
                // Scroll is raised by user moves of the slider, so the code that sets
                // mZoomBar.Value to 100 directly does not re-enter zoomBar_Scroll.
                mZoomBar.Scroll += new System.EventHandler(this.zoomBar_Scroll);

                // zoomBar_Scroll divides by 100, so a value of 250 becomes a zoom factor of 2.5.
                mZoomBar.Maximum = 400;        // 100 - 400 for 100% - 400%
                mZoomBar.Minimum = 100;

                // Make background color either all black or all white
                mZoomBar.BackColor = Color.White;

                // Add slider bar to menu bar
                ZoomDropDown.DropDownItems.Add(new ToolStripControlHost(mZoomBar));

                // Add labels to settings menu
                PictureSettings.DropDownItems.Add(new ToolStripLabel("Brightness"));

                // Intialize brightness slider
                mBrightnessBar = new TrackBar();
                mBrightnessBar.AutoSize = false;
                mBrightnessBar.Height = 24;
                // brightnessBar_Scroll divides by 100, so the range maps to -0.5 through 0.5, with
                // 0 meaning unchanged.
                mBrightnessBar.Minimum = -50;       // -50 to 50 center at 0
                mBrightnessBar.Maximum = 50;
                mBrightnessBar.Value = 0;
                mBrightnessBar.TickFrequency = 25;

                // Make background color either all black or all white
                mBrightnessBar.BackColor = Color.White;

                mBrightnessBar.Scroll += new System.EventHandler(this.brightnessBar_Scroll);

                // Add slider bar to settings menu
                PictureSettings.DropDownItems.Add(new ToolStripControlHost(mBrightnessBar));

                // Add labels to settings menu
                PictureSettings.DropDownItems.Add(new ToolStripLabel("Saturation"));

                // Intialize saturation slider
                mSaturationBar = new TrackBar();
                mSaturationBar.AutoSize = false;
                mSaturationBar.Height = 24;
                mSaturationBar.Minimum = 0;       // 0 to 100 max saturation at 100
                mSaturationBar.Maximum = 100;
                // Starts at full saturation, which passes a factor of 1.0 to the picture box once
                // the slider is moved.
                mSaturationBar.Value = 100;
                mSaturationBar.TickFrequency = 25;

                // Make background color either all black or all white
                mSaturationBar.BackColor = Color.White;

                mSaturationBar.Scroll += new System.EventHandler(this.saturationBar_Scroll);

                // Add slider bar to settings menu
                PictureSettings.DropDownItems.Add(new ToolStripControlHost(mSaturationBar));

                // Update gui stuff
                SetWindowState(eWindowState.WS_STARTUP);
                // The buttons below are not covered by SetPictureLoaded and are disabled here so
                // nothing but Open works before a picture is loaded; UndoBlur is forced off even
                // though SetPictureLoaded set it from IsBlurred.
                ToolStrip.Cursor = Cursors.Arrow;
                SetPictureLoaded(false);
                BlurButton.Enabled = false;
                Crop.Enabled = false;
                UndoCrop.Enabled = false;
                RemoveText.Enabled = false;
                UndoBlur.Enabled = false;
                constructed = true;
            }
            finally
            {
                // Disposes through the base class directly, since the override would touch
                // components that may not be set up yet.
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Loads an VALRADOR image file
        /// </summary>
        /// <param name="PicToLoad">File name of the picture to load</param>
        public void LoadPicture(string PicToLoad)
        {
            // Changes only toolbar enablement, based on whether the read succeeded; the window
            // state is left as it was.
            mPictureBox.ReadBitmap(PicToLoad);
            SetPictureLoaded(mPictureBox.isBitmapLoaded());
        }


        /// <summary>
        /// Updates current state window to allow new options 
        /// </summary>
        /// <param name="windowState">The new state of the window</param>
        public void SetWindowState(eWindowState windowState)
        {
            // Every state first clears the highlight on all three tool buttons, so that only the
            // button matching the new state is highlighted afterwards.
            meCurrWindowState = windowState;

            Lasso.BackColor = SystemColors.Control;
            BlurButton.BackColor = SystemColors.Control;
            CursorButton.BackColor = SystemColors.Control;
            // Enable and disable options depending on the window state
            switch (meCurrWindowState)
            {
                case (eWindowState.WS_STARTUP):
                    SetPictureLoaded(false);
                    this.Cursor = Cursors.Default;
                    break;

                case (eWindowState.WS_PICTURE_LOADED):
                    Crop.Enabled = false;
                    SetPictureLoaded(true);
                    this.Cursor = Cursors.Default;
                    CursorButton.BackColor = SystemColors.Highlight;
                    break;

                case (eWindowState.WS_CURSOR_CLICKED):
                    Crop.Enabled = false;
                    // The SizeAll cursor appears only when the image is zoomed, showing that
                    // dragging will pan it.
                    if (mPictureBox.isZoomed() == true)
                        this.Cursor = Cursors.SizeAll;
                    else
                        this.Cursor = Cursors.Default;
                    SetPictureLoaded(true);
                    CursorButton.BackColor = SystemColors.Highlight;
                    break;

                // Lasso enabled and lasso in progress share their handling; Blur stays available
                // and Crop is off until a selection is finished.
                case (eWindowState.WS_LASSO_ENABLE):
                case (eWindowState.WS_LASSO_PROGRESS):
                    this.Cursor = Cursors.Cross;
                    Lasso.BackColor = SystemColors.Highlight;
                    BlurButton.Enabled = true;
                    Crop.Enabled = false;
                    SetPictureLoaded(true);
                    break;

                // This is the only state that enables Crop, and Crop_Click also checks for it
                // before cropping.
                case (eWindowState.WS_LASSO_COMPLETE):
                    Lasso.BackColor = SystemColors.Highlight;
                    this.Cursor = Cursors.Cross;
                    BlurButton.Enabled = false;
                    Crop.Enabled = true;
                    SetPictureLoaded(true);
                    break;

                // The blur states do not call SetPictureLoaded, so the other toolbar buttons keep
                // whatever enablement they had before.
                case (eWindowState.WS_BLUR_ENABLED):
                case (eWindowState.WS_BLUR_IN_PROGRESS):
                    BlurButton.BackColor = SystemColors.Highlight;
                    BlurButton.Enabled = true;
                    Crop.Enabled = false;
                    this.Cursor = Cursors.Cross;
                    break;

                // Any other state only gets the highlight reset and the repaint below.
                default:
                    break;
            }
            // Invalidate the window so that the text display
            // messages can be updated
            this.Invalidate();
        }

        /// <summary>
        /// Computes the mouse's selection rectangle from the mouse down and 
        /// mouse move to locations
        /// </summary>
        /// <returns>Selection rectangle</returns>
        private Rectangle GetSelectionRect()
        {
            // Set left x, top y, width and height of rectangle
            Rectangle rect = new Rectangle();
            // Normalises the two corners so the rectangle is the same whatever the drag direction:
            // down at (50,80) and move at (20,100) give X=20, Y=80, Width=30, Height=20; equal
            // corners give an empty rectangle.
            rect.X = (mouseDownPos.X < mouseMovePos.X) ? mouseDownPos.X : mouseMovePos.X;
            rect.Y = (mouseDownPos.Y < mouseMovePos.Y) ? mouseDownPos.Y : mouseMovePos.Y;
            rect.Width = (mouseDownPos.X > mouseMovePos.X) ? (mouseDownPos.X - rect.X) : (mouseMovePos.X - rect.X);
            rect.Height = (mouseDownPos.Y > mouseMovePos.Y) ? (mouseDownPos.Y - rect.Y) : (mouseMovePos.Y - rect.Y);
            return rect;
        }




        /// <summary>
        /// Enables or disables ok items depending on whether a picture is loaded or not
        /// </summary>
        /// <param name="bPicLoaded">Registers if a bitmap is loaded or not</param>
        private void SetPictureLoaded(bool bPicLoaded)
        {
            // Enables or disables the picture-dependent tools together; Undo Blur follows the
            // picture box's blur state instead of bPicLoaded, and Open is always enabled.
            saveToolStripButton.Enabled = bPicLoaded;
            printToolStripButton.Enabled = bPicLoaded;
            emailToolStripButton.Enabled = bPicLoaded;
            ZoomDropDown.Enabled = bPicLoaded;
            AddEditText.Enabled = bPicLoaded;
            Lasso.Enabled = bPicLoaded;
            PictureSettings.Enabled = bPicLoaded;
            CursorButton.Enabled = bPicLoaded;
            UndoBlur.Enabled = mPictureBox.IsBlurred();
            openToolStripButton.Enabled = true;
        }









        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
                // The container is disposed only on an explicit dispose; base.Dispose sits in
                // finally so it runs even if disposing the components throws.
                if (disposing == true && components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }






        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	    System.ComponentModel.ComponentResourceManager cm = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
	    
            this.ToolStrip = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.emailToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ZoomDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.CursorButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.Lasso = new System.Windows.Forms.ToolStripButton();
            this.Crop = new System.Windows.Forms.ToolStripButton();
            this.UndoCrop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.BlurButton = new System.Windows.Forms.ToolStripButton();
            this.UndoBlur = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.AddEditText = new System.Windows.Forms.ToolStripButton();
            this.RemoveText = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.PictureSettings = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.HelpDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.usersManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutVALRADORImagerViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Blur = new System.Windows.Forms.ToolStripButton();
            this.ToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolStrip
            // 
            this.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.saveToolStripButton,
            this.printToolStripButton,
            this.toolStripSeparator4,
            this.emailToolStripButton,
            this.toolStripSeparator3,
            this.ZoomDropDown,
            this.toolStripSeparator,
            this.CursorButton,
            this.toolStripSeparator1,
            this.Lasso,
            this.Crop,
            this.UndoCrop,
            this.toolStripSeparator5,
            this.BlurButton,
            this.UndoBlur,
            this.toolStripSeparator6,
            this.AddEditText,
            this.RemoveText,
            this.toolStripSeparator2,
            this.PictureSettings,
            this.toolStripSeparator7,
            this.HelpDropDownButton1});
            this.ToolStrip.Location = new System.Drawing.Point(0, 0);
            this.ToolStrip.Name = "ToolStrip";
            this.ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ToolStrip.Size = new System.Drawing.Size(784, 25);
            this.ToolStrip.TabIndex = 0;
            this.ToolStrip.Text = "toolStrip1";
            
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Image = ((System.Drawing.Image)(cm.GetObject("openToolStripButton.Image")));
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.openToolStripButton.Text = "&Open";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(cm.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // printToolStripButton
            // 
            this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.printToolStripButton.Image = ((System.Drawing.Image)(cm.GetObject("printToolStripButton.Image")));
            this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printToolStripButton.Name = "printToolStripButton";
            this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.printToolStripButton.Text = "&Print";
            this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // emailToolStripButton
            // 
            this.emailToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.emailToolStripButton.Image = ((System.Drawing.Image)(cm.GetObject("emailToolStripButton.Image")));
            this.emailToolStripButton.Name = "emailToolStripButton";
            this.emailToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.emailToolStripButton.Text = "Email";
            this.emailToolStripButton.Click += new System.EventHandler(this.emailToolStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // ZoomDropDown
            // 
            this.ZoomDropDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ZoomDropDown.Image = ((System.Drawing.Image)(cm.GetObject("ZoomDropDown.Image")));
            this.ZoomDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ZoomDropDown.Name = "ZoomDropDown";
            this.ZoomDropDown.Size = new System.Drawing.Size(29, 22);
            this.ZoomDropDown.Text = "Zoom";
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // CursorButton
            // 
            this.CursorButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CursorButton.Image = ((System.Drawing.Image)(cm.GetObject("CursorButton.Image")));
            this.CursorButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CursorButton.Name = "CursorButton";
            this.CursorButton.Size = new System.Drawing.Size(23, 22);
            this.CursorButton.Text = "Click and Drag";
            this.CursorButton.Click += new System.EventHandler(this.Cursor_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // Lasso
            // 
            this.Lasso.Image = ((System.Drawing.Image)(cm.GetObject("Lasso.Image")));
            this.Lasso.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.Lasso.Name = "Lasso";
            this.Lasso.Size = new System.Drawing.Size(56, 22);
            this.Lasso.Text = "Lasso";
            this.Lasso.Click += new System.EventHandler(Lasso_Click);
            // 
            // Crop
            // 
            this.Crop.Image = ((System.Drawing.Image)(cm.GetObject("Crop.Image")));
            this.Crop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.Crop.Name = "Crop";
            this.Crop.Size = new System.Drawing.Size(53, 22);
            this.Crop.Text = "Crop";
            this.Crop.Click += new System.EventHandler(Crop_Click);
            // 
            // UndoCrop
            // 
            this.UndoCrop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.UndoCrop.Image = ((System.Drawing.Image)(cm.GetObject("UndoCrop.Image")));
            this.UndoCrop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.UndoCrop.Name = "UndoCrop";
            this.UndoCrop.Size = new System.Drawing.Size(23, 22);
            this.UndoCrop.Text = "Undo Crop";
            this.UndoCrop.Click += new System.EventHandler(UndoCrop_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // BlurButton
            // 
            this.BlurButton.Image = ((System.Drawing.Image)(cm.GetObject("BlurButton.Image")));
            this.BlurButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BlurButton.Name = "BlurButton";
            this.BlurButton.Size = new System.Drawing.Size(48, 22);
            this.BlurButton.Text = "Blur";
            this.BlurButton.Click += new System.EventHandler(this.BlurButton_Click);
            // 
            // UndoBlur
            // 
            this.UndoBlur.Image = ((System.Drawing.Image)(cm.GetObject("UndoBlur.Image")));
            this.UndoBlur.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.UndoBlur.Name = "UndoBlur";
            this.UndoBlur.Size = new System.Drawing.Size(54, 22);
            this.UndoBlur.Text = "Clear";
            this.UndoBlur.Click += new System.EventHandler(RemoveBlur_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // AddEditText
            // 
            this.AddEditText.Image = ((System.Drawing.Image)(cm.GetObject("AddEditText.Image")));
            this.AddEditText.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddEditText.Name = "AddEditText";
            this.AddEditText.Size = new System.Drawing.Size(74, 22);
            this.AddEditText.Text = "Add Text";
            this.AddEditText.Click += new System.EventHandler(this.AddEditText_Click);
            // 
            // RemoveText
            // 
            this.RemoveText.Image = ((System.Drawing.Image)(cm.GetObject("RemoveText.Image")));
            this.RemoveText.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RemoveText.Name = "RemoveText";
            this.RemoveText.Size = new System.Drawing.Size(81, 22);
            this.RemoveText.Text = "Undo Text";
            this.RemoveText.Click += new System.EventHandler(removeText_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // PictureSettings
            // 
            this.PictureSettings.Image = ((System.Drawing.Image)(cm.GetObject("PictureSettings.Image")));
            this.PictureSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PictureSettings.Name = "PictureSettings";
            this.PictureSettings.Size = new System.Drawing.Size(118, 22);
            this.PictureSettings.Text = "Picture Settings";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // HelpDropDownButton1
            // 
            this.HelpDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usersManualToolStripMenuItem,
            this.aboutVALRADORImagerViewerToolStripMenuItem});
            this.HelpDropDownButton1.Image = ((System.Drawing.Image)(cm.GetObject("HelpDropDownButton1.Image")));
            this.HelpDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HelpDropDownButton1.Name = "HelpDropDownButton1";
            this.HelpDropDownButton1.Size = new System.Drawing.Size(61, 22);
            this.HelpDropDownButton1.Text = "Help";
            // 
            // usersManualToolStripMenuItem
            // 
            this.usersManualToolStripMenuItem.Name = "usersManualToolStripMenuItem";
            this.usersManualToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.usersManualToolStripMenuItem.Text = "User\'s Manual";
            this.usersManualToolStripMenuItem.Click += new System.EventHandler(this.usersManualToolStripMenuItem_Click);
            // 
            // aboutVALRADORImagerViewerToolStripMenuItem
            // 
            this.aboutVALRADORImagerViewerToolStripMenuItem.Name = "aboutVALRADORImagerViewerToolStripMenuItem";
            this.aboutVALRADORImagerViewerToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.aboutVALRADORImagerViewerToolStripMenuItem.Text = "About VALRADOR Imager Viewer";
            this.aboutVALRADORImagerViewerToolStripMenuItem.Click += new System.EventHandler(this.aboutVALRADORImagerViewerToolStripMenuItem_Click);
            // 
            // Blur
            // 
            this.Blur.Name = "Blur";
            this.Blur.Size = new System.Drawing.Size(23, 23);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.ToolStrip);
            this.DoubleBuffered = true;
	    this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(cm.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "MainWindow";
            this.Text = "VALRADOR Image Viewer";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainWindow_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainWindow_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainWindow_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainWindow_MouseUp);
            this.Resize += new System.EventHandler(this.MainWindow_Resize);
            this.ToolStrip.ResumeLayout(false);
            this.ToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Draws the image over the whole client rectangle, then outlines the current selection
        /// while a lasso or blur drag is under way or a lasso is finished.
        /// </summary>
        private void MainWindow_Paint(object sender, PaintEventArgs e)
        {
            Rectangle clientRect = this.ClientRectangle;
            mPictureBox.DrawImage(clientRect, e);
	
            switch (meCurrWindowState)
            {
            case eWindowState.WS_LASSO_PROGRESS:
            case eWindowState.WS_LASSO_COMPLETE:
            case eWindowState.WS_BLUR_IN_PROGRESS:
	    {	
		// A new two-pixel dash-dot pen is created and disposed on every paint.
		Pen dashPen = new Pen(Color.Black, 2);
		dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                Rectangle rect = GetSelectionRect();
		e.Graphics.DrawRectangle(dashPen, rect.X, rect.Y, rect.Width, rect.Height);
		dashPen.Dispose();
	    }
                break;
            }
        }

        /// <summary>
        /// A resize invalidates a selection made in window coordinates, so an unfinished or
        /// finished lasso drops back to lasso enabled; blur states are left unchanged.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // If currently in the lasso of crop state it means the window
            // has been resized and lasso points are no longer valid, so go
            // to lasso enabled state
            if ((meCurrWindowState == eWindowState.WS_LASSO_PROGRESS) ||
                (meCurrWindowState == eWindowState.WS_LASSO_COMPLETE))
                SetWindowState(eWindowState.WS_LASSO_ENABLE);

            // Invalidate the window
            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            // Only .bmp files can be picked here, starting in the root of drive C.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = "c:\\";
            openFileDialog.Filter = "Bitmap|*.bmp";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Invalidate entire window so it will redraw
                Rectangle rect = this.ClientRectangle;
                // Invalidation only queues a repaint, so the redraw happens after ReadBitmap below
                // has run.
                Invalidate(rect);

                mPictureBox.ReadBitmap(openFileDialog.FileName);

                // A file that could not be read leaves the tools as they are at startup.
                SetWindowState(mPictureBox.isBitmapLoaded() ? eWindowState.WS_PICTURE_LOADED : eWindowState.WS_STARTUP);

                // These overrides run after SetWindowState: Undo Blur is forced off even though
                // SetPictureLoaded set it from IsBlurred, and Blur is enabled only when a picture
                // was read.
                BlurButton.Enabled = mPictureBox.isBitmapLoaded();
                Crop.Enabled = false;
                UndoCrop.Enabled = false;
                RemoveText.Enabled = false;
                UndoBlur.Enabled = false;
            }
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.InitialDirectory = "c:\\";
            // The filter order must match the switch below, because the chosen format comes from
            // the selected filter and not from the typed extension.
            saveFileDialog.Filter = "Bitmap File (*.bmp)|*.bmp|GIF File (*.gif)|*.gif|JPEG File (*.jpg)|*.jpg|PNG File (*.png)|*.png|TIFF File (*.tiff)|*.tiff";
	    
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                System.Drawing.Imaging.ImageFormat imageType = System.Drawing.Imaging.ImageFormat.Bmp;

                // FilterIndex counts from 1, so picking the fourth entry, PNG, gives 3 and selects
                // Png; an index outside the cases keeps the Bmp default.
                switch (saveFileDialog.FilterIndex - 1)
                {
                    case 0: imageType = System.Drawing.Imaging.ImageFormat.Bmp; break;
                    case 1: imageType = System.Drawing.Imaging.ImageFormat.Gif; break;
                    case 2: imageType = System.Drawing.Imaging.ImageFormat.Jpeg; break;
                    case 3: imageType = System.Drawing.Imaging.ImageFormat.Png; break;
                    case 4: imageType = System.Drawing.Imaging.ImageFormat.Tiff; break;
                }

                mPictureBox.SaveBitmap(saveFileDialog.FileName, imageType);
            }
        }

        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            // Zoom back to 100% before printing
            mPictureBox.ChangeZoom(1.0f);
            mZoomBar.Value = 100;
            Invalidate();

            // Print document
	
            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
            // PrintBitmap on the picture box renders the page each time the document asks for one.
            pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(mPictureBox.PrintBitmap);

            PrintDialog printDialog = new PrintDialog();

            printDialog.Document = pd;
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                pd.Print();
            }
            // The dialog and document are disposed whether the user printed or cancelled.
            printDialog.Dispose();
            pd.Dispose();
        }

        /// <summary>
        /// Sends an email via outlook with the current picture as an attachment
        /// </summary>
        private void emailToolStripButton_Click(object sender, EventArgs e)
        {
            // The image is written to a fixed temporary path that the launch arguments below
            // attach; only the launch is inside the try block.
            mPictureBox.SaveBitmap(@"C:\temp\bw_email_attachment.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
            try
            {
                System.Diagnostics.Process.Start("outlook", @"/c ipm.note /a C:\temp\bw_email_attachment.bmp /m &subject=Emailing%20from%20Buswatch");
            }
            catch (System.Exception)
            {
                // Shown for any exception thrown while starting the external mail process.
                System.Windows.Forms.MessageBox.Show("There was an error opening outlook.  You will need to manually save the file and attach it to an email.", "Error", System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

        private void zoomBar_Scroll(object sender, EventArgs e)
        {
            // The slider's 100 to 400 maps to a factor of 1.0 to 4.0, so 150 gives 1.5.
            mPictureBox.ChangeZoom((float)(mZoomBar.Value / 100.0));
            // After a zoom, a finished lasso no longer covers the same image area, so the
            // selection is dropped.
            if (meCurrWindowState == eWindowState.WS_LASSO_COMPLETE)
                SetWindowState(eWindowState.WS_LASSO_ENABLE);

            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        private void brightnessBar_Scroll(object sender, EventArgs e)
        {
            // A slider value of -25 becomes a brightness change of -0.25.
            mPictureBox.ChangeBrightness((float)(mBrightnessBar.Value / 100.0));

            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        private void saturationBar_Scroll(object sender, EventArgs e)
        {
            // A slider value of 60 becomes a saturation factor of 0.6.
            mPictureBox.ChangeSaturation((float)(mSaturationBar.Value / 100.0));

            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        private void MainWindow_MouseDown(object sender, MouseEventArgs e)
        {
            Rectangle rect;
	
            switch (meCurrWindowState)
            {
            // Pressing in lasso enabled or lasso complete starts a new selection; both corners are
            // set to the press point, so the first outline is empty until the mouse moves.
            case eWindowState.WS_LASSO_ENABLE:
            case eWindowState.WS_LASSO_COMPLETE:
                SetWindowState(eWindowState.WS_LASSO_PROGRESS);
                mouseDownPos = new Point(e.X, e.Y);
		mouseMovePos = mouseDownPos;
                rect = this.ClientRectangle;
                Invalidate(rect);
                break;

            // Panning can start only from the picture-loaded state, which the cursor button
            // selects.
            case eWindowState.WS_PICTURE_LOADED:
                SetWindowState(eWindowState.WS_CURSOR_CLICKED);
                draggingLastPos = new Point(e.X, e.Y);
                break;
	    
            // A blur drag starts the same way as a lasso drag, sharing the same two corner fields.
            case eWindowState.WS_BLUR_ENABLED:
                SetWindowState(eWindowState.WS_BLUR_IN_PROGRESS);
                mouseDownPos = new Point(e.X, e.Y);
		mouseMovePos = mouseDownPos;
                rect = this.ClientRectangle;
                Invalidate(rect);
                break;
            }
        }

        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle rect;
	    int xChange, yChange;
	    
            switch (meCurrWindowState)
            {
            // Moves the free corner and repaints, so Paint shows the outline following the
            // pointer.
            case eWindowState.WS_LASSO_PROGRESS:
                mouseMovePos = new Point(e.X, e.Y);
                rect = this.ClientRectangle;
                Invalidate(rect);
                break;

            case eWindowState.WS_CURSOR_CLICKED:
		// The offset is previous minus current, so dragging 10 pixels to the right passes -10 for
		// x to ChangeZoomPoint.
		xChange = draggingLastPos.X - e.X;
		yChange = draggingLastPos.Y - e.Y;
                
                // Updated before the pan is applied so the next move is measured from this point.
                draggingLastPos = new Point(e.X, e.Y);

		mPictureBox.ChangeZoomPoint(xChange, yChange);
		
                rect = this.ClientRectangle;
                Invalidate(rect);
                break;

            case eWindowState.WS_BLUR_IN_PROGRESS:
                mouseMovePos = new Point(e.X, e.Y);
                
                rect = this.ClientRectangle;
                Invalidate(rect);
                break;
            }
        }

        private void MainWindow_MouseUp(object sender, MouseEventArgs e)
        {
            Rectangle rect;

            switch (meCurrWindowState)
            {
            case eWindowState.WS_LASSO_PROGRESS:
                mouseMovePos = new Point(e.X, e.Y);
                // A press and release at the same point is treated as a click with no selection
                // and returns to lasso enabled.
                if (mouseMovePos == mouseDownPos)
                {
                    SetWindowState(eWindowState.WS_LASSO_ENABLE);
                }
                else
                {
                    // SetWindowState repaints, and the outline stays visible because Paint still
                    // draws it in the lasso-complete state.
                    SetWindowState(eWindowState.WS_LASSO_COMPLETE);
                }
                break;

            case eWindowState.WS_CURSOR_CLICKED:
                // Ending a drag returns to the picture-loaded state, where the next press starts
                // another pan.
                SetWindowState(eWindowState.WS_PICTURE_LOADED);
                break;

            case eWindowState.WS_BLUR_IN_PROGRESS:
                mouseMovePos = new Point(e.X, e.Y);
                // The state is set before the blur is added; lasso and blur enabled are not in
                // Paint's outline list, so the rectangle disappears after release.
                SetWindowState(eWindowState.WS_BLUR_ENABLED);
                if (mouseMovePos != mouseDownPos)
                {
                    Rectangle selectRect;
                    Rectangle clientRect = this.ClientRectangle;
                    selectRect = GetSelectionRect();
                    // The selection is in window coordinates, and the client rectangle is passed
                    // along with it.
                    mPictureBox.AddBlurRect(selectRect, clientRect);
                    // Undo Blur is enabled whenever the picture box reports a blur after adding
                    // the rectangle.
                    UndoBlur.Enabled = mPictureBox.IsBlurred();
                }

                rect = this.ClientRectangle;
                Invalidate(rect);
                break;
            }
        }

        /// <summary>
        /// When lasso clicked, turns on lasso mode
        /// </summary>
        private void Lasso_Click(object sender, EventArgs e)
        {
            // Clicking Lasso while a lasso is enabled or finished keeps the current selection;
            // from any other state, including the blur states, it switches to lasso enabled.
            if ((meCurrWindowState != eWindowState.WS_LASSO_ENABLE) &&
                (meCurrWindowState != eWindowState.WS_LASSO_COMPLETE))
                SetWindowState(eWindowState.WS_LASSO_ENABLE);

            Invalidate();
        }

        /// <summary>
        /// If the lasso has been completed already, crops the image to the area
        /// defined by the lasso and displays that image
        /// </summary>
        private void Crop_Click(object sender, EventArgs e)
        {
            // Only a finished lasso has a selection to crop; clicks in any other state do nothing.
            if ( meCurrWindowState == eWindowState.WS_LASSO_COMPLETE )
            {
                // Crop picture based on selection rectangle
                Rectangle clientRect = this.ClientRectangle;
                Rectangle selectRect = GetSelectionRect();
                mPictureBox.Crop(selectRect, clientRect);

                // Return to lasso select mode
                SetWindowState(eWindowState.WS_LASSO_ENABLE);
                // Undo Crop follows whether the picture box now reports a crop.
                UndoCrop.Enabled = mPictureBox.IsCropped();

                // Zoom back to 100% when cropping
                mPictureBox.ChangeZoom(1.0f);
                // The zoom is reset after cropping, and the slider is set directly so it shows
                // 100% without raising Scroll.
                mZoomBar.Value = 100;

                // Redraw window
                Rectangle rect = this.ClientRectangle;
                Invalidate(rect);
            }
        }

        private void UndoCrop_Click(object sender, EventArgs e)
        {
            // The zoom goes back to 100% and the lasso selection is dropped, and Undo Crop is
            // disabled after one undo.
            mPictureBox.UndoCrop();
            // Zoom back to 100% when undoing crop
            mPictureBox.ChangeZoom(1.0f);
            mZoomBar.Value = 100;
            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
            SetWindowState(eWindowState.WS_LASSO_ENABLE);
            UndoCrop.Enabled = false;
        }

        /// <summary>
        /// Open dialog to add text to picture
        /// </summary>
        private void AddEditText_Click(object sender, EventArgs e)
        {
            string text;

            EnterTextDlg enterTextDlg;

            // Gather any text that already exists in the image
            // The dialog is prefilled with the current caption so it can be edited rather than
            // retyped.
            enterTextDlg = new EnterTextDlg(mPictureBox.GetText(), mPictureBox, this);

            // Open up text window taking in text from window
            enterTextDlg.ShowDialog();
            // The text is read after the dialog closes, however it was closed, and before it is
            // disposed.
            text = enterTextDlg.GetText();
            enterTextDlg.Dispose();

            // If there is text, enable remmove text button
            RemoveText.Enabled = (text.Length > 0);

            // Add the text
            mPictureBox.AddText(text);

            // Invalidate to force repaint
            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        /// <summary>
        /// Permanently removes any text from the image
        /// </summary>
        private void removeText_Click(object sender, EventArgs e)
        {
            // Undo Text is disabled before the caption is removed, and the repaint shows the image
            // without it.
            RemoveText.Enabled = false;

            mPictureBox.RemoveText();

            // Forces repaint
            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        /// <summary>
        /// Removes the blur rect contained within mPictureBox if present
        /// </summary>
        private void RemoveBlur_Click(System.Object sender, System.EventArgs e)
        {
            // BlurFaces(false) clears the blur on the picture box, so Undo Blur is switched off.
            mPictureBox.BlurFaces(false);
            UndoBlur.Enabled = false;
            if (mFaceBlurDlg != null && mFaceBlurDlg.Visible)
            {
                this.Controls.Remove(mFaceBlurDlg);
            }
            // Whatever mode was active, clearing blur leaves the window in lasso mode.
            SetWindowState(eWindowState.WS_LASSO_ENABLE);
            Rectangle rect = this.ClientRectangle;
            Invalidate(rect);
        }

        private void Cursor_Click(object sender, EventArgs e)
        {
            // Picture-loaded is the state in which a mouse press starts panning.
            SetWindowState(eWindowState.WS_PICTURE_LOADED);
        }

        /// <summary>
        /// Opens the user's manual in the bundled PDF reader
        /// </summary>
        private void usersManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string manualPath;
            string readerPath;
            string applicationPath = Application.StartupPath;

            // The manual and its reader are both looked up under a manual folder in the
            // application's startup folder.
            manualPath = applicationPath + @"\manual\viewer.pdf";
            readerPath = applicationPath + @"\manual\REIPDFReader.exe";
	    
            // The launch depends on the manual file existing; otherwise a message box lists both
            // paths.
            if (System.IO.File.Exists(manualPath) == true)
            {
                // The manual path is quoted so that a folder with spaces reaches the reader as one
                // argument.
                string quote = "\"";
                Process.Start(readerPath, quote + manualPath + quote);
            }
            else
            {
                MessageBox.Show(readerPath + " " + manualPath + " is unavailable");
            }
            
        }

        /// <summary>
        /// Opens help window for about option of help item on the main window. 
        /// </summary>
        private void aboutVALRADORImagerViewerToolStripMenuItem_Click(object sender, System.EventArgs e) 
        {
            string aboutPath;
            string applicationPath = Application.StartupPath;

            // Runs a separate executable from the startup folder, or reports its path in a message
            // if it is missing.
            aboutPath = applicationPath + "\\Valrador About.exe";

            if (System.IO.File.Exists(aboutPath) == true)
            {
                Process.Start(aboutPath);
            }
            else
            {
                MessageBox.Show(aboutPath + " is unavailable");
            }
        }

    private void BlurButton_Click(object sender, EventArgs e)
    {
       // Enters blur mode, where the next drag marks a rectangle to blur, and syncs Undo Blur with
       // the picture box's current blur state.
       SetWindowState(eWindowState.WS_BLUR_ENABLED);
       UndoBlur.Enabled = mPictureBox.IsBlurred();
       Rectangle rect = this.ClientRectangle;
       Invalidate(rect);
    }

    #region Fields

    // Drop down menus, sliders, and buttons
    private ToolStripButton CursorButton;
    private ToolStripSeparator toolStripSeparator6;
    private ToolStripButton UndoCrop;
    private ToolStripButton UndoBlur;
    private ToolStripSeparator toolStripSeparator7;
    private ToolStripDropDownButton HelpDropDownButton1;
    private ToolStripMenuItem usersManualToolStripMenuItem;
    private ToolStripMenuItem aboutVALRADORImagerViewerToolStripMenuItem;
    private ToolStripButton BlurButton;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    #endregion

    #region Windows Form Designer generated code
    private System.Windows.Forms.ToolStrip ToolStrip;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripButton openToolStripButton;
    private System.Windows.Forms.ToolStripButton saveToolStripButton;
    private System.Windows.Forms.ToolStripButton printToolStripButton;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
    private System.Windows.Forms.ToolStripDropDownButton ZoomDropDown;
    private System.Windows.Forms.ToolStripButton AddEditText;
    private System.Windows.Forms.ToolStripButton RemoveText;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton Lasso;
    private System.Windows.Forms.ToolStripButton Blur;
    private System.Windows.Forms.ToolStripButton Crop;
    private System.Windows.Forms.ToolStripButton emailToolStripButton;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripDropDownButton PictureSettings;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    /// <summary>
    /// Disposed in Dispose only when it is not null.
    /// </summary>
    private System.ComponentModel.Container components = null;
    #endregion
    }
}
