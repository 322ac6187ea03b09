/*
 * Loads the settings into the controls when built and keeps every line read, so OK can write the
 * fourth line back unchanged; the key box records the pressed key, and OK rewrites all five lines
 * before closing.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ClientApp.Settings
{
    /// <summary>
    /// Edits ".config" in the working folder, one value a line: mouse forwarding, keyboard
    /// forwarding, sound ("True"/"False"), a line nothing reads (written back as found), and the
    /// menu key as KeyData.ToString(), set by pressing the key. OK writes the file, Cancel does not.
    /// </summary>
    public class SettingsForm : Form
    {
        private CheckBox mouseChk;
        private CheckBox keyboardChk;
        private CheckBox soundChk;
        private Label menuKeyLbl;
        private TextBox menuKeyBox;
        private Button okBtn;
        private Button cancelBtn;
        private string[] lines;

        public SettingsForm()
        {
            InitializeComponent();
            this.Icon = GUIComponent.GetIcon();
            // Without the file the defaults are forwarding and sound on, the fourth line False and
            // the menu key F12; an existing file needs at least five lines for the indexing below.
            lines = File.Exists(".config") ? File.ReadAllLines(".config") : new string[] { "True", "True", "True", "False", "F12" };
            // Equals is case-sensitive, so only exactly "True" checks a box; bool.ToString writes
            // "True", so what OK saves reads back the same.
            mouseChk.Checked = lines[0].Equals("True");
            keyboardChk.Checked = lines[1].Equals("True");
            soundChk.Checked = lines[2].Equals("True");
            menuKeyBox.Text = lines[4];
        }

        private void menuKeyBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The display compares the key-up event's KeyData.ToString() with this text.
            menuKeyBox.Text = e.KeyData.ToString();
            // Keeps the key from also acting in the box; Ctrl+F12, for example, is stored as "F12,
            // Control".
            e.SuppressKeyPress = true;
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            File.WriteAllLines(".config", new string[] { mouseChk.Checked.ToString(), keyboardChk.Checked.ToString(), soundChk.Checked.ToString(), lines[3], menuKeyBox.Text });
            Close();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // Closes without writing, so changes made in the controls are lost.
            Close();
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.mouseChk = new CheckBox();
            this.keyboardChk = new CheckBox();
            this.soundChk = new CheckBox();
            this.menuKeyLbl = new Label();
            this.menuKeyBox = new TextBox();
            this.okBtn = new Button();
            this.cancelBtn = new Button();
            this.SuspendLayout();
            this.mouseChk.Location = new System.Drawing.Point(15, 12);
            this.mouseChk.Name = "mouseChk";
            this.mouseChk.Size = new System.Drawing.Size(250, 20);
            this.mouseChk.Text = "Forward &mouse";
            this.keyboardChk.Location = new System.Drawing.Point(15, 36);
            this.keyboardChk.Name = "keyboardChk";
            this.keyboardChk.Size = new System.Drawing.Size(250, 20);
            this.keyboardChk.Text = "Forward &keyboard";
            this.soundChk.Location = new System.Drawing.Point(15, 60);
            this.soundChk.Name = "soundChk";
            this.soundChk.Size = new System.Drawing.Size(250, 20);
            this.soundChk.Text = "Play remote &sound";
            this.menuKeyLbl.Location = new System.Drawing.Point(12, 91);
            this.menuKeyLbl.Name = "menuKeyLbl";
            this.menuKeyLbl.Size = new System.Drawing.Size(110, 20);
            this.menuKeyLbl.Text = "Menu key (press it):";
            this.menuKeyBox.Location = new System.Drawing.Point(125, 88);
            this.menuKeyBox.Name = "menuKeyBox";
            this.menuKeyBox.ReadOnly = true;
            this.menuKeyBox.Size = new System.Drawing.Size(140, 20);
            this.menuKeyBox.KeyDown += new KeyEventHandler(this.menuKeyBox_KeyDown);
            this.okBtn.Location = new System.Drawing.Point(109, 124);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.Text = "OK";
            this.okBtn.Click += new EventHandler(this.okBtn_Click);
            this.cancelBtn.Location = new System.Drawing.Point(190, 124);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.Click += new EventHandler(this.cancelBtn_Click);
            this.ClientSize = new System.Drawing.Size(280, 160);
            this.Controls.AddRange(new Control[] { this.mouseChk, this.keyboardChk, this.soundChk, this.menuKeyLbl, this.menuKeyBox, this.okBtn, this.cancelBtn });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
