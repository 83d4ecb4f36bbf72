/*
 * Dialog that sends the typed email and password to the User web service and, only when a user
 * comes back, stores the email, the password, the returned GUID and the user name under the
 * per-user registry key, then closes with OK. A wrong login shows a message and keeps the dialog
 * open for another try or Cancel.
 */
using System;
using System.Windows.Forms;

namespace Quarevan.Live
{
	/// <summary>
	/// Asks for the email and password, checks them with the User service and keeps the user in the registry.
	/// </summary>
	public class Login : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox Email;
		private System.Windows.Forms.TextBox Password;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public Login()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Email = new System.Windows.Forms.TextBox();
			this.Password = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "Email";
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "Password";
			this.Email.Location = new System.Drawing.Point(80, 16);
			this.Email.Name = "Email";
			this.Email.Size = new System.Drawing.Size(176, 20);
			this.Password.Location = new System.Drawing.Point(80, 48);
			this.Password.Name = "Password";
			this.Password.PasswordChar = '*';
			this.Password.Size = new System.Drawing.Size(176, 20);
			this.OK.Location = new System.Drawing.Point(96, 88);
			this.OK.Name = "OK";
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(181, 88);
			this.Cancel.Name = "Cancel";
			this.Cancel.Text = "Cancel";
			this.ClientSize = new System.Drawing.Size(272, 125);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.label1, this.label2, this.Email, this.Password, this.OK, this.Cancel});
			this.Text = "Login";
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			Services.User.User user = new Quarevan.Live.Services.User.User();
			Services.User.User1 valueUser = user.Authenticate(this.Email.Text, this.Password.Text);
			if(valueUser == null){
				MessageBox.Show("The email or password is wrong.");
				return;
			}
			Application.UserAppDataRegistry.SetValue("Email", this.Email.Text);
			Application.UserAppDataRegistry.SetValue("Password", this.Password.Text);
			Application.UserAppDataRegistry.SetValue("UserGuid", valueUser.Guid);
			Application.UserAppDataRegistry.SetValue("UserName", valueUser.UserName);
			// The OK button has no DialogResult of its own, so setting it here is what closes the
			// dialog, and only after success.
			this.DialogResult = DialogResult.OK;
		}
	}
}
