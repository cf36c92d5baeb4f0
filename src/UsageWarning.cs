/*
 * Usage warning form: a stretched background image with a warning label loaded from resources and
 * an OK button that closes the form. The button gets focus on load. Each Resize after the first
 * repositions the three controls for a primary screen 480 or 640 pixels high.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ElizaMobile
{
	public class UsageWarning : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.PictureBox picUsageWarning;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblWarning;

		/// <summary>
		/// Consumed by the first Resize, so only later resizes apply a layout.
		/// </summary>
		private bool _firstLoad = true;

		public UsageWarning()
		{
			InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsageWarning));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnOK = new System.Windows.Forms.Button();
            this.picUsageWarning = new System.Windows.Forms.PictureBox();
            this.lblWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Gainsboro;
            this.btnOK.Location = new System.Drawing.Point(18, 244);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(205, 42);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK. I get it.";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // picUsageWarning
            // 
            this.picUsageWarning.Image = ((System.Drawing.Image)(resources.GetObject("picUsageWarning.Image")));
            this.picUsageWarning.Location = new System.Drawing.Point(0, 0);
            this.picUsageWarning.Name = "picUsageWarning";
            this.picUsageWarning.Size = new System.Drawing.Size(239, 294);
            this.picUsageWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // lblWarning
            // 
            this.lblWarning.Font = new System.Drawing.Font("Tahoma", 9.5F, System.Drawing.FontStyle.Regular);
            this.lblWarning.Location = new System.Drawing.Point(18, 103);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(204, 138);
            this.lblWarning.Text = resources.GetString("lblWarning.Text");
            this.lblWarning.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // UsageWarning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.picUsageWarning);
            this.Name = "UsageWarning";
            this.Text = "Mobliza™";
            this.Load += new System.EventHandler(this.UsageWarning_Load);
            this.Resize += new System.EventHandler(this.UsageWarning_Resize);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// At height 480 the picture fills 337x214 in a 350x214 client area, with the label at
		/// (20,76) and the button at (73,160). At 640 the positions and sizes repeat
		/// InitializeComponent's. Other heights change nothing.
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
						btnOK.Location = new Point(73, 160);
						btnOK.Size = new Size(205, 42);
						picUsageWarning.Location = new Point(0, 0);
						picUsageWarning.Size = new Size(337, 214);
						lblWarning.Location = new Point(20, 76);
						lblWarning.Size = new Size(300, 81);

						this.AutoScaleDimensions = new SizeF(96, 96);
						this.AutoScaleMode = AutoScaleMode.Dpi;
						this.AutoScroll = true;
						this.ClientSize = new Size(350, 214);
						this.ResumeLayout(false);
						break;

					case 640:
						this.SuspendLayout();
						
						btnOK.Location = new Point(18, 244);
						btnOK.Size = new Size(205, 42);
						picUsageWarning.Location = new Point(0, 0);
						picUsageWarning.Size = new Size(239, 294);
						lblWarning.Location = new Point(18, 103);
						lblWarning.Size = new Size(204, 138);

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
		
		private void UsageWarning_Load(object sender, System.EventArgs e)
		{
			// Gives OK the initial focus, so it is the control that receives key input.
			btnOK.Focus();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void UsageWarning_Resize(object sender, System.EventArgs e)
		{
			HandleWindowSize();
		}

	}
}
