namespace Melnolia.Data.DDEX
{
   partial class MelnoliaConnectionUIControl
   {
      private System.Windows.Forms.GroupBox groupBox1;
      private System.Windows.Forms.TextBox textBoxDatabase;
      private System.Windows.Forms.Label labelDatabase;
      private System.Windows.Forms.Label labelPort;
      private System.Windows.Forms.TextBox textBoxPort;
      private System.Windows.Forms.Label labelHost;
      private System.Windows.Forms.GroupBox groupBox2;
      private System.Windows.Forms.TextBox textBoxPassword;
      private System.Windows.Forms.Label labelPassword;
      private System.Windows.Forms.TextBox textBoxUser;
      private System.Windows.Forms.Label labelUser;
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.TextBox textBoxHost;
      private System.Windows.Forms.ErrorProvider errorProvider1;
      private System.Windows.Forms.RadioButton rdMelnoliaAuthentication;
      private System.Windows.Forms.RadioButton rdWindowsAuthentication;

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.textBoxDatabase = new System.Windows.Forms.TextBox();
         this.textBoxHost = new System.Windows.Forms.TextBox();
         this.labelPort = new System.Windows.Forms.Label();
         this.labelDatabase = new System.Windows.Forms.Label();
         this.labelHost = new System.Windows.Forms.Label();
         this.textBoxPort = new System.Windows.Forms.TextBox();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.rdMelnoliaAuthentication = new System.Windows.Forms.RadioButton();
         this.rdWindowsAuthentication = new System.Windows.Forms.RadioButton();
         this.textBoxPassword = new System.Windows.Forms.TextBox();
         this.labelPassword = new System.Windows.Forms.Label();
         this.textBoxUser = new System.Windows.Forms.TextBox();
         this.labelUser = new System.Windows.Forms.Label();
         this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
         this.groupBox1.SuspendLayout();
         this.groupBox2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
         this.SuspendLayout();
         // 
         // groupBox1
         // 
         this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.groupBox1.Controls.Add(this.textBoxDatabase);
         this.groupBox1.Controls.Add(this.textBoxHost);
         this.groupBox1.Controls.Add(this.labelPort);
         this.groupBox1.Controls.Add(this.labelDatabase);
         this.groupBox1.Controls.Add(this.labelHost);
         this.groupBox1.Controls.Add(this.textBoxPort);
         this.groupBox1.Location = new System.Drawing.Point(7, 3);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(330, 134);
         this.groupBox1.TabIndex = 10;
         this.groupBox1.TabStop = false;
         this.groupBox1.Text = "Database details";
         // 
         // textBoxDatabase
         // 
         this.textBoxDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxDatabase.Location = new System.Drawing.Point(94, 21);
         this.textBoxDatabase.Name = "textBoxDatabase";
         this.textBoxDatabase.Size = new System.Drawing.Size(224, 22);
         this.textBoxDatabase.TabIndex = 0;
         this.textBoxDatabase.Tag = "Database";
         this.textBoxDatabase.Leave += new System.EventHandler(this.UpdateProperties);
         // 
         // textBoxHost
         // 
         this.textBoxHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxHost.Location = new System.Drawing.Point(94, 61);
         this.textBoxHost.Name = "textBoxHost";
         this.textBoxHost.Size = new System.Drawing.Size(224, 22);
         this.textBoxHost.TabIndex = 1;
         this.textBoxHost.Tag = "Host";
         this.textBoxHost.Leave += new System.EventHandler(this.UpdateProperties);
         // 
         // labelPort
         // 
         this.labelPort.AutoSize = true;
         this.errorProvider1.SetIconAlignment(this.labelPort, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
         this.labelPort.Location = new System.Drawing.Point(56, 99);
         this.labelPort.Name = "labelPort";
         this.labelPort.Size = new System.Drawing.Size(34, 17);
         this.labelPort.TabIndex = 7;
         this.labelPort.Text = "Port";
         // 
         // labelDatabase
         // 
         this.labelDatabase.AutoSize = true;
         this.labelDatabase.Location = new System.Drawing.Point(21, 21);
         this.labelDatabase.Name = "labelDatabase";
         this.labelDatabase.Size = new System.Drawing.Size(69, 17);
         this.labelDatabase.TabIndex = 5;
         this.labelDatabase.Text = "Database";
         // 
         // labelHost
         // 
         this.labelHost.AutoSize = true;
         this.labelHost.Location = new System.Drawing.Point(51, 61);
         this.labelHost.Name = "labelHost";
         this.labelHost.Size = new System.Drawing.Size(37, 17);
         this.labelHost.TabIndex = 6;
         this.labelHost.Text = "Host";
         // 
         // textBoxPort
         // 
         this.textBoxPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxPort.Location = new System.Drawing.Point(94, 99);
         this.textBoxPort.Name = "textBoxPort";
         this.textBoxPort.Size = new System.Drawing.Size(224, 22);
         this.textBoxPort.TabIndex = 2;
         this.textBoxPort.Tag = "Port";
         this.textBoxPort.Leave += new System.EventHandler(this.UpdateProperties);
         // 
         // groupBox2
         // 
         this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.groupBox2.Controls.Add(this.rdMelnoliaAuthentication);
         this.groupBox2.Controls.Add(this.rdWindowsAuthentication);
         this.groupBox2.Controls.Add(this.textBoxPassword);
         this.groupBox2.Controls.Add(this.labelPassword);
         this.groupBox2.Controls.Add(this.textBoxUser);
         this.groupBox2.Controls.Add(this.labelUser);
         this.groupBox2.Location = new System.Drawing.Point(7, 142);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new System.Drawing.Size(330, 162);
         this.groupBox2.TabIndex = 11;
         this.groupBox2.TabStop = false;
         this.groupBox2.Text = "Login details";
         // 
         // rdMelnoliaAuthentication
         // 
         this.rdMelnoliaAuthentication.AutoSize = true;
         this.rdMelnoliaAuthentication.Checked = true;
         this.rdMelnoliaAuthentication.Location = new System.Drawing.Point(15, 58);
         this.rdMelnoliaAuthentication.Name = "rdMelnoliaAuthentication";
         this.rdMelnoliaAuthentication.Size = new System.Drawing.Size(242, 21);
         this.rdMelnoliaAuthentication.TabIndex = 1;
         this.rdMelnoliaAuthentication.TabStop = true;
         this.rdMelnoliaAuthentication.Text = "Use Melnolia Server Authentication";
         this.rdMelnoliaAuthentication.UseVisualStyleBackColor = true;
         this.rdMelnoliaAuthentication.CheckedChanged += new System.EventHandler(this.rdMelnoliaAuthentication_CheckedChanged);
         // 
         // rdWindowsAuthentication
         // 
         this.rdWindowsAuthentication.AutoSize = true;
         this.rdWindowsAuthentication.Location = new System.Drawing.Point(15, 31);
         this.rdWindowsAuthentication.Name = "rdWindowsAuthentication";
         this.rdWindowsAuthentication.Size = new System.Drawing.Size(208, 21);
         this.rdWindowsAuthentication.TabIndex = 0;
         this.rdWindowsAuthentication.Text = "Use Windows Authentication";
         this.rdWindowsAuthentication.UseVisualStyleBackColor = true;
         this.rdWindowsAuthentication.CheckedChanged += new System.EventHandler(this.rdWindowsAuthentication_CheckedChanged);
         // 
         // textBoxPassword
         // 
         this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxPassword.Location = new System.Drawing.Point(121, 127);
         this.textBoxPassword.Name = "textBoxPassword";
         this.textBoxPassword.Size = new System.Drawing.Size(197, 22);
         this.textBoxPassword.TabIndex = 3;
         this.textBoxPassword.Tag = "Password";
         this.textBoxPassword.UseSystemPasswordChar = true;
         this.textBoxPassword.Leave += new System.EventHandler(this.UpdateProperties);
         // 
         // labelPassword
         // 
         this.labelPassword.AutoSize = true;
         this.labelPassword.Location = new System.Drawing.Point(35, 127);
         this.labelPassword.Name = "labelPassword";
         this.labelPassword.Size = new System.Drawing.Size(73, 17);
         this.labelPassword.TabIndex = 9;
         this.labelPassword.Text = "Password:";
         // 
         // textBoxUser
         // 
         this.textBoxUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxUser.Location = new System.Drawing.Point(121, 93);
         this.textBoxUser.Name = "textBoxUser";
         this.textBoxUser.Size = new System.Drawing.Size(197, 22);
         this.textBoxUser.TabIndex = 2;
         this.textBoxUser.Tag = "User";
         this.textBoxUser.Leave += new System.EventHandler(this.UpdateProperties);
         // 
         // labelUser
         // 
         this.labelUser.AutoSize = true;
         this.labelUser.Location = new System.Drawing.Point(34, 96);
         this.labelUser.Name = "labelUser";
         this.labelUser.Size = new System.Drawing.Size(81, 17);
         this.labelUser.TabIndex = 8;
         this.labelUser.Text = "User name:";
         // 
         // errorProvider1
         // 
         this.errorProvider1.ContainerControl = this;
         // 
         // MelnoliaConnectionUIControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
         this.Controls.Add(this.groupBox2);
         this.Controls.Add(this.groupBox1);
         this.MinimumSize = new System.Drawing.Size(294, 251);
         this.Name = "MelnoliaConnectionUIControl";
         this.Size = new System.Drawing.Size(345, 315);
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.groupBox2.ResumeLayout(false);
         this.groupBox2.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
         this.ResumeLayout(false);
      }
   }
}
