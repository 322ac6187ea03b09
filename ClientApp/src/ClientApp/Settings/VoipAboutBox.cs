/*
 * Fills a fixed-size dialog with GUIComponent's icon, image and product strings once, at
 * construction.
 */
using System;
using System.Windows.Forms;

namespace ClientApp.Settings
{
    /// <summary>
    /// Shows the build's image, product name, version, copyright, company and description.
    /// </summary>
    public class VoipAboutBox : Form
    {
        private PictureBox logoPictureBox;
        private Label productNameLbl;
        private Label versionLbl;
        private Label copyrightLbl;
        private Label companyNameLbl;
        private TextBox descriptionBox;
        private Button okBtn;

        public VoipAboutBox()
        {
            // Must run first, because the lines after it set properties on the controls it
            // creates.
            InitializeComponent();
            this.Icon = GUIComponent.GetIcon();
            this.Text = "About " + GUIComponent.GetProductName();
            logoPictureBox.Image = GUIComponent.GetImage();
            productNameLbl.Text = GUIComponent.GetProductName();
            versionLbl.Text = "Version " + GUIComponent.Version;
            copyrightLbl.Text = "Copyright " + GUIComponent.CopyRight;
            companyNameLbl.Text = GUIComponent.CompanyName;
            descriptionBox.Text = GUIComponent.AssemblyDescription;
        }

        /// <summary>
        /// The OK button is also the AcceptButton, so Enter reaches this handler too.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.logoPictureBox = new PictureBox();
            this.productNameLbl = new Label();
            this.versionLbl = new Label();
            this.copyrightLbl = new Label();
            this.companyNameLbl = new Label();
            this.descriptionBox = new TextBox();
            this.okBtn = new Button();
            this.SuspendLayout();
            this.logoPictureBox.Location = new System.Drawing.Point(12, 12);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(130, 200);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.productNameLbl.Location = new System.Drawing.Point(155, 12);
            this.productNameLbl.Name = "productNameLbl";
            this.productNameLbl.Size = new System.Drawing.Size(260, 20);
            this.versionLbl.Location = new System.Drawing.Point(155, 36);
            this.versionLbl.Name = "versionLbl";
            this.versionLbl.Size = new System.Drawing.Size(260, 20);
            this.copyrightLbl.Location = new System.Drawing.Point(155, 60);
            this.copyrightLbl.Name = "copyrightLbl";
            this.copyrightLbl.Size = new System.Drawing.Size(260, 20);
            this.companyNameLbl.Location = new System.Drawing.Point(155, 84);
            this.companyNameLbl.Name = "companyNameLbl";
            this.companyNameLbl.Size = new System.Drawing.Size(260, 20);
            this.descriptionBox.Location = new System.Drawing.Point(155, 110);
            this.descriptionBox.Multiline = true;
            this.descriptionBox.Name = "descriptionBox";
            this.descriptionBox.ReadOnly = true;
            this.descriptionBox.ScrollBars = ScrollBars.Vertical;
            this.descriptionBox.Size = new System.Drawing.Size(260, 102);
            this.descriptionBox.TabStop = false;
            this.okBtn.Location = new System.Drawing.Point(340, 222);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.Text = "&OK";
            this.okBtn.Click += new EventHandler(this.okBtn_Click);
            this.AcceptButton = this.okBtn;
            this.ClientSize = new System.Drawing.Size(427, 257);
            this.Controls.AddRange(new Control[] { this.logoPictureBox, this.productNameLbl, this.versionLbl, this.copyrightLbl, this.companyNameLbl, this.descriptionBox, this.okBtn });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VoipAboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
