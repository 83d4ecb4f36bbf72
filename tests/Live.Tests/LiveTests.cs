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
		static StringWriter output;
		static string message;

		static object Get(object target, string name) { return target.GetType().GetField(name, Members).GetValue(target); }
		static void Set(object target, string name, object value) { target.GetType().GetField(name, Members).SetValue(target, value); }
		static void Call(object target, string name, params object[] args) { target.GetType().GetMethod(name, Members).Invoke(target, args); }
		static Control Control(Live live, string name) { return (Control)Get(live, name); }

		// The form as Live() makes it, less the profile check, then loaded as Application.Run loads it.
		static Live Build()
		{
			foreach(string name in Application.UserAppDataRegistry.GetValueNames()){
				Application.UserAppDataRegistry.DeleteValue(name);
			}
			Console.SetOut(output = new StringWriter());
			Live live = (Live)FormatterServices.GetUninitializedObject(typeof(Live));
			typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(live, null);
			Set(live, "ver", 0.5F);
			Set(live, "adTimeTracker", -1);
			Set(live, "restartTracker", -1);
			Call(live, "InitializeComponent");
			Call(live, "form1_Load", null, EventArgs.Empty);
			return live;
		}

		// Runs the handler and answers the dialogs it opens, in order, from a timer as a user would.
		static void Answer(Live live, string handler, params Func<Form, Action>[] steps)
		{
			int next = 0;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				for(int i = Application.OpenForms.Count - 1; i >= 0 && next < steps.Length; i--){
					Action act = Application.OpenForms[i].Visible ? steps[next](Application.OpenForms[i]) : null;
					if(act != null){
						next++;
						act();
						break;
					}
				}
			};
			timer.Start();
			try{
				Call(live, handler, null, EventArgs.Empty);
			}finally{
				timer.Dispose();
			}
			Assert.Equal(steps.Length, next);
		}

		// A dialog step: sets "Name=text" fields or checks a named radio button, then clicks the button.
		static Func<Form, Action> Click(string button, params string[] fields)
		{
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

		static int Counts(Live live)
		{
			Call(live, "Fire_StatUpdate", (object)null);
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
			Assert.Equal("CBF43926", crc.ReadCrc.ToString("X8"));
		}

		[Fact]
		public void LoadReadsTheAdTimeAndMakesTheEncoder()
		{
			Live live = Build();
			Assert.Equal(3, Get(live, "adTime"));
			Assert.IsType<WMEncoderClass>(Get(live, "encoder"));
		}
	}
}
