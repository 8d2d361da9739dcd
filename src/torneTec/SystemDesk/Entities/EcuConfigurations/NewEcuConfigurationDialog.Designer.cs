using System;
using System.Windows.Forms;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.DialogFoundation.DialogBase;
namespace torneTec.SystemDesk.Entities.EcuConfigurations
{
    partial class NewEcuConfigurationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxConfig = new System.Windows.Forms.ComboBox();
            this.radioButtonPredefinedConfig = new System.Windows.Forms.RadioButton();
            this.radioButtonEmptyConfig = new System.Windows.Forms.RadioButton();
            this.panelMain.SuspendLayout();
            this.panelContents.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Size = new System.Drawing.Size(442, 281);
            // 
            // panelContents
            // 
            this.panelContents.Controls.Add(this.groupBox1);
            this.panelContents.Size = new System.Drawing.Size(442, 259);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBoxDescription);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxConfig);
            this.groupBox1.Controls.Add(this.radioButtonPredefinedConfig);
            this.groupBox1.Controls.Add(this.radioButtonEmptyConfig);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(418, 247);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Description:";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(32, 139);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.Size = new System.Drawing.Size(371, 91);
            this.textBoxDescription.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Configuration:";
            // 
            // comboBoxConfig
            // 
            this.comboBoxConfig.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConfig.FormattingEnabled = true;
            this.comboBoxConfig.Location = new System.Drawing.Point(32, 94);
            this.comboBoxConfig.Name = "comboBoxConfig";
            this.comboBoxConfig.Size = new System.Drawing.Size(371, 21);
            this.comboBoxConfig.TabIndex = 2;
            this.comboBoxConfig.SelectedIndexChanged += new System.EventHandler(this.comboBoxConfig_SelectedIndexChanged);
            // 
            // radioButtonPredefinedConfig
            // 
            this.radioButtonPredefinedConfig.AutoSize = true;
            this.radioButtonPredefinedConfig.Location = new System.Drawing.Point(11, 48);
            this.radioButtonPredefinedConfig.Name = "radioButtonPredefinedConfig";
            this.radioButtonPredefinedConfig.Size = new System.Drawing.Size(198, 17);
            this.radioButtonPredefinedConfig.TabIndex = 1;
            this.radioButtonPredefinedConfig.TabStop = true;
            this.radioButtonPredefinedConfig.Text = "Create predefined ECU configuration";
            this.radioButtonPredefinedConfig.UseVisualStyleBackColor = true;
            this.radioButtonPredefinedConfig.CheckedChanged += new System.EventHandler(this.createPreDefinedEcuConfigurationCheckedChanged);
            // 
            // radioButtonEmptyConfig
            // 
            this.radioButtonEmptyConfig.AutoSize = true;
            this.radioButtonEmptyConfig.Location = new System.Drawing.Point(11, 19);
            this.radioButtonEmptyConfig.Name = "radioButtonEmptyConfig";
            this.radioButtonEmptyConfig.Size = new System.Drawing.Size(176, 17);
            this.radioButtonEmptyConfig.TabIndex = 0;
            this.radioButtonEmptyConfig.TabStop = true;
            this.radioButtonEmptyConfig.Text = "Create empty ECU configuration";
            this.radioButtonEmptyConfig.UseVisualStyleBackColor = true;
            this.radioButtonEmptyConfig.CheckedChanged += new System.EventHandler(this.createEmptyEcuConfigurationCheckedChanged);
            // 
            // NewEcuConfigurationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 316);
            this.MaximumSize = new System.Drawing.Size(450, 350);
            this.MinimumSize = new System.Drawing.Size(450, 350);
            this.Name = "NewEcuConfigurationDialog";
            this.Text = "New ECU Configuration";
            this.panelMain.ResumeLayout(false);
            this.panelContents.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonEmptyConfig;
        private System.Windows.Forms.RadioButton radioButtonPredefinedConfig;
        private System.Windows.Forms.ComboBox comboBoxConfig;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxDescription;
    }
}
