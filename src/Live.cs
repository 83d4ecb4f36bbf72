/*
 * Runs a window that streams a live broadcast through Windows Media Encoder to a push server. At
 * construction the form checks three profile files by CRC. On load it compares its version with
 * one fetched over HTTP and reads the ad interval before it creates the encoder. Logging in
 * enables Start, and Encode toggles the encoder between running and stopped. Starting wires a
 * postview into the panel and starts thread-pool timers: the ad and restart timers hand off to
 * each other through adTimeTracker and restartTracker, while the stats timer polls viewer counts
 * every ten seconds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text;
using WMEncoderLib;

namespace Quarevan.Live
{
	public partial class Live : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created in form1_Load only when the version check passes, and stays null otherwise.
		/// </summary>
		public WMEncoder encoder;
		private System.Windows.Forms.Panel Panel_Postview;
		private Sources mySources;
		private VideoSettings mySettings;
		private System.Threading.Timer adTimer;
		private System.Threading.Timer restartTimer;
		private System.Threading.Timer statTimer;
		/// <summary>
		/// Compared by exact float equality with the number on the version page in CheckVersion.
		/// </summary>
		private float ver = (float) 0.5; /*Change this for every release*/
		/// <summary>
		/// -1 means not primed: the first Fire_Ad tick loads adTime, then each tick subtracts one.
		/// Firing at 0 leaves it at -1 again for the next round.
		/// </summary>
		private int adTimeTracker = -1;
		/// <summary>
		/// Same -1/countdown scheme as adTimeTracker, driven by Fire_Restart from restartTime.
		/// </summary>
		private int restartTracker = -1;
		/// <summary>
		/// Seconds, from the time page's value divided by 1000.
		/// </summary>
		private int adTime;
		private int restartTime;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.Label countdownLbl;
		private System.Windows.Forms.Label currentViews;
		private System.Windows.Forms.Label currentViewersLbl;
		private System.Windows.Forms.Label peakViewersLbl;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.Button Login;
		private System.Windows.Forms.Button Start;
		private System.Windows.Forms.Button ViewBroadcast;
		private System.Windows.Forms.Button LaunchMap;
		private System.ComponentModel.IContainer components;

		public Live()
		{
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//Do Security Checks to Make sure they're running legit copies
			FileStream fs1 = new FileStream("default.prx",FileMode.Open);
			FileStream fs2 = new FileStream("default2.prx",FileMode.Open);
			FileStream fs3 = new FileStream("default3.prx",FileMode.Open);
			
			CrcStream cs1 = new CrcStream(fs1);
			CrcStream cs2 = new CrcStream(fs2);
			CrcStream cs3 = new CrcStream(fs3);

			// ReadToEnd pulls every byte of each file through its CrcStream; the texts are not
			// used afterward, only the ReadCrc values below.
			StreamReader s1 = new StreamReader(cs1);
			StreamReader s2 = new StreamReader(cs2);
			StreamReader s3 = new StreamReader(cs3);

			String text1 = (String) s1.ReadToEnd();
			String text2 = (String) s2.ReadToEnd();
			String text3 = (String) s3.ReadToEnd();

			String crcvalue1= (String) cs1.ReadCrc.ToString("X8");
			String crcvalue2= (String) cs2.ReadCrc.ToString("X8");
			String crcvalue3= (String) cs3.ReadCrc.ToString("X8");
			// X8 formats as eight uppercase hex digits, e.g. 0x1A2B3C becomes "001A2B3C". A
			// mismatch shows a message and disposes the form, and the remaining checks still run.
			if(cs1.ReadCrc.ToString("X8") != "393D4E68"){
				MessageBox.Show("You have changed the file: default.prx, please reinstall the original file");
				this.Dispose();
			}
			if(cs2.ReadCrc.ToString("X8") != "46C88D39"){
				MessageBox.Show("You have changed the file: default2.prx, please reinstall the original file");
				this.Dispose();
			}
			if(cs3.ReadCrc.ToString("X8") != "C10E679E"){
				MessageBox.Show("You have changed the file: default3.prx, please reinstall the original file");
				this.Dispose();
			}
	
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Start, View Broadcast and Launch Map, with their menu items, begin disabled; login and
		/// Encode enable them.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Live));
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.Panel_Postview = new System.Windows.Forms.Panel();
			this.countdownLbl = new System.Windows.Forms.Label();
			this.currentViews = new System.Windows.Forms.Label();
			this.currentViewersLbl = new System.Windows.Forms.Label();
			this.peakViewersLbl = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.Login = new System.Windows.Forms.Button();
			this.Start = new System.Windows.Forms.Button();
			this.ViewBroadcast = new System.Windows.Forms.Button();
			this.LaunchMap = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 387);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(696, 22);
			this.statusBar1.TabIndex = 1;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem14,
																					  this.menuItem15,
																					  this.menuItem16,
																					  this.menuItem11});
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 0;
			this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem12});
			this.menuItem14.Text = "File";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 0;
			this.menuItem12.Text = "Exit";
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 1;
			this.menuItem15.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem17});
			this.menuItem15.Text = "Edit";
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 0;
			this.menuItem17.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem3,
																					   this.menuItem5});
			this.menuItem17.Text = "Preferences";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "Broadcast Quality";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "Audio/Video";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 2;
			this.menuItem16.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem2,
																					   this.menuItem8,
																					   this.menuItem10,
																					   this.menuItem9});
			this.menuItem16.Text = "Action";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Login";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Enabled = false;
			this.menuItem8.Index = 1;
			this.menuItem8.Text = "Start Broadcast";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Enabled = false;
			this.menuItem10.Index = 2;
			this.menuItem10.Text = "View Broadcast";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click_1);
			// 
			// menuItem9
			// 
			this.menuItem9.Enabled = false;
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "Map Broadcast";
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 3;
			this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem13});
			this.menuItem11.Text = "Help";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 0;
			this.menuItem13.Text = "Help Forum";
			this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
			// 
			// Panel_Postview
			// 
			this.Panel_Postview.Location = new System.Drawing.Point(16, 24);
			this.Panel_Postview.Name = "Panel_Postview";
			this.Panel_Postview.Size = new System.Drawing.Size(428, 320);
			this.Panel_Postview.TabIndex = 5;
			// 
			// countdownLbl
			// 
			this.countdownLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.countdownLbl.Location = new System.Drawing.Point(8, 80);
			this.countdownLbl.Name = "countdownLbl";
			this.countdownLbl.Size = new System.Drawing.Size(160, 16);
			this.countdownLbl.TabIndex = 9;
			// 
			// currentViews
			// 
			this.currentViews.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.currentViews.Location = new System.Drawing.Point(8, 48);
			this.currentViews.Name = "currentViews";
			this.currentViews.Size = new System.Drawing.Size(104, 16);
			this.currentViews.TabIndex = 10;
			this.currentViews.Text = "Current Viewers";
			// 
			// currentViewersLbl
			// 
			this.currentViewersLbl.Location = new System.Drawing.Point(120, 48);
			this.currentViewersLbl.Name = "currentViewersLbl";
			this.currentViewersLbl.Size = new System.Drawing.Size(40, 23);
			this.currentViewersLbl.TabIndex = 11;
			// 
			// peakViewersLbl
			// 
			this.peakViewersLbl.Location = new System.Drawing.Point(120, 24);
			this.peakViewersLbl.Name = "peakViewersLbl";
			this.peakViewersLbl.Size = new System.Drawing.Size(40, 23);
			this.peakViewersLbl.TabIndex = 13;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = "Peak Viewers";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Panel_Postview);
			this.groupBox1.Location = new System.Drawing.Point(16, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(464, 360);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Not online";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.currentViews);
			this.groupBox2.Controls.Add(this.peakViewersLbl);
			this.groupBox2.Controls.Add(this.countdownLbl);
			this.groupBox2.Controls.Add(this.currentViewersLbl);
			this.groupBox2.Location = new System.Drawing.Point(496, 272);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(176, 104);
			this.groupBox2.TabIndex = 21;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Broadcast Stats";
			// 
			// Login
			// 
			this.Login.Location = new System.Drawing.Point(496, 24);
			this.Login.Name = "Login";
			this.Login.Size = new System.Drawing.Size(176, 24);
			this.Login.TabIndex = 24;
			this.Login.Text = "Login";
			this.Login.Click += new System.EventHandler(this.button1_Click);
			// 
			// Start
			// 
			this.Start.Enabled = false;
			this.Start.Location = new System.Drawing.Point(496, 64);
			this.Start.Name = "Start";
			this.Start.Size = new System.Drawing.Size(176, 24);
			this.Start.TabIndex = 25;
			this.Start.Text = "Start";
			this.Start.Click += new System.EventHandler(this.button2_Click);
			// 
			// ViewBroadcast
			// 
			this.ViewBroadcast.Enabled = false;
			this.ViewBroadcast.Location = new System.Drawing.Point(496, 104);
			this.ViewBroadcast.Name = "ViewBroadcast";
			this.ViewBroadcast.Size = new System.Drawing.Size(176, 24);
			this.ViewBroadcast.TabIndex = 26;
			this.ViewBroadcast.Text = "View Broadcast";
			this.ViewBroadcast.Click += new System.EventHandler(this.button3_Click);
			// 
			// LaunchMap
			// 
			this.LaunchMap.Enabled = false;
			this.LaunchMap.Location = new System.Drawing.Point(496, 144);
			this.LaunchMap.Name = "LaunchMap";
			this.LaunchMap.Size = new System.Drawing.Size(176, 24);
			this.LaunchMap.TabIndex = 27;
			this.LaunchMap.Text = "Launch Map";
			this.LaunchMap.Click += new System.EventHandler(this.button4_Click);
			// 
			// Live
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(696, 409);
			this.Controls.Add(this.LaunchMap);
			this.Controls.Add(this.ViewBroadcast);
			this.Controls.Add(this.Start);
			this.Controls.Add(this.Login);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Live";
			this.Text = "Quarevan Live";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Live_Closing);
			this.Load += new System.EventHandler(this.form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Live());
		}

		/// <summary>
		/// Runs once a second on a pool thread with the encoder as state, and counts only while it
		/// is running. With adTime 3, tick one loads 3, ticks two to four show 2, 1, 0, and tick
		/// five fires the ad, about five seconds after start.
		/// </summary>
		private void Fire_Ad(Object sender)
		{
			if(sender != null){
				WMEncoder encoder = (WMEncoder) sender;
				if(encoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING){
					if(adTimeTracker == -1){
						adTimeTracker = adTime;
					}else if(adTimeTracker == 0){
						// Two script commands carrying AdBreak1 go into the stream.
						encoder.SendScript(0, "EVENT", "AdBreak1");
						encoder.SendScript(0, "OPENEVENT", "AdBreak1");
						this.SetText(countdownLbl, "Ad Playing: " + Convert.ToString(restartTime));
						adTimeTracker--;
						// The ad timer disposes itself, and the restart timer starts with zero
						// delay so the ad countdown begins at once.
						adTimer.Dispose();
						adTimer = null;
						restartTimer = new System.Threading.Timer(new System.Threading.TimerCallback( this.Fire_Restart ), this.encoder, 0, 1000);

					}else if(adTimeTracker >= 0){
						adTimeTracker--;
						this.SetText(countdownLbl, "Next Ad: " + Convert.ToString(adTimeTracker));
					}
				}
			}
		}

		/// <summary>
		/// Mirrors Fire_Ad but does not check the encoder's state. The first tick loads restartTime
		/// (20), and at 0 it recreates the ad timer. adTimeTracker was left at -1, so that timer
		/// reloads adTime on its first tick.
		/// </summary>
		private void Fire_Restart(Object sender){
			if(restartTracker == -1){
				restartTracker = restartTime;
			}else if(restartTracker == 0){
				this.SetText(countdownLbl, "Next Ad: " + Convert.ToString(adTime));
				restartTracker--;
				restartTimer.Dispose();
				restartTimer = null;
				adTimer = new System.Threading.Timer(new System.Threading.TimerCallback( this.Fire_Ad), encoder, 1000, 1000 );
			}else if(restartTracker >= 0){
				restartTracker--;
				this.SetText(countdownLbl, "Ad Playing: "+ Convert.ToString(restartTracker));
			}
			
		}

		/// <summary>
		/// Builds a new service proxy on each ten-second tick and reads the GUID again from the
		/// per-user registry every time.
		/// </summary>
		private void Fire_StatUpdate(Object sender){
			String GUID = Convert.ToString(Application.UserAppDataRegistry.GetValue("UserGuid"));
			Services.PubStats.PubStats stats = new Quarevan.Live.Services.PubStats.PubStats();
			this.SetText(currentViewersLbl, Convert.ToString(stats.GetCurrentUsers(GUID)));
			this.SetText(peakViewersLbl, Convert.ToString(stats.GetPeakUsers(GUID)));
			
		}

		// The timers call from the thread pool: the labels are set on the form's thread.
		private void SetText(Label label, String text)
		{
			// BeginInvoke posts without waiting, so the timer thread never blocks on the UI
			// thread.
			if(this.InvokeRequired){
				this.BeginInvoke(new Action<Label, String>(this.SetText), label, text);
			}else{
				label.Text = text;
			}
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			// The button text tells the state: "Start" asks for a description first, and
			// cancelling leaves the encoder untouched. Otherwise Encode runs its stop branch.
			if(this.Start.Text == "Start"){
				Description descript = new Quarevan.Live.Description();
				DialogResult result = descript.ShowDialog();

				if(result == DialogResult.OK){
					Encode();
				}
			}else{
				Encode();
			}
		}

		private void Encode()
		{
			// One method both starts and stops, chosen by the encoder's RunState.
			if(encoder.RunState != WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING){
				IWMEncSourceGroup group = Sources.SourceGroup(encoder);
				WMEncProfile2 profile = new WMEncProfile2();
				// The profile path comes from the registry, with default.prx relative to the
				// working directory as the fallback.
				profile.LoadFromFile(Convert.ToString(Application.UserAppDataRegistry.GetValue("Profile", "default.prx")));
				group.set_Profile(profile);
				encoder.DisplayInfo.Title = Convert.ToString(Application.UserAppDataRegistry.GetValue("Title"));
				encoder.DisplayInfo.Description = Convert.ToString(Application.UserAppDataRegistry.GetValue("Description"));
				IWMEncPushDistribution push = (IWMEncPushDistribution)encoder.Broadcast;
				push.ServerName = "live.quarevan.com";
				// The publishing point on the push server is named after the stored user name.
				push.PublishingPoint = Convert.ToString(Application.UserAppDataRegistry.GetValue("UserName"));
				WMEncDataView view = new WMEncDataView();
				// The postview attaches to video source 0 and renders into the panel's window
				// handle. It is set up before encoder.Start, and its view starts only afterward.
				int cookie = ((IWMEncVideoSource2)group.get_Source(WMENC_SOURCE_TYPE.WMENC_VIDEO, 0)).PostviewCollection.Add(view);
				view.SetViewProperties(cookie, (int)Panel_Postview.Handle);
				encoder.Start();
				view.StartView(cookie);
				this.Start.Text = "Stop";
				this.menuItem8.Text = "Stop Broadcast";
				this.groupBox1.Text = "Online";
				this.ViewBroadcast.Enabled = true;
				this.LaunchMap.Enabled = true;
				this.menuItem10.Enabled = true;
				this.menuItem9.Enabled = true;
				// The ad timer first fires after one second; the stats timer fires immediately.
				adTimer = new System.Threading.Timer(new System.Threading.TimerCallback( this.Fire_Ad ), encoder, 1000, 1000);
				statTimer = new System.Threading.Timer(new System.Threading.TimerCallback( this.Fire_StatUpdate ), null, 0, 10000);
			}else{
				encoder.Stop();
				// Any of the three may be null: restartTimer exists only during an ad, and adTimer
				// only outside one.
				foreach(System.Threading.Timer timer in new System.Threading.Timer[] {adTimer, restartTimer, statTimer}){
					if(timer != null){
						timer.Dispose();
					}
				}
				adTimer = null;
				restartTimer = null;
				statTimer = null;
				// Resetting both trackers to -1 makes the next start begin a fresh countdown.
				adTimeTracker = -1;
				restartTracker = -1;
				// Set directly, since this runs on the UI thread.
				countdownLbl.Text = "";
				this.Start.Text = "Start";
				this.menuItem8.Text = "Start Broadcast";
				this.groupBox1.Text = "Not online";
			}
		}

		/// <summary>
		/// Returns the page text unparsed; form1_Load reads it as milliseconds, e.g. "300000" gives
		/// an ad every 300 seconds.
		/// </summary>
		public String GetTime(){
			HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create("http://live.quarevan.com/time.htm");
			HttpWebResponse httpWebReponse = (HttpWebResponse)httpWebRequest.GetResponse();   
			String pageContent;
			using(Stream dataStream = httpWebReponse.GetResponseStream())
			using(StreamReader reader = new StreamReader(dataStream, Encoding.ASCII, false)){
				pageContent = reader.ReadToEnd();
			}
			httpWebReponse.Close();

			return pageContent;
		}
		public Boolean CheckVersion(){

			HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create("http://live.quarevan.com/version.htm");
			HttpWebResponse httpWebReponse = (HttpWebResponse)httpWebRequest.GetResponse();   
			String pageContent;
			using(Stream dataStream = httpWebReponse.GetResponseStream())
			using(StreamReader reader = new StreamReader(dataStream, Encoding.ASCII, false)){
				pageContent = reader.ReadToEnd();
			}
			httpWebReponse.Close();
			// The invariant culture makes "0.5" parse regardless of the machine's decimal
			// separator; "0.50" also equals 0.5.
			float version = Single.Parse(pageContent, System.Globalization.CultureInfo.InvariantCulture);
			return this.ver == version;
			
		}
		private void form1_Load(object sender, System.EventArgs e)
		{
			// Only WebException is caught here; the form closes when a server is unreachable.
			try{
				if(CheckVersion()){
					this.adTime = Convert.ToInt32(GetTime())/1000;
					this.restartTime = 20;
					encoder = new WMEncoderClass();
					encoder.OnAcquireCredentials += new _IWMEncoderEvents_OnAcquireCredentialsEventHandler(this.encoder_OnAcquireCredentials);
					mySources = new Sources();
					mySettings = new VideoSettings();
				}else{
					DialogResult check = MessageBox.Show("This application's version is out of date. Click 'Ok' to download the latest version");
					if(check == DialogResult.OK){
						System.Diagnostics.Process.Start("http://www.quarevan.com/live.aspx");
						this.Close();
					}
				}
			}catch(WebException ex){
				MessageBox.Show("The server can't be reached: " + ex.Message);
				this.Close();
			}
		}	

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Login frmLogin = new Quarevan.Live.Login();
			DialogResult result = frmLogin.ShowDialog();
			if(result == DialogResult.OK){
				// Enables broadcasting only when the login dialog returned OK and an Email value
				// exists in the per-user registry.
				if(Application.UserAppDataRegistry.GetValue("Email") != null){
					String email = Convert.ToString(Application.UserAppDataRegistry.GetValue("Email"));
					statusBar1.Text = "Logged in as: " + email;
					this.Login.Enabled = false;
					this.menuItem2.Enabled = false;
					this.Start.Enabled = true;
					this.menuItem8.Enabled = true;
				}
			}
				
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			mySources.ShowDialog(encoder);
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			mySettings.ShowDialog();
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			Services.User.User user = new Quarevan.Live.Services.User.User();
			Services.User.User1 valueUser = user.Authenticate(Application.UserAppDataRegistry.GetValue("Email").ToString(), Application.UserAppDataRegistry.GetValue("Password").ToString());
			
			Services.PublishingPoint.PublishingPoint pp = new Quarevan.Live.Services.PublishingPoint.PublishingPoint();
			pp.Restart(valueUser.Guid);

		}

		/// <summary>
		/// Answers the encoder's credential request from the push server with fixed values.
		/// </summary>
		private void encoder_OnAcquireCredentials(string bstrRealm, string bstrSite, ref object pvarUser, ref object pvarPassword, ref object plFlags)
		{
				pvarUser = "live_stream";
				pvarPassword = "<password>";
				plFlags = 1;
		}

		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://forums.quarevan.com/forumdisplay.php?f=33");
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			VideoSettings videoSettings = new Quarevan.Live.VideoSettings();
			DialogResult dialog = videoSettings.ShowDialog();
			// Accepting new quality settings closes the application; they apply on the next start.
			if(dialog == DialogResult.OK){
				MessageBox.Show("Application will now close. Restart the application to continue.");
				this.Close();
			}
		}

		private void Live_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Deletes the user's publishing point on exit; a WebException is swallowed and closing
			// is never cancelled.
			if(Application.UserAppDataRegistry.GetValue("UserGuid") != null){
				String guid = Convert.ToString(Application.UserAppDataRegistry.GetValue("UserGuid"));
				Services.PublishingPoint.PublishingPoint pp = new Quarevan.Live.Services.PublishingPoint.PublishingPoint();
				try{
					pp.Delete(guid);
				}catch(WebException){
					// the program closes all the same
				}
			}
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			if(Application.UserAppDataRegistry.GetValue("UserName") != null){
				String username = Convert.ToString(Application.UserAppDataRegistry.GetValue("UserName"));
				// The user name is appended to the map URL as-is.
				System.Diagnostics.Process.Start("http://live.quarevan.com/map.aspx?u=" + username);
			}
		}

		private void menuItem10_Click_1(object sender, System.EventArgs e)
		{
			if(Application.UserAppDataRegistry.GetValue("UserName") != null){
				String username = Convert.ToString(Application.UserAppDataRegistry.GetValue("UserName"));
				System.Diagnostics.Process.Start("http://www.quarevan.com/live/" + username + ".htm");
			}
		
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The buttons forward to the menu handlers with null arguments, which those handlers
			// do not read.
			this.menuItem2_Click(null, null);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.menuItem8_Click(null, null);
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			this.menuItem10_Click_1(null, null);
		}

		private void button4_Click(object sender, System.EventArgs e)
		{
			this.menuItem9_Click(null, null);
		
		}

	}
}
