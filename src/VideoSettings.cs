/*
 * Radio-button dialog whose OK handler stores one of three profile file names under Profile in the
 * per-user registry key. High wins over Medium, and Low, checked when the form opens, is the
 * fallback.
 */
using System;
using System.Windows.Forms;

namespace Quarevan.Live
{
	/// <summary>
	/// Broadcast Quality: Low, Medium or High picks default.prx, default2.prx or default3.prx as the profile.
	/// </summary>
	public class VideoSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton Low;
		private System.Windows.Forms.RadioButton Medium;
		private System.Windows.Forms.RadioButton High;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public VideoSettings()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Low = new System.Windows.Forms.RadioButton();
			this.Medium = new System.Windows.Forms.RadioButton();
			this.High = new System.Windows.Forms.RadioButton();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.Low.Checked = true;
			this.Low.Location = new System.Drawing.Point(16, 16);
			this.Low.Name = "Low";
			this.Low.Text = "Low";
			this.Medium.Location = new System.Drawing.Point(16, 40);
			this.Medium.Name = "Medium";
			this.Medium.Text = "Medium";
			this.High.Location = new System.Drawing.Point(16, 64);
			this.High.Name = "High";
			this.High.Text = "High";
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(16, 104);
			this.OK.Name = "OK";
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(101, 104);
			this.Cancel.Name = "Cancel";
			this.Cancel.Text = "Cancel";
			this.ClientSize = new System.Drawing.Size(192, 141);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.Low, this.Medium, this.High, this.OK, this.Cancel});
			this.Text = "Broadcast Quality";
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			String profile = this.High.Checked ? "default3.prx" : this.Medium.Checked ? "default2.prx" : "default.prx";
			Application.UserAppDataRegistry.SetValue("Profile", profile);
		}
	}
}
