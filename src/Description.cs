/*
 * Dialog that collects a title and description and, on OK, writes both under the per-user
 * application registry key before the button's DialogResult closes the form; Cancel stores
 * nothing.
 */
using System;
using System.Windows.Forms;

namespace Quarevan.Live
{
	/// <summary>
	/// Asks for the broadcast's title and description and keeps them in the registry.
	/// </summary>
	public class Description : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox TitleBox;
		private System.Windows.Forms.TextBox DescriptionBox;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public Description()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.TitleBox = new System.Windows.Forms.TextBox();
			this.DescriptionBox = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.Text = "Title";
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.Text = "Description";
			this.TitleBox.Location = new System.Drawing.Point(88, 16);
			this.TitleBox.Name = "TitleBox";
			this.TitleBox.Size = new System.Drawing.Size(232, 20);
			this.DescriptionBox.Location = new System.Drawing.Point(88, 48);
			this.DescriptionBox.Multiline = true;
			this.DescriptionBox.Name = "DescriptionBox";
			this.DescriptionBox.Size = new System.Drawing.Size(232, 72);
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(160, 136);
			this.OK.Name = "OK";
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(245, 136);
			this.Cancel.Name = "Cancel";
			this.Cancel.Text = "Cancel";
			this.ClientSize = new System.Drawing.Size(336, 173);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.label1, this.label2, this.TitleBox, this.DescriptionBox, this.OK, this.Cancel});
			this.Text = "Broadcast Description";
		}

		/// <summary>
		/// Empty boxes still overwrite earlier values with empty strings.
		/// </summary>
		private void OK_Click(object sender, System.EventArgs e)
		{
			Application.UserAppDataRegistry.SetValue("Title", this.TitleBox.Text);
			Application.UserAppDataRegistry.SetValue("Description", this.DescriptionBox.Text);
		}
	}
}
