namespace QuaraVel.Application.UserInterface
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.textBoxMail = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.linkLep10 = new System.Windows.Forms.LinkLabel();
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.label_description = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.linkMail = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = QuaraVel.Resources.Res_Images.babuchka;
            resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.TabStop = false;
            // 
            // textBoxMail
            // 
            resources.ApplyResources(this.textBoxMail, "textBoxMail");
            this.textBoxMail.Name = "textBoxMail";
            this.textBoxMail.ReadOnly = true;
            this.textBoxMail.TabStop = false;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            // 
            // linkLep10
            // 
            resources.ApplyResources(this.linkLep10, "linkLep10");
            this.linkLep10.Name = "linkLep10";
            this.linkLep10.TabStop = true;
            this.linkLep10.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLep10_LinkClicked);
            // 
            // labelProductName
            // 
            resources.ApplyResources(this.labelProductName, "labelProductName");
            this.labelProductName.Name = "labelProductName";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // label_description
            // 
            resources.ApplyResources(this.label_description, "label_description");
            this.label_description.Name = "label_description";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // linkMail
            // 
            resources.ApplyResources(this.linkMail, "linkMail");
            this.linkMail.Name = "linkMail";
            this.linkMail.TabStop = true;
            this.linkMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkMail_LinkClicked);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.Controls.Add(this.linkMail);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_description);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.textBoxMail);
            this.Controls.Add(this.linkLep10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form0_AboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.Form0_AboutBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.TextBox textBoxMail;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.LinkLabel linkLep10;
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label label_description;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkMail;
    }
}
