namespace mjcheck4
{
    partial class FormAddSBOM
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.OpenFileDialog openFileDialogCom;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.ComboBox comboBoxFormat;
        private System.Windows.Forms.Label label1;
        private ColorButton colorButtonFileRead;
        private ColorButton colorButtonRegistSBOM;
        private ColorButton colorButtonBack;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAddSBOM));
            this.label2 = new System.Windows.Forms.Label();
            this.openFileDialogCom = new System.Windows.Forms.OpenFileDialog();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.colorButtonRegistSBOM = new mjcheck4.ColorButton();
            this.colorButtonFileRead = new mjcheck4.ColorButton();
            this.colorButtonBack = new mjcheck4.ColorButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.Location = new System.Drawing.Point(13, 14);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 20);
            this.label2.TabIndex = 21;
            this.label2.Text = "■SBOMファイル選択";
            // 
            // openFileDialogCom
            // 
            this.openFileDialogCom.FileName = "openFileDialogCom";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.BackColor = System.Drawing.Color.White;
            this.textBoxFileName.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxFileName.Location = new System.Drawing.Point(37, 37);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.ReadOnly = true;
            this.textBoxFileName.Size = new System.Drawing.Size(204, 24);
            this.textBoxFileName.TabIndex = 1;
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.comboBoxFormat.FormattingEnabled = true;
            this.comboBoxFormat.Location = new System.Drawing.Point(37, 98);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(280, 25);
            this.comboBoxFormat.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(13, 72);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 20);
            this.label1.TabIndex = 58;
            this.label1.Text = "■ファイルフォーマット";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.colorButtonRegistSBOM);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.colorButtonFileRead);
            this.panel1.Controls.Add(this.comboBoxFormat);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.textBoxFileName);
            this.panel1.Location = new System.Drawing.Point(17, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(467, 146);
            this.panel1.TabIndex = 59;
            // 
            // colorButtonRegistSBOM
            // 
            this.colorButtonRegistSBOM.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonRegistSBOM.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonRegistSBOM.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonRegistSBOM.Location = new System.Drawing.Point(326, 86);
            this.colorButtonRegistSBOM.Name = "colorButtonRegistSBOM";
            this.colorButtonRegistSBOM.Size = new System.Drawing.Size(117, 45);
            this.colorButtonRegistSBOM.TabIndex = 4;
            this.colorButtonRegistSBOM.Text = "インポート";
            this.colorButtonRegistSBOM.UseVisualStyleBackColor = false;
            this.colorButtonRegistSBOM.Click += new System.EventHandler(this.colorButtonRegistSBOM_Click);
            // 
            // colorButtonFileRead
            // 
            this.colorButtonFileRead.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.colorButtonFileRead.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonFileRead.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonFileRead.Location = new System.Drawing.Point(247, 36);
            this.colorButtonFileRead.Name = "colorButtonFileRead";
            this.colorButtonFileRead.Size = new System.Drawing.Size(70, 27);
            this.colorButtonFileRead.TabIndex = 3;
            this.colorButtonFileRead.Text = "ファイル選択";
            this.colorButtonFileRead.UseVisualStyleBackColor = false;
            this.colorButtonFileRead.Click += new System.EventHandler(this.colorButtonFileRead_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(366, 169);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 5;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormAddSBOM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 211);
            this.Controls.Add(this.colorButtonBack);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "FormAddSBOM";
            this.Text = "SBOMファイルインポート";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddSBOM_FormClosing);
            this.Shown += new System.EventHandler(this.FormAddSBOM_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
