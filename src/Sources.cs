/*
 * Lists the encoder's audio and video capture devices in two drop-downs. On OK, it points the
 * first audio source and the first video source of the encoder's source group at the chosen names.
 * SourceGroup is also called on its own: it returns the existing first group, or builds one from
 * the first device of each kind. ShowDialog calls it, so a group exists before its sources are
 * set.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using WMEncoderLib;

namespace Quarevan.Live
{
	/// <summary>
	/// Audio/Video: picks the capture devices that the encoder's source group reads.
	/// </summary>
	public class Sources : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox Audio;
		private System.Windows.Forms.ComboBox Video;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public Sources()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Audio = new System.Windows.Forms.ComboBox();
			this.Video = new System.Windows.Forms.ComboBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.Text = "Audio";
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.Text = "Video";
			this.Audio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Audio.Location = new System.Drawing.Point(64, 16);
			this.Audio.Name = "Audio";
			this.Audio.Size = new System.Drawing.Size(200, 21);
			this.Video.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Video.Location = new System.Drawing.Point(64, 48);
			this.Video.Name = "Video";
			this.Video.Size = new System.Drawing.Size(200, 21);
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(104, 88);
			this.OK.Name = "OK";
			this.OK.Text = "OK";
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(189, 88);
			this.Cancel.Name = "Cancel";
			this.Cancel.Text = "Cancel";
			this.ClientSize = new System.Drawing.Size(280, 125);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.label1, this.label2, this.Audio, this.Video, this.OK, this.Cancel});
			this.Text = "Audio/Video";
		}

		public DialogResult ShowDialog(WMEncoder encoder)
		{
			this.Audio.DataSource = Devices(encoder, WMENC_SOURCE_TYPE.WMENC_AUDIO);
			this.Video.DataSource = Devices(encoder, WMENC_SOURCE_TYPE.WMENC_VIDEO);
			DialogResult result = this.ShowDialog();
			if(result == DialogResult.OK){
				IWMEncSourceGroup group = SourceGroup(encoder);
				group.get_Source(WMENC_SOURCE_TYPE.WMENC_AUDIO, 0).SetInput(this.Audio.Text, "Device", "");
				group.get_Source(WMENC_SOURCE_TYPE.WMENC_VIDEO, 0).SetInput(this.Video.Text, "Device", "");
			}
			return result;
		}

		private static ArrayList Devices(WMEncoder encoder, WMENC_SOURCE_TYPE type)
		{
			ArrayList devices = new ArrayList();
			IWMEncSourcePluginInfoManager plugins = encoder.SourcePluginInfoManager;
			for(short i = 0; i < plugins.Count; i++){
				IWMEncPluginInfo plugin = plugins.Item(i);
				// Only device-scheme plugins that report resources and match the requested media
				// type are enumerated; each of their items is a device name string, which is what
				// the combo boxes show and SetInput takes.
				if(plugin.SchemeType == "DEVICE" && plugin.Resources && plugin.MediaType == type){
					for(short j = 0; j < plugin.Count; j++){
						devices.Add(plugin.Item(j));
					}
				}
			}
			return devices;
		}

		/// <summary>
		/// The encoder's source group, made with the first audio and video devices when it is missing.
		/// </summary>
		public static IWMEncSourceGroup SourceGroup(WMEncoder encoder)
		{
			IWMEncSourceGroupCollection groups = encoder.SourceGroupCollection;
			if(groups.Count > 0){
				return groups.Item(0);
			}
			IWMEncSourceGroup group = groups.Add("Live");
			// Needs at least one device of each type; with an empty list the read of index 0
			// throws.
			group.AddSource(WMENC_SOURCE_TYPE.WMENC_AUDIO).SetInput((String)Devices(encoder, WMENC_SOURCE_TYPE.WMENC_AUDIO)[0], "Device", "");
			group.AddSource(WMENC_SOURCE_TYPE.WMENC_VIDEO).SetInput((String)Devices(encoder, WMENC_SOURCE_TYPE.WMENC_VIDEO)[0], "Device", "");
			return group;
		}
	}
}
