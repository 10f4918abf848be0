namespace mjcheck4
{
    partial class FormGroupName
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGroupName));
            this.richTextBoxGroupName = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.colorButtonBack = new mjcheck4.ColorButton();
            this.colorButtonNewSet = new mjcheck4.ColorButton();
            this.SuspendLayout();
            // 
            // richTextBoxGroupName
            // 
            this.richTextBoxGroupName.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.richTextBoxGroupName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.richTextBoxGroupName.Location = new System.Drawing.Point(115, 28);
            this.richTextBoxGroupName.MaxLength = 30;
            this.richTextBoxGroupName.Name = "richTextBoxGroupName";
            this.richTextBoxGroupName.Size = new System.Drawing.Size(247, 31);
            this.richTextBoxGroupName.TabIndex = 1;
            this.richTextBoxGroupName.Text = "";
            this.richTextBoxGroupName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBoxGroupName_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "■グループ名";
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(245, 124);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(117, 45);
            this.colorButtonBack.TabIndex = 3;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonEndGroupName_Click);
            // 
            // colorButtonNewSet
            // 
            this.colorButtonNewSet.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonNewSet.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonNewSet.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonNewSet.ForeColor = System.Drawing.Color.Black;
            this.colorButtonNewSet.Location = new System.Drawing.Point(245, 71);
            this.colorButtonNewSet.Name = "colorButtonNewSet";
            this.colorButtonNewSet.Size = new System.Drawing.Size(117, 45);
            this.colorButtonNewSet.TabIndex = 2;
            this.colorButtonNewSet.Text = "グループ名設定";
            this.colorButtonNewSet.UseVisualStyleBackColor = false;
            this.colorButtonNewSet.Click += new System.EventHandler(this.colorButtonGroupName_Click);
            // 
            // FormGroupName
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 181);
            this.Controls.Add(this.colorButtonBack);
            this.Controls.Add(this.colorButtonNewSet);
            this.Controls.Add(this.richTextBoxGroupName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormGroupName";
            this.Text = "グループ名入力";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGroupName_FormClosing);
            this.Shown += new System.EventHandler(this.FormGroupName_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private ColorButton colorButtonNewSet;
        private ColorButton colorButtonBack;
        public System.Windows.Forms.RichTextBox richTextBoxGroupName;
    }
}
