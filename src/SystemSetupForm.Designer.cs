namespace Librarian
{
    partial class SystemSetupForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemSetupForm));
            this.optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.confirmOnCheckOutCheckBox = new System.Windows.Forms.CheckBox();
            this.requireCommentOnCheckInCheckBox = new System.Windows.Forms.CheckBox();
            this.promptForCheckInCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsGroupBox
            // 
            resources.ApplyResources(this.optionsGroupBox, "optionsGroupBox");
            this.optionsGroupBox.Controls.Add(this.confirmOnCheckOutCheckBox);
            this.optionsGroupBox.Controls.Add(this.requireCommentOnCheckInCheckBox);
            this.optionsGroupBox.Controls.Add(this.promptForCheckInCheckBox);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.TabStop = false;
            // 
            // confirmOnCheckOutCheckBox
            // 
            resources.ApplyResources(this.confirmOnCheckOutCheckBox, "confirmOnCheckOutCheckBox");
            this.confirmOnCheckOutCheckBox.Name = "confirmOnCheckOutCheckBox";
            this.confirmOnCheckOutCheckBox.UseVisualStyleBackColor = true;
            // 
            // requireCommentOnCheckInCheckBox
            // 
            resources.ApplyResources(this.requireCommentOnCheckInCheckBox, "requireCommentOnCheckInCheckBox");
            this.requireCommentOnCheckInCheckBox.Name = "requireCommentOnCheckInCheckBox";
            this.requireCommentOnCheckInCheckBox.UseVisualStyleBackColor = true;
            // 
            // promptForCheckInCheckBox
            // 
            resources.ApplyResources(this.promptForCheckInCheckBox, "promptForCheckInCheckBox");
            this.promptForCheckInCheckBox.Name = "promptForCheckInCheckBox";
            this.promptForCheckInCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SystemSetupForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemSetupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.optionsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.CheckBox confirmOnCheckOutCheckBox;
        private System.Windows.Forms.CheckBox requireCommentOnCheckInCheckBox;
        private System.Windows.Forms.CheckBox promptForCheckInCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
