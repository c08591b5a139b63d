namespace Librarian
{
    partial class ViewSettingsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewSettingsForm));
            this.dataPollingGroupBox = new System.Windows.Forms.GroupBox();
            this.dataPollingCheckBox = new System.Windows.Forms.CheckBox();
            this.intervalLabel = new System.Windows.Forms.Label();
            this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.secondsLabel = new System.Windows.Forms.Label();
            this.userNameGroupBox = new System.Windows.Forms.GroupBox();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.userNameComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dataPollingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
            this.userNameGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataPollingGroupBox
            // 
            resources.ApplyResources(this.dataPollingGroupBox, "dataPollingGroupBox");
            this.dataPollingGroupBox.Controls.Add(this.dataPollingCheckBox);
            this.dataPollingGroupBox.Controls.Add(this.intervalLabel);
            this.dataPollingGroupBox.Controls.Add(this.intervalNumericUpDown);
            this.dataPollingGroupBox.Controls.Add(this.secondsLabel);
            this.dataPollingGroupBox.Name = "dataPollingGroupBox";
            this.dataPollingGroupBox.TabStop = false;
            // 
            // dataPollingCheckBox
            // 
            resources.ApplyResources(this.dataPollingCheckBox, "dataPollingCheckBox");
            this.dataPollingCheckBox.Name = "dataPollingCheckBox";
            this.dataPollingCheckBox.UseVisualStyleBackColor = true;
            // 
            // intervalLabel
            // 
            resources.ApplyResources(this.intervalLabel, "intervalLabel");
            this.intervalLabel.Name = "intervalLabel";
            // 
            // intervalNumericUpDown
            // 
            resources.ApplyResources(this.intervalNumericUpDown, "intervalNumericUpDown");
            this.intervalNumericUpDown.Name = "intervalNumericUpDown";
            // 
            // secondsLabel
            // 
            resources.ApplyResources(this.secondsLabel, "secondsLabel");
            this.secondsLabel.Name = "secondsLabel";
            // 
            // userNameGroupBox
            // 
            resources.ApplyResources(this.userNameGroupBox, "userNameGroupBox");
            this.userNameGroupBox.Controls.Add(this.userNameLabel);
            this.userNameGroupBox.Controls.Add(this.userNameComboBox);
            this.userNameGroupBox.Name = "userNameGroupBox";
            this.userNameGroupBox.TabStop = false;
            // 
            // userNameLabel
            // 
            resources.ApplyResources(this.userNameLabel, "userNameLabel");
            this.userNameLabel.Name = "userNameLabel";
            // 
            // userNameComboBox
            // 
            resources.ApplyResources(this.userNameComboBox, "userNameComboBox");
            this.userNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.userNameComboBox.FormattingEnabled = true;
            this.userNameComboBox.Items.AddRange(new object[] {
            resources.GetString("userNameComboBox.Items"),
            resources.GetString("userNameComboBox.Items1"),
            resources.GetString("userNameComboBox.Items2"),
            resources.GetString("userNameComboBox.Items3")});
            this.userNameComboBox.Name = "userNameComboBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ViewSettingsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.dataPollingGroupBox);
            this.Controls.Add(this.userNameGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.dataPollingGroupBox.ResumeLayout(false);
            this.dataPollingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
            this.userNameGroupBox.ResumeLayout(false);
            this.userNameGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox dataPollingGroupBox;
        private System.Windows.Forms.CheckBox dataPollingCheckBox;
        private System.Windows.Forms.Label intervalLabel;
        private System.Windows.Forms.NumericUpDown intervalNumericUpDown;
        private System.Windows.Forms.Label secondsLabel;
        private System.Windows.Forms.GroupBox userNameGroupBox;
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.ComboBox userNameComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
