/*
 * Runs the client's connect window, which resolves a host name or address and opens a
 * ClientMainDisplay for it. On the interactive path, hosts are read from HostList.txt into the
 * combo box, and a successful connection writes them back. On the command-line path, the
 * constructor does the connecting: it resolves the host and sends a one-datagram UDP probe.
 * Depending on the reply's first byte it either verifies credentials and performs a remote login
 * first, or connects straight away. Both paths end the same way: on success this window hides and
 * an UpdateMessageFilter bound to the new display is registered with the application, while Cancel
 * and closing the form call Utils.ExitConsole.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

using ClientApp.Client;
using ClientApp.utility;
using DesktopDemo.Server.hook;
using Client.Audio;

namespace ClientApp.Settings
{
	/// <summary>
	/// Holds state shared by the constructor's command-line path and ConnectToServer: the monitor
	/// choice and the command-prompt flag.
	/// </summary>
	public class ConnectServer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox ipCombo;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button abtBtn;
		private System.Windows.Forms.Button optBtn;
		private System.Windows.Forms.Button connBtn;
		private System.Windows.Forms.Button canBtn;
		private System.Windows.Forms.PictureBox pictureBox1;

		private RemoteLogonClient objRemoteLogonClient;
        /// <summary>
        /// -1 means no monitor was given; ConnectToServer passes the value to the display as
        /// MonitorNumber unchanged.
        /// </summary>
        private int SelectedMonitorParam = -1;

        /// <summary>
        /// Set by AddMessageFilter after each successful connection.
        /// </summary>
        private UpdateMessageFilter message;
        /// <summary>
        /// Set only on the command-line path; it makes the Shown handler hide this form and makes a
        /// failed ConnectToServer call Utils.ExitConsole.
        /// </summary>
        private bool IsCommandPromptUsed = false;
        private VOIPConfiguration objConfig = VOIPConfiguration.getInstance();

        private ProgressDialog objProgressDlg;

		private SettingsForm settingsForm;
		private VoipAboutBox abtBox;

		/// <summary>
		/// Native entry point, called once from the constructor with the current thread id and the
		/// same UpdateMessageFilter constant in all three message slots.
		/// </summary>
		[DllImport("KeyboardHookDll.dll", EntryPoint = "InitializeHook")]
		private static extern bool InitializeHook(uint thread_id,uint UpdateMsg,uint FullUpdate,uint PriorUpdate);

		public ConnectServer(string[] args)
		{
			InitializeComponent();
			this.Text = "TelleRex VOIP Client.";
			this.Icon = GUIComponent.GetIcon();
			//Programatically handle icon, product name and image display based on the build
			this.Text = GUIComponent.GetProductName();
			pictureBox1.Image = GUIComponent.GetTitleImage();
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;

			// Fills the combo before index 0 is selected; with a missing or empty file the
			// selection throws, the exception is swallowed, and the box stays blank.
			this.getAllListedHosts();

			try
			{
				ipCombo.SelectedIndex=0;
			}
			catch(Exception e){}
            VideoSettings.getInstance().setAccelerationLevel(3);

            objProgressDlg = new ProgressDialog();

			InitializeHook((uint)AppDomain.GetCurrentThreadId(),UpdateMessageFilter.KEYBOARD_MSG,UpdateMessageFilter.KEYBOARD_MSG,UpdateMessageFilter.KEYBOARD_MSG);

			// Command-line path: args[0] is the host, args[1] and args[2] the user name and
			// password, and an optional args[3] the monitor spec; for example "host user pass
			// monitor=1" selects monitor 1.
			if (args.Length > 0)
			{
				bool isIP = true;
				string selectedHost = args[0];
				try
				{
					IPAddress.Parse(args[0]);
				}
				catch(Exception e)
				{
					isIP = false;
				}
				if(!isIP)
				{
					try
					{
						// A value that is not a literal address is resolved through DNS and
						// replaced by the first address returned.
						selectedHost = Dns.GetHostEntry(selectedHost).AddressList[0].ToString();
					}
					catch(Exception lookupEx)
					{
						MessageBox.Show("Host unresolved", "TelleRex VOIP Client.");
                        Utils.ExitConsole();
                    }
				}
				// Writes the resolved address back so the UDP probe and ConnectToServer both
				// receive a parseable IP.
				args[0] = selectedHost;
				
				objRemoteLogonClient = new RemoteLogonClient(args[0]);
				// Fewer than three arguments means no credentials; exactly three leaves the
				// monitor at -1.
				if(args.Length < 3)
				{
					 MessageBox.Show("Wrong number of parameters provided", "TelleRex VOIP Client.");
                     Utils.ExitConsole();
				}

                else if (args.Length >= 4) 
				{
					  SelectedMonitorParam = ParseMonitor(args[3]);
					  if(SelectedMonitorParam == -1)
					  {
                          MessageBox.Show(this, "Wrong parameter provided \"" + args[3] + "\"", "TelleRex VOIP Client.");
                        Utils.ExitConsole();
                    }
				} // else if end

				try
				{
					// Sends a seven-byte datagram, zero except for its first byte, to UDP port
					// 5556 on the host; the first byte of the reply chooses the next step.
					UdpClient lSendingClient = new UdpClient();
					IPEndPoint ep = new IPEndPoint(IPAddress.Parse(args[0]),5556);
					byte[] sendMsg = new byte[7];
					sendMsg[0] = 16;
					lSendingClient.Send(sendMsg,7,ep);

					// Starts as the request buffer so receiveMsg is assigned even if Receive
					// throws.
					byte[] receiveMsg = sendMsg;
					try
					{
						// Waits at most 5 seconds for the reply; a host that does not answer is
						// reported as unresolved.
						lSendingClient.Client.ReceiveTimeout = 5000;
						receiveMsg = lSendingClient.Receive(ref ep);
					}
					catch (Exception lReceiveEx)
					{
						MessageBox.Show("Host unresolved", "TelleRex VOIP Client.");
						Utils.ExitConsole();
					}

					finally
					{
						// Closes the socket whether or not a reply arrived.
						lSendingClient.Close();
					}

					// A reply starting with 0 leads to a credential check and remote login before
					// connecting; 1 connects at once; any other value does nothing further.
					if(receiveMsg[0] == 0)
					{
						objProgressDlg.ShowProgress();
                        objProgressDlg.SetProgressLable("Verifying credentials...");
						// The domain is passed as "LOCAL" for both the check and the login.
						if(VerifyRemoteCredentials(args[1],args[2],"LOCAL"))
						{
							PerformRemoteLogin(args[1],args[2],"LOCAL");
							IsCommandPromptUsed = true;
							objProgressDlg.StopProgress();
                            if (args.Length >=4 )
                            {
                                ConnectToServer(args[0]);
                            }
                            else
                            {
                            ConnectToServer(args[0]);
                            }
						}
						else
						{
							MessageBox.Show("Invalid username or password provided", "TelleRex VOIP Client.");
                            Utils.ExitConsole();
                        }
					}
					else if(receiveMsg[0] == 1)
					{
						IsCommandPromptUsed = true;
						ConnectToServer(args[0]);
					}
				}
				catch(Exception ne)
				{
					MessageBox.Show("Host unresolved", "TelleRex VOIP Client.");
                    Utils.ExitConsole();
                }
			} // if args
		
		} // cons
		
		private void optBtn_Click(object sender, System.EventArgs e)
		{
			// Reuses an open settings window and creates a new one only when none exists yet or
			// the last one was disposed.
			if(settingsForm == null || settingsForm.IsDisposed){
				settingsForm = new SettingsForm();
			}

			settingsForm.Show();
		}
		private void abtBtn_Click(object sender, System.EventArgs e)
		{
			if(abtBox == null || abtBox.IsDisposed){
				abtBox = new VoipAboutBox();
			}
			abtBox.Show();
		}

		/// <summary>
		/// Interactive path: a blank entry or a failed lookup shows a message and leaves this form
		/// open; only a successful onConnect saves the host and swaps windows.
		/// </summary>
		private void connBtn_Click(object sender, System.EventArgs e)
		{	
			string newip = ipCombo.Text;
			if(newip.Trim().Length <= 0)
			{
				MessageBox.Show(this, "The server name specified is invalid.", "TelleRex VOIP Client.");
				return;
			}
			bool isIP = true;
			try
			{
				IPAddress.Parse(newip);
			}
			catch(Exception ex)
			{
				isIP = false;
			}
			if(!isIP)
			{
				try
				{
					newip = Dns.GetHostEntry(newip).AddressList[0].ToString();
				}
				catch(Exception le)
				{
					MessageBox.Show("Host Not Resolved", "TelleRex VOIP Client.");
					return;
				}
			}
            
			ClientMainDisplay.disconnected_flag = false;
			
			ClientMainDisplay form = new ClientMainDisplay();

            form.isFormShown = false;
            // When onConnect returns false, the new display is disposed and this form is shown
            // again for another try.
            if (!form.onConnect(newip,this)) {
                form.Dispose();
                this.Show();
                return;
            }
		    ClientMainDisplay.disconnected_flag = false;
			addHostEntry(newip);
			
			this.Hide();
			form.Show();
			form.isFormShown = true;
			// The filter is installed only after the display is visible and isFormShown is true.
			AddMessageFilter(form);
		}

		/// <summary>
		/// Requires objRemoteLogonClient, which only the constructor's command-line path creates.
		/// </summary>
		public bool VerifyRemoteCredentials(string username,string password,string Domain)
		{
			//Login is given from command prompt
			return objRemoteLogonClient.IsUserValid(username,password,Domain);
		}

		public void PerformRemoteLogin(string username,string password,string Domain)
		{
			bool isAnySessionActive = objRemoteLogonClient.IsAnySessionActive();
	
			// When a session is already active nothing is done, and the caller connects straight
			// away.
			if(!isAnySessionActive)
			{
				// Simulate ctrl+alt+del
				objRemoteLogonClient.SimulateCAD();
                objProgressDlg.SetProgressLable("Logging in to remote machine...");

                objRemoteLogonClient.PerformRemoteLogin(username, password, Domain);

                // Blocks the calling thread: after a one-second pause it polls
                // IsMirrorDriverLoaded every 1.5 seconds until it returns true, then waits five
                // more seconds.
                Thread.Sleep(1000);
                objProgressDlg.SetProgressLable("Loading graphics settings...");

                //Wait till mirror driver loads
                while (!objRemoteLogonClient.IsMirrorDriverLoaded())
                {
                    Thread.Sleep(1500);
                }

                Thread.Sleep(5000);
			}
		}

		/// <summary>
		/// Unlike the button handler, it passes the parsed monitor number and command-prompt flag
		/// to the display before onConnect.
		/// </summary>
		public void ConnectToServer(string ip)
		{
			ClientMainDisplay form = new ClientMainDisplay();

            form.isFormShown = false;
            form.MonitorNumber = SelectedMonitorParam;
            form.setCommandPromptFlag(IsCommandPromptUsed);
            
            if (!form.onConnect(ip, this))
            {
                form.Dispose();
                this.Show();
                if (IsCommandPromptUsed)
                    Utils.ExitConsole();
                return;
            }

			ClientMainDisplay.disconnected_flag = false;
			addHostEntry(ip);
			this.Hide();
			form.Show();
			form.isFormShown = true;
            AddMessageFilter(form);
		}

		/// <summary>
		/// Accepts "monitor=all" as 0 and "monitor=N" as N, from 0 to 2. For example, "Monitor=2" gives
		/// 2, while "monitor=5", "screen=1" and "monitor" give -1. Text that is not a number is
		/// caught and also gives -1.
		/// </summary>
		public int ParseMonitor(string MonitorNumber)
		{
            bool isValid = true;
			int monitor = -1;
            // When GABuild is set, the argument is replaced, so the result is always 0.
            if(VOIPConfiguration.getInstance().GABuild)
			   MonitorNumber = "monitor=all";
			string[] arrParameter;
			try
			{
				if(!MonitorNumber.Equals(""))
				{
					if(MonitorNumber.ToLower().StartsWith("monitor"))
					{
						// Only the part after the first '=' is read: "monitors=1" and
						// "monitor=1=2" both give 1.
						arrParameter = MonitorNumber.Split('=');
						if(arrParameter.Length < 2)
						{
							isValid = false;
						}
						else
						{
							if(arrParameter[1].ToLower().Equals("all"))
							{
								monitor = 0;
								isValid = true;
							}
							else
							{
								// An empty or non-numeric part such as "monitor=" or "monitor=x"
								// throws here, and the catch turns it into -1; a null argument
								// also ends in the catch.
								monitor = System.Convert.ToInt32(arrParameter[1]);
								if(monitor > 2 || monitor < 0)
								{
									isValid = false;
								}
								else
								{
									isValid = true;
								} // else end
							} // else end
						} // else end
					} // if end
					else
					{
						isValid = false;
					} // else end
				} // if end
			} // try end
			catch(Exception ex)
			{
				isValid = false;
			} // catch end

			if(!isValid)
			{
				return -1;
			} // if end

			return monitor;
			
		} // func end
		private void AddMessageFilter(ClientMainDisplay form){

			this.message = new UpdateMessageFilter();
			// Binds the filter to the given display before registering it, so messages are checked
			// by the filter before they are dispatched.
			this.message.SetParentForm(form);
			Application.AddMessageFilter(this.message);
		}
		
		// Adds a Host Ip, Address, name etc (host) into the HostList.txt
		private void addHostEntry(string current)
		{
			try{
				// Rewrites HostList.txt from scratch: first the new host if the combo lacks it,
				// then every combo entry in order, so entries a and b plus new host c give c, a,
				// b. The combo itself is unchanged, and write errors are swallowed.
				TextWriter writer = new StreamWriter("HostList.txt");
				if(!ipCombo.Items.Contains(current))
					writer.WriteLine(current);
				foreach(Object obj in ipCombo.Items)
				{
					writer.WriteLine(obj);
				}
				writer.Close();
			}
			catch(Exception ep){}
		}

		// gets all the Hosts listed in the HostList.txt file
        private void getAllListedHosts()
        {
            try
            {
                string line = "";
                // Each line, blank ones included, becomes one combo entry; a missing file throws
                // and is swallowed.
                TextReader reader = new StreamReader("HostList.txt");
                while ((line = reader.ReadLine()) != null)
                {
                    ipCombo.Items.Add(line);
                }
                reader.Close();
            }
            catch (Exception ep) { }
        }

			   
		private void canBtn_Click(object sender, System.EventArgs e)
		{
            Utils.ExitConsole();
		}

        private void ConnectServer_Load(object sender, System.EventArgs e)
        {
            // Only logs when the audio connector reports no output driver; loading carries on
            // either way.
            AudioConnector audio_connector = AudioConnector.getInstance();
            if (!audio_connector.out_driver)
            {
                VOIPLogging log = VOIPLogging.getInstance();
                log.WriteLog("Message : ", "Problem with Sound device");
            }
        }

		private void ipCombo_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter in the combo runs the same handler as the Connect button.
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				connBtn_Click(sender,e);
			}
		}

		private void ConnectServer_FormClosed(object sender,System.Windows.Forms.FormClosedEventArgs e)
		{
            // Closing this form calls Utils.ExitConsole, as Cancel does.
            Utils.ExitConsole();
		}

        private void ConnectServer_Shown(object sender, System.EventArgs e)
        {
            // On the command-line path the form is hidden again once shown, leaving only the
            // display visible.
            if (IsCommandPromptUsed) {
                this.Hide();
            }
        }

		protected override void Dispose( bool disposing )
		{
			// Designer components are released only when disposing is true; base disposal always
			// runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Designer layout; the constructor later replaces the title, icon and title image set here
		/// with values from GUIComponent.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectServer));
            this.label1 = new System.Windows.Forms.Label();
            this.ipCombo = new System.Windows.Forms.ComboBox();
            this.abtBtn = new System.Windows.Forms.Button();
            this.optBtn = new System.Windows.Forms.Button();
            this.connBtn = new System.Windows.Forms.Button();
            this.canBtn = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Computer:";
            // 
            // ipCombo
            // 
            this.ipCombo.FormattingEnabled = true;
            this.ipCombo.Location = new System.Drawing.Point(105, 88);
            this.ipCombo.Name = "ipCombo";
            this.ipCombo.Size = new System.Drawing.Size(149, 21);
            this.ipCombo.TabIndex = 1;
            this.ipCombo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ipCombo_KeyUp);
            // 
            // abtBtn
            // 
            this.abtBtn.Location = new System.Drawing.Point(247, 127);
            this.abtBtn.Name = "abtBtn";
            this.abtBtn.Size = new System.Drawing.Size(65, 23);
            this.abtBtn.TabIndex = 4;
            this.abtBtn.Text = "&About";
            this.abtBtn.Click += new System.EventHandler(this.abtBtn_Click);
            // 
            // optBtn
            // 
            this.optBtn.Location = new System.Drawing.Point(318, 127);
            this.optBtn.Name = "optBtn";
            this.optBtn.Size = new System.Drawing.Size(65, 23);
            this.optBtn.TabIndex = 5;
            this.optBtn.Text = "&Options";
            this.optBtn.Click += new System.EventHandler(this.optBtn_Click);
            // 
            // connBtn
            // 
            this.connBtn.Location = new System.Drawing.Point(105, 127);
            this.connBtn.Name = "connBtn";
            this.connBtn.Size = new System.Drawing.Size(65, 23);
            this.connBtn.TabIndex = 2;
            this.connBtn.Text = "Co&nnect";
            this.connBtn.Click += new System.EventHandler(this.connBtn_Click);
            // 
            // canBtn
            // 
            this.canBtn.Location = new System.Drawing.Point(176, 127);
            this.canBtn.Name = "canBtn";
            this.canBtn.Size = new System.Drawing.Size(65, 23);
            this.canBtn.TabIndex = 3;
            this.canBtn.Text = "Canc&el";
            this.canBtn.Click += new System.EventHandler(this.canBtn_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
            this.pictureBox1.Location = new System.Drawing.Point(0, -1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(410, 68);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // ConnectServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(407, 162);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.canBtn);
            this.Controls.Add(this.connBtn);
            this.Controls.Add(this.optBtn);
            this.Controls.Add(this.abtBtn);
            this.Controls.Add(this.ipCombo);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ConnectServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Draleren PCoE";
            this.Load += new System.EventHandler(this.ConnectServer_Load);
            this.Shown += new System.EventHandler(this.ConnectServer_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnectServer_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
