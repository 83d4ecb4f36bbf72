/*
 * Drives the Live form through reflection: it builds the form, calls its private handlers and
 * answers the modal dialogs they open from a WinForms timer. It then checks the form's controls,
 * the per-user registry values and the lines the stub encoder writes to the captured console. The
 * tests share static state (output, message and the registry), so they run one at a time.
 * CrcStream is checked against the standard CRC-32 check value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using WMEncoderLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quarevan.Live.Tests
{
	// Run against stubs/server.py as the HTTP proxy (README). Each test begins behind Live()'s profile check.
	public class LiveTests
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Holds the console text of the most recent Build; each Build replaces it.
		/// </summary>
		static StringWriter output;
		/// <summary>
		/// Text of the last message box that the Message step closed.
		/// </summary>
		static string message;

		static object Get(object target, string name) { return target.GetType().GetField(name, Members).GetValue(target); }
		static void Set(object target, string name, object value) { target.GetType().GetField(name, Members).SetValue(target, value); }
		static void Call(object target, string name, params object[] args) { target.GetType().GetMethod(name, Members).Invoke(target, args); }
		static Control Control(Live live, string name) { return (Control)Get(live, name); }

		// The form as Live() makes it, less the profile check, then loaded as Application.Run loads it.
		static Live Build(params Func<Form, Action>[] steps)
		{
			Console.SetOut(output = new StringWriter());
			// A raw object skips Live's constructor and field initializers, so the Form base
			// constructor is run on it by hand and the fields the form needs are set explicitly.
			Live live = (Live)FormatterServices.GetUninitializedObject(typeof(Live));
			typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(live, null);
			Set(live, "ver", 0.5F);
			Set(live, "adTimeTracker", -1);
			Set(live, "restartTracker", -1);
			Call(live, "InitializeComponent");
			// Reading Handle creates the window handle, as showing the form would; Invoke and
			// BeginInvoke on the form need one.
			live.Handle.ToString();
			Answer(live, "form1_Load", steps);
			return live;
		}

		// Runs the handler and answers the dialogs it opens, in order, from a timer as a user would
		// (each answer posted, as Mono does not tick a timer again while its Tick runs).
		static void Answer(Live live, string handler, params Func<Form, Action>[] steps)
		{
			// Index into steps of the next unanswered dialog; the final assert requires that every
			// step was used.
			int next = 0;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				// Open forms are tried from newest to oldest, so the topmost dialog comes first,
				// and at most one step is answered per tick; a step that returns null does not
				// match that form.
				for(int i = Application.OpenForms.Count - 1; i >= 0 && next < steps.Length; i--){
					Form form = Application.OpenForms[i];
					Action act = form.Visible ? steps[next](form) : null;
					if(act != null){
						next++;
						// Posting the action lets this Tick return before the click runs, since
						// the click may close one modal loop or open another.
						form.BeginInvoke(act);
						break;
					}
				}
			};
			timer.Start();
			try{
				// Handlers take (sender, e). The call blocks while each modal dialog runs its own
				// message loop, and the timer keeps ticking inside that loop.
				Call(live, handler, null, EventArgs.Empty);
			}finally{
				timer.Dispose();
			}
			Assert.Equal(steps.Length, next);
		}

		// A dialog step: sets "Name=text" fields or checks a named radio button, then clicks the button.
		static Func<Form, Action> Click(string button, params string[] fields)
		{
			// A dialog is recognized by having a control with the button's name. Fields are
			// "Name=text", or a bare radio button name that gets checked; e.g. "Video=Capture
			// Card" sets that combo's Text.
			return form => form.Controls.Find(button, true).Length == 0 ? null : (Action)delegate {
				foreach(string field in fields){
					string[] pair = field.Split('=');
					Control control = form.Controls.Find(pair[0], true)[0];
					if(control is RadioButton){
						((RadioButton)control).Checked = true;
					}else{
						control.Text = pair[1];
					}
				}
				((Button)form.Controls.Find(button, true)[0]).PerformClick();
			};
		}

		/// <summary>
		/// Matches the message box form by its type name and reads its text from the private
		/// msgbox_text field.
		/// </summary>
		static Func<Form, Action> Message = form => form.GetType().Name != "MessageBoxForm" ? null : (Action)delegate {
			message = (string)form.GetType().GetField("msgbox_text", Members).GetValue(form);
			form.Close();
		};

		static Live LoggedIn()
		{
			Live live = Build();
			Answer(live, "menuItem2_Click", Click("OK", "Email=anna@example.com", "Password=secret"));
			return live;
		}

		static void StartBroadcast(Live live)
		{
			Answer(live, "menuItem8_Click", Click("OK", "TitleBox=Evening news", "DescriptionBox=From the studio"));
		}

		// Fire_StatUpdate as statTimer calls it, from the thread pool.
		static int Counts(Live live)
		{
			int thread = 0;
			// Records which thread changed the label, to assert that the update from the thread
			// pool was marshalled back to the test's thread; DoEvents runs the posted update.
			Control(live, "currentViewersLbl").TextChanged += delegate { thread = System.Threading.Thread.CurrentThread.ManagedThreadId; };
			System.Threading.Tasks.Task.Run(() => Call(live, "Fire_StatUpdate", (object)null)).Wait();
			Application.DoEvents();
			Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, thread);
			// Packs both labels into one number as current*100+peak; e.g. 2 current and 2 peak
			// viewers give 202.
			return int.Parse(Control(live, "currentViewersLbl").Text) * 100 + int.Parse(Control(live, "peakViewersLbl").Text);
		}

		static void Visit(string user)
		{
			new WebClient().DownloadString("http://www.quarevan.com/live/" + user + ".htm");
		}

		[Fact]
		public void CrcStreamPassesReadsThroughAndKeepsTheirCrc32()
		{
			CrcStream crc = new CrcStream(new MemoryStream(Encoding.ASCII.GetBytes("123456789")));
			Assert.Equal("123456789", new StreamReader(crc).ReadToEnd());
			// CBF43926 is the standard CRC-32 check value for the ASCII string 123456789.
			Assert.Equal("CBF43926", crc.ReadCrc.ToString("X8"));
		}

		[Fact]
		public void LoginChecksTheUserWithTheServer()
		{
			foreach(string name in new string[] {"Email", "UserGuid", "UserName"}){
				// Clears earlier logins so the failed attempt can be shown to store nothing.
				Application.UserAppDataRegistry.DeleteValue(name, false);
			}
			Live live = Build();
			// The wrong password brings up the message box, and Cancel then closes the login
			// dialog that stayed open.
			Answer(live, "menuItem2_Click", Click("OK", "Email=anna@example.com", "Password=wrong"), Message, Click("Cancel"));
			Assert.Equal("The email or password is wrong.", message);
			Assert.True(Control(live, "Login").Enabled);
			Assert.False(Control(live, "Start").Enabled);
			Assert.Null(Application.UserAppDataRegistry.GetValue("Email"));
			Answer(live, "menuItem2_Click", Click("OK", "Email=anna@example.com", "Password=secret"));
			Assert.Equal("Logged in as: anna@example.com", Control(live, "statusBar1").Text);
			Assert.False(Control(live, "Login").Enabled);
			Assert.True(Control(live, "Start").Enabled);
			Assert.Equal("anna", Application.UserAppDataRegistry.GetValue("UserName"));
			Assert.Equal("6b860a36-870a-5d61-9002-e4c7e4951e75", Application.UserAppDataRegistry.GetValue("UserGuid"));
		}

		[Fact]
		public void StartAndStopBroadcast()
		{
			Application.UserAppDataRegistry.DeleteValue("Profile", false);
			Live live = LoggedIn();
			Answer(live, "menuItem8_Click", Click("Cancel"));
			Assert.Equal("Start", Control(live, "Start").Text);
			StartBroadcast(live);
			// Profile was deleted above, so the Low profile is expected; the push target prints as
			// server/publishing point, and the user comes from the credentials handler.
			Assert.Contains("encoder: start profile=Low audio=Line In video=USB Camera title=Evening news description=From the studio push=live.quarevan.com/anna user=live_stream", output.ToString());
			Assert.Equal("Stop", Control(live, "Start").Text);
			Assert.Equal("Online", Control(live, "groupBox1").Text);
			Assert.True(Control(live, "ViewBroadcast").Enabled && Control(live, "LaunchMap").Enabled);
			Call(live, "menuItem8_Click", null, EventArgs.Empty);
			Assert.EndsWith("encoder: stop\n", output.ToString());
			Assert.Equal("Start", Control(live, "Start").Text);
			Assert.Equal("Not online", Control(live, "groupBox1").Text);
		}

		[Fact]
		public void AdBreakCountsDownAndPlaysWhileLive()
		{
			Live live = LoggedIn();
			WMEncoder encoder = (WMEncoder)Get(live, "encoder");
			Call(live, "Fire_Ad", encoder);
			StartBroadcast(live);
			((System.Threading.Timer)Get(live, "adTimer")).Change(-1, -1);
			// adTimer was just stopped, so only these manual calls advance the countdown.
			Call(live, "Fire_Ad", encoder);
			Call(live, "Fire_Ad", encoder);
			Assert.Equal("Next Ad: 2", Control(live, "countdownLbl").Text);
			Assert.DoesNotContain("encoder: script", output.ToString());
			// Three more ticks are expected to reach the break: an EVENT and then an OPENEVENT
			// script on stream 0, and the label switching to the ad's own countdown.
			Call(live, "Fire_Ad", encoder);
			Call(live, "Fire_Ad", encoder);
			Call(live, "Fire_Ad", encoder);
			Assert.Contains("encoder: script 0 EVENT AdBreak1\nencoder: script 0 OPENEVENT AdBreak1\n", output.ToString());
			Assert.Equal("Ad Playing: 20", Control(live, "countdownLbl").Text);
			((System.Threading.Timer)Get(live, "restartTimer")).Change(-1, -1);
			System.Threading.Thread.Sleep(200);
			Set(live, "restartTracker", 0);
			Call(live, "Fire_Restart", encoder);
			Assert.Equal("Next Ad: 3", Control(live, "countdownLbl").Text);
			Assert.NotNull(Get(live, "adTimer"));
			Call(live, "menuItem8_Click", null, EventArgs.Empty);
		}

		[Fact]
		public void ViewerCountsComeFromTheServer()
		{
			Live live = LoggedIn();
			// Starts from a deleted publishing point so that only the two visits below are
			// counted.
			new Services.PublishingPoint.PublishingPoint().Delete("6b860a36-870a-5d61-9002-e4c7e4951e75");
			Visit("anna");
			Visit("anna");
			Assert.Equal(202, Counts(live));
			// After this handler the current count is expected to drop to 0 while the peak stays
			// at 2.
			Call(live, "menuItem10_Click", null, EventArgs.Empty);
			Assert.Equal(2, Counts(live));
		}

		[Fact]
		public void BroadcastQualityPicksTheProfile()
		{
			Live live = LoggedIn();
			// Choosing a quality is expected to show a message and dispose the form, so a fresh
			// form is built to see the saved profile used.
			Answer(live, "menuItem3_Click", Click("OK", "High"), Message);
			Assert.Equal("default3.prx", Application.UserAppDataRegistry.GetValue("Profile"));
			Assert.True(live.IsDisposed);
			live = LoggedIn();
			StartBroadcast(live);
			Assert.Contains("encoder: start profile=High ", output.ToString());
			Call(live, "menuItem8_Click", null, EventArgs.Empty);
		}

		[Fact]
		public void AudioVideoPicksTheDevices()
		{
			Live live = LoggedIn();
			Answer(live, "menuItem5_Click", Click("OK", "Video=Capture Card"));
			StartBroadcast(live);
			Assert.Contains(" audio=Line In video=Capture Card ", output.ToString());
			Call(live, "menuItem8_Click", null, EventArgs.Empty);
		}

		[Fact]
		public void ClosingDeletesThePublishingPoint()
		{
			Live live = LoggedIn();
			Visit("anna");
			// Closing is expected to delete the user's publishing point on the server, which
			// Counts then sees as zero viewers.
			Call(live, "Live_Closing", null, new CancelEventArgs());
			Assert.Equal(0, Counts(live));
		}

		[Fact]
		public void LoadReadsTheAdTimeAndMakesTheEncoder()
		{
			Live live = LoggedIn();
			Assert.Equal(3, Get(live, "adTime"));
			Assert.IsType<WMEncoderClass>(Get(live, "encoder"));
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			// Every web request goes through a local proxy that the test expects to be
			// unreachable, to reach the load handler's error path; the default proxy is restored
			// even if Build throws.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
			try{
				live = Build(Message);
			}finally{
				WebRequest.DefaultWebProxy = proxy;
			}
			Assert.StartsWith("The server can't be reached: ", message);
			Assert.True(live.IsDisposed);
		}
	}
}
