/*
 * Options dialog for one conversation's phone number: the caller sets phoneNumber, then the
 * buttons delete that number's conversations, delete every conversation through the Conversations
 * table adapter, dial the number, or cancel, and each of them closes the form. Resize events go to
 * HandleWindowSize, which switches between two fixed layouts keyed on the primary screen height
 * and skips the very first resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElizaMobile
{
	public class frmMessageOptions : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button btnClearConversation;
		private System.Windows.Forms.Button btnClearAllConversations;
		private System.Windows.Forms.Button btnCallSender;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Starts empty and is replaced only through the phoneNumber setter; an unset number has
		/// length 0, so Call Sender reports it as invalid.
		/// </summary>
		private string _phoneNumber = string.Empty;
		/// <summary>
		/// Lets HandleWindowSize ignore the first Resize event and act on every later one.
		/// </summary>
		private bool _firstLoad = true;


		public frmMessageOptions()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Write-only; set it before the dialog is shown, since the clear-conversation and call
		/// handlers read _phoneNumber.
		/// </summary>
		public string phoneNumber
		{
			set { _phoneNumber = value; }
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.btnClearConversation = new System.Windows.Forms.Button();
			this.btnClearAllConversations = new System.Windows.Forms.Button();
			this.btnCallSender = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnClearConversation
			// 
			this.btnClearConversation.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnClearConversation.Location = new System.Drawing.Point(23, 26);
			this.btnClearConversation.Name = "btnClearConversation";
			this.btnClearConversation.Size = new System.Drawing.Size(194, 53);
			this.btnClearConversation.TabIndex = 0;
			this.btnClearConversation.Text = "Clear Conversation";
			this.btnClearConversation.Click += new System.EventHandler(this.btnClearConversation_Click);
			// 
			// btnClearAllConversations
			// 
			this.btnClearAllConversations.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClearAllConversations.Location = new System.Drawing.Point(23, 85);
			this.btnClearAllConversations.Name = "btnClearAllConversations";
			this.btnClearAllConversations.Size = new System.Drawing.Size(194, 53);
			this.btnClearAllConversations.TabIndex = 1;
			this.btnClearAllConversations.Text = "Clear ALL Conversations";
			this.btnClearAllConversations.Click += new System.EventHandler(this.btnClearAllConversations_Click);
			// 
			// btnCallSender
			// 
			this.btnCallSender.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCallSender.Location = new System.Drawing.Point(23, 146);
			this.btnCallSender.Name = "btnCallSender";
			this.btnCallSender.Size = new System.Drawing.Size(194, 53);
			this.btnCallSender.TabIndex = 2;
			this.btnCallSender.Text = "Call Sender";
			this.btnCallSender.Click += new System.EventHandler(this.btnCallSender_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnCancel.Location = new System.Drawing.Point(23, 205);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(194, 53);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmMessageOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.DarkGray;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnCallSender);
			this.Controls.Add(this.btnClearAllConversations);
			this.Controls.Add(this.btnClearConversation);
			this.MinimizeBox = false;
			this.Name = "frmMessageOptions";
			this.Text = "Mobliza™";
			this.Resize += new System.EventHandler(this.frmMessageOptions_Resize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Sets absolute positions by screen height. At 480 the four 274x40 buttons are stacked 46
		/// pixels apart from y=14 in a 320x214 client area. At 640 the 194x53 buttons repeat
		/// InitializeComponent's layout in a 240x294 client area. Any other height leaves the
		/// layout untouched.
		/// </summary>
		private void HandleWindowSize()
		{
			if (!_firstLoad)
			{
				Rectangle r = Screen.PrimaryScreen.Bounds;

				switch (r.Height)
				{
					case 480:
						this.SuspendLayout();

						btnClearConversation.Location = new Point(23, 14);
						btnClearConversation.Size = new Size(274, 40);

						btnClearAllConversations.Location = new Point(23, 60);
						btnClearAllConversations.Size = new Size(274, 40);

						btnCallSender.Location = new Point(23, 106);
						btnCallSender.Size = new Size(274, 40);
	
						btnCancel.Location = new Point(23, 152);
						btnCancel.Size = new Size(274, 40);

						this.AutoScaleDimensions = new SizeF(96, 96);
						this.AutoScaleMode = AutoScaleMode.Dpi;
						this.AutoScroll = true;
						this.ClientSize = new Size(320, 214);
						this.ResumeLayout(false);
						break;

					case 640:
						this.SuspendLayout();

						btnClearConversation.Location = new Point(23, 26);
						btnClearConversation.Size = new Size(194, 53);

						btnClearAllConversations.Location = new Point(23, 85);
						btnClearAllConversations.Size = new Size(194, 53);

						btnCallSender.Location = new Point(23, 146);
						btnCallSender.Size = new Size(194, 53);

						btnCancel.Location = new Point(23, 205);
						btnCancel.Size = new Size(194, 53);

						this.AutoScaleDimensions = new SizeF(96, 96);
						this.AutoScaleMode = AutoScaleMode.Dpi;
						this.AutoScroll = true;
						this.ClientSize = new Size(240, 294);
						this.ResumeLayout(false);
						break;

				}
			}
			else
				_firstLoad = false;
		}


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnCallSender_Click(object sender, System.EventArgs e)
		{
			// Only strings of 7 or 10 characters are dialed; the characters themselves are not
			// checked, so length is the only test.
			if (_phoneNumber.Length == 7 || _phoneNumber.Length == 10)
			{
				Microsoft.WindowsMobile.Telephony.Phone p = new Microsoft.WindowsMobile.Telephony.Phone();
				p.Talk(_phoneNumber);
				p = null;
			}
			else
				MessageBox.Show("The number appears invalid, sorry.", "Whoops", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

			// Closes whether or not a call was placed.
			this.Close();
	
		}

		private void btnClearAllConversations_Click(object sender, System.EventArgs e)
		{
			// A fresh adapter is created for each click and disposed right after the delete.
			ElizaMobile.MoblizzaDataSetTableAdapters.ConversationsTableAdapter ta = new ElizaMobile.MoblizzaDataSetTableAdapters.ConversationsTableAdapter();
			ta.DeleteAllConversations();
			ta.Dispose();
			ta = null;

			this.Close();
	
		}

		private void btnClearConversation_Click(object sender, System.EventArgs e)
		{
			ElizaMobile.MoblizzaDataSetTableAdapters.ConversationsTableAdapter ta = new ElizaMobile.MoblizzaDataSetTableAdapters.ConversationsTableAdapter();
			ta.DeleteConversationsForTelephoneNumber(_phoneNumber);
			ta.Dispose();
			ta = null;

			this.Close();
	
		}

		private void frmMessageOptions_Resize(object sender, System.EventArgs e)
		{
			HandleWindowSize();
		}


	}
}
