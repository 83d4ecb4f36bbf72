// Stand-in for Windows Media Encoder 9's COM interop, which neither exists nor runs here: the interop's
// names for what the program calls. A fixed list of capture devices; it encodes nothing and shows no
// postview. Start, each script and Stop print one line.
using System;
using System.Collections;
using System.Xml;

namespace WMEncoderLib
{
	public enum WMENC_ENCODER_STATE { WMENC_ENCODER_RUNNING = 2, WMENC_ENCODER_STOPPED = 5 }
	public enum WMENC_SOURCE_TYPE { WMENC_AUDIO = 1, WMENC_VIDEO = 2 }
	public delegate void _IWMEncoderEvents_OnAcquireCredentialsEventHandler(string bstrRealm, string bstrSite, ref object pvarUser, ref object pvarPassword, ref object plFlags);

	public interface WMEncoder
	{
		WMENC_ENCODER_STATE RunState { get; }
		IWMEncSourceGroupCollection SourceGroupCollection { get; }
		IWMEncSourcePluginInfoManager SourcePluginInfoManager { get; }
		IWMEncBroadcast Broadcast { get; }
		IWMEncDisplayInfo DisplayInfo { get; }
		event _IWMEncoderEvents_OnAcquireCredentialsEventHandler OnAcquireCredentials;
		void Start();
		void Stop();
		void SendScript(short iStreamNum, string bstrType, string bstrData);
	}
	public interface IWMEncSourceGroupCollection { int Count { get; } IWMEncSourceGroup Add(string bstrName); IWMEncSourceGroup Item(object var); }
	/// <summary>
	/// get_Source ignores iIndex, and AddSource replaces the one slot per type, unlike the encoder,
	/// which keeps several sources of a type in a group and picks them by index.
	/// </summary>
	public interface IWMEncSourceGroup { IWMEncSource AddSource(WMENC_SOURCE_TYPE enumSrcType); IWMEncSource get_Source(WMENC_SOURCE_TYPE enumSrcType, short iIndex); void set_Profile(object pProfile); }
	public interface IWMEncSource { void SetInput(string bstrInput, string bstrScheme, string bstrInitData); }
	public interface IWMEncVideoSource2 : IWMEncSource { IWMEncDataViewCollection PostviewCollection { get; } }
	public interface IWMEncDataViewCollection { int Add(object pUnkDataView); }
	public interface IWMEncSourcePluginInfoManager { int Count { get; } IWMEncPluginInfo Item(short iIndex); }
	public interface IWMEncPluginInfo { string SchemeType { get; } bool Resources { get; } WMENC_SOURCE_TYPE MediaType { get; } int Count { get; } string Item(short iIndex); }
	public interface IWMEncBroadcast { }
	public interface IWMEncPushDistribution { string ServerName { get; set; } string PublishingPoint { get; set; } }
	public interface IWMEncDisplayInfo { string Title { get; set; } string Description { get; set; } }

	public class WMEncoderClass : WMEncoder, IWMEncSourceGroupCollection, IWMEncSourcePluginInfoManager, IWMEncBroadcast, IWMEncPushDistribution, IWMEncDisplayInfo
	{
		private ArrayList groups = new ArrayList();
		private PluginInfo[] plugins = { new PluginInfo(WMENC_SOURCE_TYPE.WMENC_AUDIO, "Line In", "Microphone"), new PluginInfo(WMENC_SOURCE_TYPE.WMENC_VIDEO, "USB Camera", "Capture Card") };
		public WMENC_ENCODER_STATE RunState { get; private set; } = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
		public IWMEncSourceGroupCollection SourceGroupCollection { get { return this; } }
		public IWMEncSourcePluginInfoManager SourcePluginInfoManager { get { return this; } }
		public IWMEncBroadcast Broadcast { get { return this; } }
		public IWMEncDisplayInfo DisplayInfo { get { return this; } }
		public string ServerName { get; set; }
		public string PublishingPoint { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public event _IWMEncoderEvents_OnAcquireCredentialsEventHandler OnAcquireCredentials;

		int IWMEncSourceGroupCollection.Count { get { return groups.Count; } }
		/// <summary>
		/// The name is ignored here, while the encoder gives the new group that name.
		/// </summary>
		public IWMEncSourceGroup Add(string bstrName) { SourceGroup group = new SourceGroup(); groups.Add(group); return group; }
		/// <summary>
		/// Only a numeric index works here; the encoder also looks a group up by its name.
		/// </summary>
		public IWMEncSourceGroup Item(object var) { return (IWMEncSourceGroup)groups[Convert.ToInt32(var)]; }
		int IWMEncSourcePluginInfoManager.Count { get { return plugins.Length; } }
		public IWMEncPluginInfo Item(short iIndex) { return plugins[iIndex]; }

		public void Start()
		{
			object user = null, password = null, flags = null;
			if(!string.IsNullOrEmpty(ServerName) && OnAcquireCredentials != null){
				OnAcquireCredentials("", ServerName, ref user, ref password, ref flags);
			}
			SourceGroup group = (SourceGroup)groups[0];
			RunState = WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING;
			Console.WriteLine("encoder: start profile={0} audio={1} video={2} title={3} description={4} push={5}/{6} user={7}", group.Profile.Name, group.Sources[0].Input, group.Sources[1].Input, Title, Description, ServerName, PublishingPoint, user);
		}
		public void Stop()
		{
			RunState = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
			Console.WriteLine("encoder: stop");
		}
		public void SendScript(short iStreamNum, string bstrType, string bstrData)
		{
			Console.WriteLine("encoder: script {0} {1} {2}", iStreamNum, bstrType, bstrData);
		}
	}

	class SourceGroup : IWMEncSourceGroup
	{
		public Source[] Sources = new Source[2];
		public WMEncProfile2 Profile;
		public IWMEncSource AddSource(WMENC_SOURCE_TYPE enumSrcType) { return Sources[(int)enumSrcType - 1] = new Source(); }
		public IWMEncSource get_Source(WMENC_SOURCE_TYPE enumSrcType, short iIndex) { return Sources[(int)enumSrcType - 1]; }
		public void set_Profile(object pProfile) { Profile = (WMEncProfile2)pProfile; }
	}

	class Source : IWMEncVideoSource2, IWMEncDataViewCollection
	{
		public string Input;
		public void SetInput(string bstrInput, string bstrScheme, string bstrInitData) { Input = bstrInput; }
		public IWMEncDataViewCollection PostviewCollection { get { return this; } }
		public int Add(object pUnkDataView) { return 0; }
	}

	class PluginInfo : IWMEncPluginInfo
	{
		private string[] devices;
		public PluginInfo(WMENC_SOURCE_TYPE type, params string[] devices) { MediaType = type; this.devices = devices; }
		public string SchemeType { get { return "DEVICE"; } }
		public bool Resources { get { return true; } }
		public WMENC_SOURCE_TYPE MediaType { get; private set; }
		public int Count { get { return devices.Length; } }
		public string Item(short iIndex) { return devices[iIndex]; }
	}

	public class WMEncDataView
	{
		public void SetViewProperties(int lStreamCookie, int hWnd) { }
		public void StartView(int lStreamCookie) { }
	}

	public class WMEncProfile2
	{
		public string Name { get; private set; }
		public void LoadFromFile(string bstrFileName)
		{
			XmlDocument profile = new XmlDocument();
			profile.Load(bstrFileName);
			Name = profile.DocumentElement.GetAttribute("name");
		}
	}
}
