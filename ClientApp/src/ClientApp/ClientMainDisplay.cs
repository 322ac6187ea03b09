/*
 * Shows a remote machine's screen in a borderless window and forwards local mouse and keyboard
 * input to it. onConnect reads the settings file and creates the image client; only if that client
 * connects does it create the event and cursor clients, which the Shown handler then starts along
 * with audio before asking for a full frame. Frames reach the screen through setImage and the
 * showImage overloads, which hand bitmaps to the canvas, while the canvas mouse handlers scale
 * coordinates from client to server resolution before calling the event client. KeyHandler tracks
 * Ctrl, Shift and a few other keys to toggle click-through mode or change opacity, and otherwise
 * forwards the key. Minimizing suspends the clients and restoring resumes them, while onDisconnect
 * stops them and returns to the connection form or exits the console.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ClientApp.Settings;
using ClientApp.Client.ImageRenderer;
using ClientApp.utility;
using System.Threading;
using System.Drawing.Imaging;
using ClientApp.Client;

namespace ClientApp
{
    /// <summary>
    /// Holds per-connection state: the image, event and cursor clients are created in onConnect and
    /// are null before it, which is why many handlers check eventSender for null first.
    /// </summary>
    public class ClientMainDisplay : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        #region Variable declarations
        /// <summary>
        /// The client and server sizes default to 1024x768 until the setters run; their ratio
        /// scales canvas mouse coordinates to server pixels.
        /// </summary>
        private int clientScreenX = 1024;
        private int clientScreenY = 768;
        private int serverScreenX = 1024;
        private int serverScreenY = 768;
        private System.Windows.Forms.PictureBox pb1;
        /// <summary>
        /// Filled from the first line of the .config file; gates every mouse forward to the event
        /// client.
        /// </summary>
        public bool prtEvent = false;
        /// <summary>
        /// Filled from the second line of the .config file; gates key forwarding in KeyDown, KeyUp
        /// and KeyHandler.
        /// </summary>
        private bool kbEvent = false;
        private bool soundChk = false;
        /// <summary>
        /// Filled from the fifth line of the .config file; KeyUp compares it with the KeyData text
        /// of each released key to toggle full-screen handling.
        /// </summary>
        private string menukey;
        /// <summary>
        /// True from a successful suspend click until resume; while set, no key is forwarded.
        /// </summary>
        public bool bsuspendClicked = false;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button disconnect;
        private System.Drawing.Graphics g;
        private ClientApp.Client.VOIPLogging logging = ClientApp.Client.VOIPLogging.getInstance();
        public int encType = 0;
        public int encLevel = 1;
        /// <summary>
        /// Flips on each press of the menu key in KeyUp, choosing which of the two window changes
        /// the next press makes.
        /// </summary>
        private bool bFullScreenMode = false;
        public static bool disconnected = false;
        /// <summary>
        /// Set by onDisconnect; it stops SizeChanged from resuming a disconnected session and stops
        /// KeyHandler from forwarding keys.
        /// </summary>
        public static bool disconnected_flag = false;
        private ClientApp.Client.ImageClient imgClient = null;
        private ClientApp.Client.CursorClient cursorClient = null;
        private ClientApp.Client.EventClient eventSender = null;
        private OpacityTrackBarForm objOpacForm;
        private string ip = "";
        private System.Windows.Forms.Button minimize;
        private System.Windows.Forms.Button restore;
        private System.Windows.Forms.Button ctrlAltDelKey;
        private System.Windows.Forms.Button resume;
        private System.Windows.Forms.Button suspend;
        private System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
        private System.Windows.Forms.Timer objTimer;
        private System.Windows.Forms.ToolTip minimizeTool;
        private System.Windows.Forms.ToolTip disconnectTool;
        private System.Windows.Forms.ToolTip ctrlAltDelKeyTool;
        private System.Windows.Forms.ToolTip resumeTool;
        private System.Windows.Forms.ToolTip suspendTool;

        public bool stopEventFilteringCalled = false;

        private DesktopDemo.Server.hook.UpdateMessageFilter message = null;

        /// <summary>
        /// These pressed-key flags persist between KeyHandler calls, so a combination is seen even
        /// when its keys arrive in separate calls.
        /// </summary>
        private bool isCtrlPressed = false;
        private bool isShiftPressed = false;
        private bool isF2Pressed = false;
        private bool isF1Pressed = false;
        private bool isAddPressed = false;
        private bool isSubtractPressed = false;

        /// <summary>
        /// Extended window style saved by StartEventFiltering without the click-through bit and
        /// written back by StopEventFiltering.
        /// </summary>
        private int exstyle;
        /// <summary>
        /// When set, the next timer tick shows img and clears the flag.
        /// </summary>
        public bool IsUpdateAvailable = false;

        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;
        private ClientApp.Client.ImageRenderer.ImageCanvas icImageCanvas;
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window's extended
        /// style bits.
        /// </summary>
        private const int GWL_EXSTYLE = (-20);
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int WS_EX_LAYERED = 0x00080000;
        public bool IsCommandPromptUsed = false;
        private DisplayImage displayImage;

        public bool isFormShown = false;
        private System.Drawing.Bitmap img;
        private ClientApp.Settings.ConnectServer conSer;
        private ClientApp.Settings.VOIPConfiguration voipconfiguration = ClientApp.Settings.VOIPConfiguration.getInstance();
        #endregion

        #region Pinvoke calls
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", SetLastError = true)]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        public static extern uint MapVirtualKey(uint uCode, uint uMapType);
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);
        [DllImport("kernel32.dll")] 
        static extern int GetCurrentThreadId();
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientMainDisplay));
            this.panel1 = new System.Windows.Forms.Panel();
            this.minimize = new System.Windows.Forms.Button();
            this.disconnect = new System.Windows.Forms.Button();
            this.ctrlAltDelKey = new System.Windows.Forms.Button();
            this.resume = new System.Windows.Forms.Button();
            this.suspend = new System.Windows.Forms.Button();
            this.restore = new System.Windows.Forms.Button();
            this.objTimer = new System.Windows.Forms.Timer(this.components);
            this.pb1 = new System.Windows.Forms.PictureBox();
            this.minimizeTool = new System.Windows.Forms.ToolTip(this.components);
            this.disconnectTool = new System.Windows.Forms.ToolTip(this.components);
            this.ctrlAltDelKeyTool = new System.Windows.Forms.ToolTip(this.components);
            this.resumeTool = new System.Windows.Forms.ToolTip(this.components);
            this.suspendTool = new System.Windows.Forms.ToolTip(this.components);
            this.icImageCanvas = new ClientApp.Client.ImageRenderer.ImageCanvas();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Info;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.minimize);
            this.panel1.Controls.Add(this.disconnect);
            this.panel1.Controls.Add(this.ctrlAltDelKey);
            this.panel1.Controls.Add(this.resume);
            this.panel1.Controls.Add(this.suspend);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(763, 24);
            this.panel1.TabIndex = 22;
            // 
            // minimize
            // 
            this.minimize.BackColor = System.Drawing.SystemColors.Info;
            this.minimize.BackgroundImage = ClientApp.Properties.Resources.minimize;
            this.minimize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.minimize.Dock = System.Windows.Forms.DockStyle.Left;
            this.minimize.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.minimize.FlatAppearance.BorderSize = 2;
            this.minimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.minimize.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.minimize.Location = new System.Drawing.Point(120, 0);
            this.minimize.Name = "minimize";
            this.minimize.Size = new System.Drawing.Size(30, 22);
            this.minimize.TabIndex = 26;
            this.minimizeTool.SetToolTip(this.minimize, "Minimize");
            this.minimize.UseVisualStyleBackColor = false;
            this.minimize.Click += new System.EventHandler(this.minimize_Click);
            // 
            // disconnect
            // 
            this.disconnect.BackColor = System.Drawing.SystemColors.Info;
            this.disconnect.BackgroundImage = ClientApp.Properties.Resources.disconnect;
            this.disconnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.disconnect.Dock = System.Windows.Forms.DockStyle.Left;
            this.disconnect.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.disconnect.FlatAppearance.BorderSize = 2;
            this.disconnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.disconnect.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.disconnect.Location = new System.Drawing.Point(90, 0);
            this.disconnect.Name = "disconnect";
            this.disconnect.Size = new System.Drawing.Size(30, 22);
            this.disconnect.TabIndex = 27;
            this.disconnectTool.SetToolTip(this.disconnect, "Disconnect");
            this.disconnect.UseVisualStyleBackColor = false;
            this.disconnect.Click += new System.EventHandler(this.disconnect_Click);
            // 
            // ctrlAltDelKey
            // 
            this.ctrlAltDelKey.BackColor = System.Drawing.SystemColors.Info;
            this.ctrlAltDelKey.BackgroundImage = ClientApp.Properties.Resources.ctrl;
            this.ctrlAltDelKey.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ctrlAltDelKey.Dock = System.Windows.Forms.DockStyle.Left;
            this.ctrlAltDelKey.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.ctrlAltDelKey.FlatAppearance.BorderSize = 2;
            this.ctrlAltDelKey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ctrlAltDelKey.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ctrlAltDelKey.Location = new System.Drawing.Point(60, 0);
            this.ctrlAltDelKey.Name = "ctrlAltDelKey";
            this.ctrlAltDelKey.Size = new System.Drawing.Size(30, 22);
            this.ctrlAltDelKey.TabIndex = 26;
            this.ctrlAltDelKeyTool.SetToolTip(this.ctrlAltDelKey, "Send 'Ctrl+Alt+Del' command");
            this.ctrlAltDelKey.UseVisualStyleBackColor = false;
            this.ctrlAltDelKey.Click += new System.EventHandler(this.ctrlAltDelKey_Click);
            // 
            // resume
            // 
            this.resume.BackColor = System.Drawing.SystemColors.Info;
            this.resume.BackgroundImage = ClientApp.Properties.Resources.play;
            this.resume.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.resume.Dock = System.Windows.Forms.DockStyle.Left;
            this.resume.Enabled = false;
            this.resume.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.resume.FlatAppearance.BorderSize = 2;
            this.resume.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.resume.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.resume.Location = new System.Drawing.Point(30, 0);
            this.resume.Name = "resume";
            this.resume.Size = new System.Drawing.Size(30, 22);
            this.resume.TabIndex = 24;
            this.resumeTool.SetToolTip(this.resume, "Resume");
            this.resume.UseVisualStyleBackColor = false;
            this.resume.Click += new System.EventHandler(this.resume_Click);
            // 
            // suspend
            // 
            this.suspend.BackColor = System.Drawing.SystemColors.Info;
            this.suspend.BackgroundImage = ClientApp.Properties.Resources.pause;
            this.suspend.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.suspend.Dock = System.Windows.Forms.DockStyle.Left;
            this.suspend.Enabled = false;
            this.suspend.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.suspend.FlatAppearance.BorderSize = 2;
            this.suspend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.suspend.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.suspend.Location = new System.Drawing.Point(0, 0);
            this.suspend.Name = "suspend";
            this.suspend.Size = new System.Drawing.Size(30, 22);
            this.suspend.TabIndex = 23;
            this.suspendTool.SetToolTip(this.suspend, "Suspend");
            this.suspend.UseVisualStyleBackColor = false;
            this.suspend.Click += new System.EventHandler(this.suspend_Click);
            // 
            // restore
            // 
            this.restore.Dock = System.Windows.Forms.DockStyle.Left;
            this.restore.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.restore.FlatAppearance.BorderSize = 2;
            this.restore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.restore.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.restore.Location = new System.Drawing.Point(312, 0);
            this.restore.Name = "restore";
            this.restore.Size = new System.Drawing.Size(78, 34);
            this.restore.TabIndex = 26;
            this.restore.Text = "Restore";
            this.restore.UseVisualStyleBackColor = true;
            this.restore.Click += new System.EventHandler(this.restore_Click);
            // 
            // objTimer
            // 
            this.objTimer.Interval = 40;
            this.objTimer.Tick += new System.EventHandler(this.objTimer_Tick);
            // 
            // pb1
            // 
            this.pb1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.pb1.Location = new System.Drawing.Point(0, 0);
            this.pb1.Name = "pb1";
            this.pb1.Size = new System.Drawing.Size(100, 50);
            this.pb1.TabIndex = 5;
            this.pb1.TabStop = false;
            this.pb1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseWheel);
            this.pb1.Click += new System.EventHandler(this.pb1_Click);
            this.pb1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseDown);
            this.pb1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseMove);
            this.pb1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseUp);
            // 
            // icImageCanvas
            // 
            this.icImageCanvas.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.icImageCanvas.Location = new System.Drawing.Point(0, 0);
            this.icImageCanvas.Name = "icImageCanvas";
            this.icImageCanvas.Size = new System.Drawing.Size(100, 50);
            this.icImageCanvas.TabIndex = 5;
            this.icImageCanvas.TabStop = false;
            this.icImageCanvas.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseWheel);
            this.icImageCanvas.MouseLeave += new System.EventHandler(this.TopPanelMouseLeave);
            this.icImageCanvas.Click += new System.EventHandler(this.pb1_Click);
            this.icImageCanvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseDown);
            this.icImageCanvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseMove);
            this.icImageCanvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb1_MouseUp);
            // 
            // ClientMainDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ClientSize = new System.Drawing.Size(763, 544);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.icImageCanvas);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "ClientMainDisplay";
            this.Text = "DraleRen PCoE Client";
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ClientMainDisplay_MouseWheel);
            this.SizeChanged += new System.EventHandler(this.ClientMainDisplay_SizeChanged);
            this.Shown += new System.EventHandler(this.ClientMainDisplay_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClientMainDisplay_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ClientMainDisplay_MouseMove);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ClientMainDisplay_Scroll);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ClientMainDisplay_MouseDown);
            this.Load += new System.EventHandler(this.ClientMainDisplay_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Shared audio singleton; suspend pauses its input and resume resets it.
        /// </summary>
        private global::Client.Audio.AudioStreamer audiostreamer = global::Client.Audio.AudioStreamer.getInstance();


        /// <summary>
        /// Builds the controls, then points the DisplayImage singleton's canvas at this form's
        /// canvas and creates the opacity slider form bound to this form.
        /// </summary>
        public ClientMainDisplay()
        {
            InitializeComponent();
            displayImage = DisplayImage.getInstance();
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            displayImage.PbCanvas = icImageCanvas;
            objOpacForm = new OpacityTrackBarForm(this);

            // Keeps the window above others when the configuration asks for it.
            TopMost = voipconfiguration.isTopMost;


            // Overwritten two lines later by the product name, which is the title that onConnect
            // later prefixes with the server IP.
            this.Text = "TelleRex VOIP Client.";
            this.Icon = GUIComponent.GetIcon();
            this.Text = GUIComponent.GetProductName();
            this.KeyPreview = true;
            
        }

        #endregion

        public void setServerScreenX(int x)
        {
            serverScreenX = x;
        }

        public void setServerScreenY(int y)
        {
            serverScreenY = y;
        }

        public void setClientScreenX(int x)
        {
            clientScreenX = x;
        }

        /// <summary>
        /// Does more than store the height: it sizes the canvas to the stored client width and this
        /// height, removes the border, and places the form at the screen origin with that size.
        /// setClientScreenX must run first, because the width comes from clientScreenX.
        /// </summary>
        public void setClientScreenY(int y)
        {
            clientScreenY = y;
            // Turns off cross-thread checks for all controls, so the layout changes here do not
            // throw when this is called from a worker thread.
            Control.CheckForIllegalCrossThreadCalls = false;
            icImageCanvas.Width = clientScreenX;
            icImageCanvas.Height = clientScreenY;
            this.FormBorderStyle = FormBorderStyle.None;
            SetBounds(0, 0, clientScreenX, clientScreenY);
            this.Invalidate(true);
        }
    
        #region Display Related Functions

        /// <summary>
        /// Locks pb1, the same object the parameterless overload locks, so the two never hand the
        /// canvas a bitmap at the same time; a failure is logged, not thrown.
        /// </summary>
        public void showImage(Bitmap newBitmap,System.Drawing.Rectangle objDimension)
        {
            
            lock (pb1)
            {
                try
                {
                    icImageCanvas.SetImage(newBitmap);
                }
                catch (Exception e)
                {
                    logging.WriteLog("Exception in showImage", e.Message + '\n' + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Called from the timer tick; does nothing while img is null.
        /// </summary>
        public void showImage()
        {
            try
            {
                if (img != null)
                {
                    
                    lock (pb1)
                    {
                        icImageCanvas.SetImage(img);
                    }
                }
            }
            catch (Exception e)
            {
                logging.WriteLog("Exception in ShowImage", e.Message + '\n' + e.StackTrace);
            }
        }

        #endregion

        /* Image Client updates the image in Client Display */

        public void setImage(Bitmap bm, Rectangle rect)
        {
            // Moves the canvas so its top-left corner sits at the rectangle's origin inside the
            // form, then gives it the bitmap.
            icImageCanvas.Left = rect.X;
            icImageCanvas.Top = rect.Y;
            icImageCanvas.SetImage(bm);
        }

        public string getIp()
        {
            return ip;
        }

        public void setCommandPromptFlag(bool flag)
        {
            IsCommandPromptUsed = flag;
        }

        /// <summary>
        /// Hides this form, returns to the connection form unless started from the command prompt,
        /// leaves only minimize enabled and tells the event client to disconnect.
        /// </summary>
        public void badServer()
        {
            this.Hide();
            if (!IsCommandPromptUsed)
            {
                conSer.Show();
            }
            imgClient = null;
            disconnect.Enabled = false;
            resume.Enabled = false;
            suspend.Enabled = false;
            minimize.Enabled = true;
            eventSender.onDisConnect();

        }

        public void DisconnectAll()
        {
            onDisconnect();
        }

        public void ShowConnectionForm()
        {
            this.Hide();
            if (!IsCommandPromptUsed)
            {
                conSer.Show();
            }
        }

        #region Connect-Disconnect
        /// <summary>
        /// Stops the image, event and cursor clients first and only then resets the buttons and
        /// window, so no client keeps updating a window that is being hidden.
        /// </summary>
        public void onDisconnect()
        {
            logging.WriteLog("message", "Disconnect called");
            this.Opacity = 1.0;
            // Set before WindowState changes below, because that change raises SizeChanged, and
            // ClientMainDisplay_SizeChanged resumes only while this flag is false.
            disconnected_flag = true;
            // Each client is checked for null, so this is also safe after a failed or partial
            // connect.
            if (imgClient != null)
            {
                imgClient.onDisconnect();
            }
            if (eventSender != null)
            {
                eventSender.onDisConnect();
            }
            if (cursorClient != null)
            {
                cursorClient.stopCursorThread();
            }
            GC.Collect();
            // In this build type the port history kept by the XML parser is cleared so the next
            // connect starts fresh.
            if (voipconfiguration.SentralBuild)
            {
                XMLParser.IPortinfoXML.ResetHistory();
            }
            disconnect.Enabled = false;
            resume.Enabled = false;
            suspend.Enabled = false;
            disconnected_flag = true;
            // Restores a normal sizable window, undoing the borderless layout setClientScreenY
            // applied, before hiding it.
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.Sizable;
            this.Hide();
            if (!IsCommandPromptUsed)
            {
                conSer.Show();
            }
            else
            {
                // Started from a command prompt there is no connection form to return to, so the
                // console session ends instead.
                Utils.ExitConsole();
            }

        }

        /// <summary>
        /// Returns false and leaves imgClient null when the image connection fails; the event and
        /// cursor clients are created only after it succeeds, and ClientMainDisplay_Shown starts
        /// them only when imgClient is not null.
        /// </summary>
        public bool onConnect(string IP, ConnectServer conser)
        {
            string oldtitle = this.Text;
            // Each call adds another IP prefix to the current title.
            this.Text = IP + " - " + oldtitle;
            // Runs before any client exists, so the mouse and keyboard flags are already set when
            // input starts flowing.
            readFromConfigFile();
            ip = IP;
            conSer = conser;
            disconnect.Enabled = true;
            resume.Enabled = false;
            resume.Visible = false;
            // Resume stays hidden and disabled until a suspend swaps the two buttons.
            suspend.Enabled = true;            
            imgClient = new ClientApp.Client.ImageClient(this);
            if (!imgClient.ConnectImageClient())
            {
                imgClient = null;
                return false;
            }
            eventSender = new ClientApp.Client.EventClient(ip, this);
            cursorClient = new ClientApp.Client.CursorClient(ip, this);
            // Gives the opacity slider form the event client it needs while connected.
            objOpacForm.eventclient = eventSender;
            return true;
        }

        /// <summary>
        /// Reads .config from the working directory line by line: lines one to three must equal
        /// "True" exactly, case included, to turn their flag on; line four is skipped; line five is
        /// the menu key. A missing file throws, and a file with fewer lines makes ReadLine return
        /// null, so Equals throws.
        /// </summary>
        private void readFromConfigFile()
        {
            TextReader tr = new StreamReader(".config");
            prtEvent = tr.ReadLine().Equals("True");
            kbEvent = tr.ReadLine().Equals("True");
            soundChk = tr.ReadLine().Equals("True");
            tr.ReadLine();
            menukey = tr.ReadLine();
            tr.Close();
        }

        #endregion

        #region Image resizing

        /// <summary>
        /// Resizes by separate horizontal and vertical factors with bicubic filtering, truncating
        /// each product: 800x600 with factors 0.5 and 0.25 gives 400x150. A factor that truncates a
        /// side to 0 makes the Bitmap constructor throw.
        /// </summary>
        public Bitmap ScaleBitmap(Bitmap inputBmp, double xScaleFactor, double yScaleFactor)
        {
            Bitmap outputBmp;
            Graphics g;
            Rectangle r;

            // Store the original image size being scaled
            System.Drawing.Size szOriginalImage = inputBmp.Size;

            // Initialize to 32bit RGB output bitmap, sized by the scale factors
            outputBmp = new Bitmap((int)(szOriginalImage.Width * xScaleFactor), (int)(inputBmp.Size.Height * yScaleFactor), PixelFormat.Format32bppRgb);

            // Create graphics object and draw source resized to
            // fit into the destination rectangle  
            g = Graphics.FromImage(outputBmp);

            // Use high quality bicubic interpolation
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Draw the resized source to the destination
            r = new Rectangle(0, 0, inputBmp.Size.Width, inputBmp.Size.Height);
            Rectangle destRect = new Rectangle(0, 0, outputBmp.Width, outputBmp.Height);
            g.DrawImage(inputBmp, destRect, r, GraphicsUnit.Pixel);

            g.Dispose();

            // Brings the result back to the source image's format; the temporary 32-bit bitmap is
            // disposed because ConvertBitmap returns either a clone or a newly decoded bitmap.
            Bitmap convertedBmp = ConvertBitmap(outputBmp, inputBmp.RawFormat);
            outputBmp.Dispose();
            return convertedBmp;
        }

        /// <summary>
        /// When the formats already match it returns a clone; otherwise it encodes the bitmap into
        /// a memory stream in the target format and decodes a new Bitmap from that stream.
        /// </summary>
        public Bitmap ConvertBitmap(Bitmap inputBmp, ImageFormat destFormat)
        {
            if (inputBmp.RawFormat.Equals(destFormat))
                return ((Bitmap)(inputBmp.Clone()));
            // The stream is left open, as a Bitmap built from a stream needs that stream for as
            // long as the bitmap lives.
            System.IO.Stream outputStream = new System.IO.MemoryStream();
            inputBmp.Save(outputStream, destFormat);
            Bitmap outputBmp = new Bitmap(outputStream);
            return (outputBmp);
        }
    
        #endregion

        #region Event Handlers
        
        /// <summary>
        /// The release of the menu key first changes the window: one press sets Normal state, the
        /// next removes the border. Like every other key, it is then sent as a release with the
        /// scan code MapVirtualKey finds for it.
        /// </summary>
        private void ClientMainDisplay_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        { 
            if (kbEvent == true && bsuspendClicked == false)
            {
                if (e.KeyData.ToString().Equals(menukey))
                {
                    if (bFullScreenMode == false)
                    {
                        this.WindowState = FormWindowState.Normal;
                        bFullScreenMode = true;
                    }
                    else
                    {
                        this.FormBorderStyle = FormBorderStyle.None;
                        bFullScreenMode = false;
                    }
                }

                bool bshift = false;
                e.Handled = true;
                if (e.KeyCode == (Keys.LButton | Keys.RButton | Keys.MButton | Keys.Back | Keys.ShiftKey | Keys.Space))
                    bshift = true;
                if (eventSender != null && kbEvent)
                    eventSender.sendKeyBoardMsg((byte)e.KeyCode, (byte)(MapVirtualKey((uint)e.KeyCode, 0)), false, bshift);
            }
        }

        /// <summary>
        /// Form-level events arrive in form coordinates and are sent unscaled, unlike the canvas
        /// handlers below.
        /// </summary>
        private void ClientMainDisplay_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (eventSender != null && prtEvent)
            {
                eventSender.MouseMove(e.X, e.Y);

            }

        }

        private void ClientMainDisplay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (eventSender != null && prtEvent)
            {
                eventSender.PressOrReleaseMBtn(true, e.Button, e.X, e.Y);
            }
        }

        private void ClientMainDisplay_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (eventSender != null && prtEvent)
                eventSender.MouseWheelMove(e.Delta);
        }

        private void pb1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (eventSender != null && prtEvent)
                eventSender.MouseWheelMove(e.Delta);
        }

        private void pb1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Coordinates go through float math before truncation: with a 1920 wide server and a
            // 1280 wide client, x 100 becomes 100 * 1920 / 1280 = 150.
            if (eventSender != null && prtEvent)
                eventSender.PressOrReleaseMBtn(true, e.Button, (int)(((float)e.X) * serverScreenX / clientScreenX), (int)(((float)e.Y) * serverScreenY / clientScreenY));
        }

        /// <summary>
        /// Reveals the button toolbar when the pointer is over its horizontal span and above its
        /// bottom edge, and hides it when the pointer is lower; outside that span its visibility is
        /// left as it is.
        /// </summary>
        private void pb1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.X > panel1.Location.X)
            {
                if (e.X < panel1.Location.X + panel1.Width)
                {
                    if (e.Y < panel1.Location.Y+panel1.Height)
                    {
                        // Shrinks the panel to four 30-pixel buttons plus 2, giving 122, then
                        // centres it: on a 1024 wide form x = 512 - 61 = 451.
                        panel1.Width = disconnect.Width + resume.Width + ctrlAltDelKey.Width + minimize.Width + 2;                        
                        panel1.Location = new System.Drawing.Point(this.Width / 2 - (panel1.Width / 2), 0);                        
                        disconnect.Visible = true;                        
                        panel1.Visible = true;
                    }
                    else
                    {
                        panel1.Visible = false;
                    }
                }
            }

            // Scaled for every move, even when the result is not sent.
            int scaleX = (int)(((float)e.X) * serverScreenX / clientScreenX);
            int scaleY = (int)(((float)e.Y) * serverScreenY / clientScreenY);

            if (eventSender != null && prtEvent)
                eventSender.MouseMove(scaleX, scaleY);
        }

        private void pb1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (eventSender != null && prtEvent)
                eventSender.PressOrReleaseMBtn(false, e.Button, (int)(((float)e.X) * serverScreenX / clientScreenX), (int)(((float)e.Y) * serverScreenY / clientScreenY));
        }

        #endregion

        #region Keyboard Message filtering

        private bool FilterOpacityToggleKey()
        {
            return false;
        }

        private bool FilterEventToggleKey()
        {
            return false;
        }

       

         /// <summary>
         /// A down value of 0 marks a press and any other value a release. The modifier flags
         /// update first, then combinations are checked in a fixed order: Ctrl+Shift+F2 stops
         /// click-through, Ctrl+Shift+F1 starts it, Ctrl+Shift with plus or minus changes opacity.
         /// A key event that completes a combination is not forwarded, and each further call while
         /// all three flags stay set repeats that action.
         /// </summary>
         public void KeyHandler (UInt32 keyCode, UInt32 virtualKeyCode, UInt32 down, UInt32 extended, UInt32 alt)
         {
             bool pressedRelease = false;
             bool extendedkey = false;

             if (virtualKeyCode == 0x11) // CTRL
             {
                 if (down == 0)
                 {
                     isCtrlPressed = true;
                 }
                 else
                 {
                     isCtrlPressed = false;
                 }
             }

             else if (virtualKeyCode == 0x10) // SHIFT
             {
                 if (down == 0)
                 {
                     isShiftPressed = true;
                 }
                 else
                 {
                     isShiftPressed = false;
                 }
             }

             else if (virtualKeyCode == 0x71) // F2
             {
                 if (down == 0)
                 {
                     isF2Pressed = true;
                 }
                 else
                 {
                     isF2Pressed = false;
                 }
             }

             else if (virtualKeyCode == 0x70) // F1
             {
                 if (down == 0)
                 {
                     isF1Pressed = true;
                 }
                 else
                 {
                     isF1Pressed = false;
                 }
             }

             else if (virtualKeyCode == 0x6B || virtualKeyCode == 0xBB) // + and =
             {
                 if (down == 0)
                 {
                     isAddPressed = true;
                 }
                 else
                 {
                     isAddPressed = false;
                 }
             }

             else if (virtualKeyCode == 0x6D || virtualKeyCode == 0xBD) // - and _
             {
                 if (down == 0)
                 {
                     isSubtractPressed = true;
                 }
                 else
                 {
                     isSubtractPressed = false;
                 }
             }


             if (isCtrlPressed && isShiftPressed && isF2Pressed)
             {
                 StopEventFiltering();
             }
             else if (isCtrlPressed && isShiftPressed && isF1Pressed)
             {
                 StartEventFiltering();
             }
             else if (isCtrlPressed && isShiftPressed && isAddPressed)
             {
                 IncreaseTransparency();
             }
             else if (isCtrlPressed && isShiftPressed && isSubtractPressed)
             {
                 DecreaseTransparency();
             }
             else if (kbEvent && !disconnected_flag && !bsuspendClicked)
             {
                 if (down == 0)
                 {
                     pressedRelease = true;
                 }
                 else
                 {
                     pressedRelease = false;
                 }
                 // Only a value of exactly 1 marks the key as extended.
                 if (extended == 1)
                 {
                     extendedkey = true;
                 }
                 // pressedRelease is true for a press, matching the true that
                 // ClientMainDisplay_KeyDown passes.
                 eventSender.sendKeyBoardMsg((byte)virtualKeyCode, (byte)keyCode, pressedRelease, extendedkey);
             }
         }

        /// <summary>
        /// Lowers opacity by five percentage points, making the window more see-through: 0.6
        /// becomes round(60 - 5) / 100 = 0.55. At 0 it stays at 0. The slider form is then shown at
        /// a fixed place and size, and a full frame is requested so the repaint is complete.
        /// </summary>
        public void IncreaseTransparency()
        {
            try
            {
                double opacityInPercentage = this.Opacity * 100;
                if (Math.Round(opacityInPercentage) > 0)
                {
                    this.Opacity = Math.Round(opacityInPercentage -5)/100;

                }
                objOpacForm.SetTrackBar((int)(Opacity * 100));
                objOpacForm.Show();
                objOpacForm.Focus();
                objOpacForm.Width = 81;
                objOpacForm.Height = 300;
                objOpacForm.Location = new System.Drawing.Point(5, 150);
                eventSender.SendmeFullUpdate();     
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Raises opacity by five percentage points up to 100: 0.55 becomes round(55 + 5) / 100 =
        /// 0.6; at full opacity nothing changes, but the slider still shows.
        /// </summary>
        public void DecreaseTransparency()
        {
            try
            {
                double opacityInPercentage = this.Opacity * 100;
                if (Math.Round(opacityInPercentage) < 100)
                {
                    this.Opacity = Math.Round(opacityInPercentage + 5)/100;
                }
                objOpacForm.SetTrackBar((int)(Opacity * 100));
                objOpacForm.Show();
                objOpacForm.Focus();
                objOpacForm.Width = 81;
                objOpacForm.Height = 300;
                objOpacForm.Location = new System.Drawing.Point(5, 150);
                eventSender.SendmeFullUpdate();
          
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Math.Round turns opacity into 0 or 1, so only opacity above 0.5 is lowered to 0.4: 0.8
        /// rounds to 1 and becomes 0.4, while 0.45 and 0.5 both round to 0 and stay.
        /// </summary>
        public void StartEventFiltering()
        {
            try
            {
                if (Math.Round(this.Opacity) > 0.4)
                {
                    this.Opacity = 0.4;
                }

            }
            catch (Exception ex)
            {
                ClientApp.Client.VOIPLogging.getInstance().WriteLog ("Exception", ex.Message + '\n' + ex.StackTrace);
            }
            finally
            {
                
                // This runs even if the opacity change throws. WS_EX_TRANSPARENT on a layered
                // window lets mouse input fall through to the windows beneath. WinForms makes the
                // form layered once Opacity is below 1. The style read here, less the click-through
                // bit that an earlier call may have set, is kept in exstyle for StopEventFiltering.
                exstyle = GetWindowLong(this.Handle, GWL_EXSTYLE) & ~WS_EX_TRANSPARENT;
                int transparentExstyle = exstyle | WS_EX_TRANSPARENT;
                SetWindowLong(this.Handle, GWL_EXSTYLE, transparentExstyle);
                
            }
        }

        /// <summary>
        /// Math.Round gives 0 for opacity up to 0.5, which is then raised to 0.6; anything above
        /// 0.5 rounds to 1 and is left as it is. The finally block writes back the style saved by
        /// StartEventFiltering and brings the window forward so it takes input again.
        /// </summary>
        public void StopEventFiltering()
        {
            try
            {
                if (Math.Round(this.Opacity) < 0.6)
                {
                    this.Opacity = 0.6;
                }
                logging.WriteLog("Opacity: ", Opacity.ToString());
            }
            catch (Exception ex)
            {
                ClientApp.Client.VOIPLogging.getInstance().WriteLog("Exception", ex.Message + '\n' + ex.StackTrace);
            }
            finally
            {
                
                SetWindowLong(this.Handle, GWL_EXSTYLE, exstyle);
                Activate();
                this.Focus();
                logging.WriteLog("Message", "StopEventFiltering Called and app window activated");
            }
        }

        #endregion

        /// <summary>
        /// Press counterpart of KeyUp: it forwards the key as pressed with its scan code and marks
        /// it handled so the form does not act on it locally.
        /// </summary>
        private void ClientMainDisplay_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            bool bshift = false;
            if (kbEvent == true && bsuspendClicked == false)
            {
                e.Handled = true;
                if (e.KeyCode == (Keys.LButton | Keys.RButton | Keys.MButton | Keys.Back | Keys.ShiftKey | Keys.Space))
                    bshift = true;
                if (eventSender != null && kbEvent == true)
                    eventSender.sendKeyBoardMsg((byte)e.KeyCode, (byte)(MapVirtualKey((uint)e.KeyCode, 0)), true, bshift);
            }
        }

        /// <summary>
        /// Reports the canvas size, which follows the client resolution set in setClientScreenY.
        /// </summary>
        public Size getSize()
        {
            return icImageCanvas.Size;
        }

        /// <summary>
        /// A close from the title bar is cancelled, so the window closes only through the
        /// disconnect path; other close reasons go through.
        /// </summary>
        private void ClientMainDisplay_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                base.OnClosing(e);
            }
        }

        #region UI event handling

        /// <summary>
        /// Asks for a full frame and waits for it before freezing, then suspends the event and
        /// cursor clients and the image thread and swaps the pause button for play. Also runs when
        /// the window is minimized, through SizeChanged.
        /// </summary>
        private void suspend_Click(object sender, System.EventArgs e)
        {

            try
            {
                if (voipconfiguration.soundRedirect)
                {
                    audiostreamer.waveInPause();
                }
                eventSender.SendmeFullUpdate();
                icImageCanvas.isFullScreenRepaintRequired = true;
                // Waits on this thread, polling every 100 ms for at most 3 s, until the canvas has
                // the full frame requested above, so the picture left on screen while suspended is
                // complete.
                for (int wait = 0; !icImageCanvas.isFullUpdateReceived && wait < 30; wait++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // Set before the clients are suspended; if the image thread is not alive the
                // message box appears, but keys stay blocked until resume.
                bsuspendClicked = true;
                icImageCanvas.Focus();
                eventSender.suspend();
                cursorClient.suspendCursorClient();
                if (imgClient.startClientTh.IsAlive)
                {
                    imgClient.startClientTh.Suspend();                    
                    disconnect.Enabled = false;
                    resume.Enabled = true;
                    suspend.Enabled = false;
                    suspend.Visible = false;
                    resume.Visible = true;
                    resume.Enabled = true;
                    toolTip.SetToolTip(resume, "Resume");
                }
                else
                {
                    MessageBox.Show("You can not suspend a thread that is not running");
                }
            }
            catch (Exception suspendEx)
            {
                ClientApp.Client.VOIPLogging.getInstance().WriteLog("suspend_Click :", suspendEx.Message + '\n' + suspendEx.StackTrace);
            }
        }

        /// <summary>
        /// Clears both canvas flags so the next suspend waits for a fresh full frame, then resumes
        /// audio, input, cursor and image updates and restores the buttons.
        /// </summary>
        private void resume_Click(object sender, System.EventArgs e)
        {
            try
            {
                icImageCanvas.isFullScreenRepaintRequired = false;
                icImageCanvas.isFullUpdateReceived = false;
                if (voipconfiguration.soundRedirect)
                {                    
                    audiostreamer.waveInReset();
                }
                bsuspendClicked = false;
                icImageCanvas.Focus();
                eventSender.resume();
                cursorClient.resumeCursorClient();
                if (imgClient.startClientTh.IsAlive)
                {
                    imgClient.startClientTh.Resume();
                }
                disconnect.Enabled = true;
                resume.Enabled = false;
                resume.Visible = false;
                suspend.Visible = true;
                toolTip.SetToolTip(suspend, "Suspend");
                suspend.Enabled = true;
                // Re-applies canvas size, borderless style and bounds from the stored client
                // resolution.
                setClientScreenY(clientScreenY);
            }
            catch (Exception resumeEx)
            {
                ClientApp.Client.VOIPLogging.getInstance().WriteLog("resume_Click :", resumeEx.Message + '\n' + resumeEx.StackTrace);
            }
        }

        /// <summary>
        /// Ctrl+Alt+Del pressed locally is taken by Windows and never reaches this form, so the
        /// button sends it as a dedicated event-client message.
        /// </summary>
        private void ctrlAltDelKey_Click(object sender, System.EventArgs e)
        {
            toolTip.SetToolTip(ctrlAltDelKey, "Send 'Ctrl+Alt+Del' command");
            icImageCanvas.Focus();
            eventSender.sendCtrlAltDelMessage();
            
           
        }

        private void pb1_Click(object sender, System.EventArgs e)
        {
        }

        private void disconnect_Click(object sender, System.EventArgs e)
        {
            onDisconnect();
        }

        #endregion
        #region TimerTick
        /// <summary>
        /// With the 40 ms interval this shows at most 25 frames a second, however often
        /// IsUpdateAvailable is set in between.
        /// </summary>
        private void objTimer_Tick(object sender, System.EventArgs e)
        {

            if (IsUpdateAvailable == true)
            {
                showImage();
                IsUpdateAvailable = false;
            }


        }

        #endregion

        /// <summary>
        /// In command-prompt mode the connection form is hidden too. Minimizing raises SizeChanged,
        /// which suspends the session.
        /// </summary>
        private void minimize_Click(object sender, System.EventArgs e)
        {

            if (IsCommandPromptUsed)
            {
                conSer.Hide();
            }
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Ties window state to the session: minimizing suspends, and returning to Normal or
        /// Maximized resumes. The disconnect button is disabled both while suspended and after a
        /// disconnect, so disconnected_flag tells the two apart and only a suspended session is
        /// resumed.
        /// </summary>
        private void ClientMainDisplay_SizeChanged(object sender, System.EventArgs e)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                restore.Enabled = false;
            }
            if (this.WindowState == FormWindowState.Maximized)
            {
                // A maximized window drops its border so the remote screen fills it, and restore
                // becomes available.
                FormBorderStyle = FormBorderStyle.None;
                restore.Enabled = true;
                this.Invalidate();
            }
            if (this.WindowState == FormWindowState.Maximized || this.WindowState == FormWindowState.Normal)
            {
                toolTip.SetToolTip(minimize, "Minimize");
                icImageCanvas.Focus();
                if (disconnect.Enabled == false && disconnected_flag == false)
                {
                    resume_Click(null, null);
                }
            }
            else if(this.WindowState == FormWindowState.Minimized) 
            {
                logging.WriteLog("Message", "Minimized event called");
                suspend_Click(null, null);
            }
        }

        private void restore_Click(object sender, System.EventArgs e)
        {
            logging.WriteLog("Message", "restore event called");
            this.WindowState = FormWindowState.Normal;
        }

        private void ClientMainDisplay_Load(object sender, System.EventArgs e)
        {

        }

        private void ClientMainDisplay_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            
            
        }
         
        /// <summary>
        /// Passes the chosen monitor index to the server through the event client.
        /// </summary>
        public void SendGetSelectedMonitorEvent(int selected)
        {
            eventSender.SendGetSelectedMonitor(selected);
        }

        /// <summary>
        /// Wired to the canvas, so a full frame is requested each time the pointer leaves it.
        /// </summary>
        private void TopPanelMouseLeave(object sender, System.EventArgs e)
        {
            if (eventSender != null)
            {
                eventSender.SendmeFullUpdate();
            }
        }

        private void ClientMainDisplay_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Dragging the scroll thumb raises many ThumbTrack events; a full frame is requested
            // only on other scroll events, such as the end of the drag or a single step.
            if (e.Type != ScrollEventType.ThumbTrack)
            {
                eventSender.SendmeFullUpdate();
            }
        }

        /// <summary>
        /// Starts the event, cursor and audio clients only when onConnect succeeded, then hides the
        /// toolbar until the pointer reaches the top of the canvas and asks for a first full frame.
        /// </summary>
        private void ClientMainDisplay_Shown(object sender, System.EventArgs e)
        {
            if (imgClient != null)
            {
                eventSender.onConnect();
                cursorClient.StartClient();
                global::Client.Audio.AudioConnector.getInstance().StartAudioClient(ip, 6879);
                logging.WriteLog("Message", "Audio Client Connected");
                disconnect.Visible = false;
                panel1.Visible = false;
                eventSender.SendmeFullUpdate();
            }
        }
        /// <summary>
        /// Stays -1 until a monitor is chosen through MonitorNumber.
        /// </summary>
        private int monitorselected = -1;

        public int MonitorNumber
        {
            get { return monitorselected; }
            set { monitorselected = value; }
        }
    }
}
