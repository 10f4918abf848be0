namespace mjcheck4
{

using System;
using System.Windows;
using System.Windows.Forms;

partial class MainForm
{
    /// <summary>
    /// 必要なデザイナー変数です。/Necessary designer variables.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。/Clean up any resources being used..
    /// </summary>
    /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。/true if managed resources should be disposed; otherwise, false.</param>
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
    /// デザイナー サポートに必要なメソッドです。コードを変更しないでください。/
    /// Required method for designer support.
    /// Don't change the contents of this method in the code editor. 
    /// </summary>
    private void InitializeComponent()
    {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panelFrom = new System.Windows.Forms.Panel();
            this.buttonAllCollect = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonDebug = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelNotify = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.dataGridViewAlertCh = new System.Windows.Forms.DataGridView();
            this.label3 = new System.Windows.Forms.Label();
            this.dataGridViewVulCh = new System.Windows.Forms.DataGridView();
            this.colorButtonEnd = new ColorButton();
            this.colorButtonSystem = new ColorButton();
            this.colorButtonGroup = new ColorButton();
            this.panelFrom.SuspendLayout();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlertCh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVulCh)).BeginInit();
            this.SuspendLayout();
            // 
            // panelFrom
            // 
            this.panelFrom.BackColor = System.Drawing.SystemColors.Control;
            this.panelFrom.Controls.Add(this.buttonAllCollect);
            this.panelFrom.Controls.Add(this.labelTitle);
            this.panelFrom.Controls.Add(this.colorButtonEnd);
            this.panelFrom.Controls.Add(this.colorButtonSystem);
            this.panelFrom.Controls.Add(this.colorButtonGroup);
            this.panelFrom.Controls.Add(this.buttonDebug);
            this.panelFrom.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelFrom.Location = new System.Drawing.Point(0, 0);
            this.panelFrom.Name = "panelFrom";
            this.panelFrom.Size = new System.Drawing.Size(144, 411);
            this.panelFrom.TabIndex = 0;
            // 
            // buttonAllCollect
            // 
            this.buttonAllCollect.Location = new System.Drawing.Point(6, 284);
            this.buttonAllCollect.Name = "buttonAllCollect";
            this.buttonAllCollect.Size = new System.Drawing.Size(121, 42);
            this.buttonAllCollect.TabIndex = 16;
            this.buttonAllCollect.Text = "全収集";
            this.buttonAllCollect.UseVisualStyleBackColor = true;
            this.buttonAllCollect.Click += new System.EventHandler(this.buttonAllCollect_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Meiryo UI", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTitle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelTitle.Location = new System.Drawing.Point(4, 32);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(135, 30);
            this.labelTitle.TabIndex = 12;
            this.labelTitle.Text = "mjcheck4";
            // 
            // buttonDebug
            // 
            this.buttonDebug.BackColor = System.Drawing.Color.Ivory;
            this.buttonDebug.Font = new System.Drawing.Font("MS UI Gothic", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.buttonDebug.Location = new System.Drawing.Point(6, 36);
            this.buttonDebug.Name = "buttonDebug";
            this.buttonDebug.Size = new System.Drawing.Size(130, 31);
            this.buttonDebug.TabIndex = 8;
            this.buttonDebug.Text = "DEBUG";
            this.buttonDebug.UseVisualStyleBackColor = false;
            this.buttonDebug.Click += new System.EventHandler(this.buttonDebug_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(9, 278);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 20);
            this.label2.TabIndex = 7;
            this.label2.Text = "■注意警戒情報";
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.SystemColors.Control;
            this.panelMain.Controls.Add(this.labelNotify);
            this.panelMain.Controls.Add(this.labelTime);
            this.panelMain.Controls.Add(this.dataGridViewAlertCh);
            this.panelMain.Controls.Add(this.label2);
            this.panelMain.Controls.Add(this.label3);
            this.panelMain.Controls.Add(this.dataGridViewVulCh);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.panelMain.Location = new System.Drawing.Point(144, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(140, 411);
            this.panelMain.TabIndex = 1;
            // 
            // labelNotify
            // 
            this.labelNotify.AutoSize = true;
            this.labelNotify.Font = new System.Drawing.Font("Meiryo UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelNotify.ForeColor = System.Drawing.Color.Red;
            this.labelNotify.Location = new System.Drawing.Point(36, 136);
            this.labelNotify.Name = "labelNotify";
            this.labelNotify.Size = new System.Drawing.Size(538, 52);
            this.labelNotify.TabIndex = 16;
            this.labelNotify.Text = "グループが設定されていません。\r\n左のグループ設定ボタンからグループ設定を実施してください。";
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.BackColor = System.Drawing.Color.Transparent;
            this.labelTime.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelTime.Location = new System.Drawing.Point(35, 36);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(378, 20);
            this.labelTime.TabIndex = 15;
            this.labelTime.Text = "前回収集：-                                       今回収集：-";
            // 
            // dataGridViewAlertCh
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewAlertCh.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewAlertCh.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewAlertCh.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewAlertCh.Location = new System.Drawing.Point(21, 305);
            this.dataGridViewAlertCh.Name = "dataGridViewAlertCh";
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewAlertCh.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewAlertCh.RowTemplate.Height = 21;
            this.dataGridViewAlertCh.Size = new System.Drawing.Size(403, 77);
            this.dataGridViewAlertCh.TabIndex = 14;
            this.dataGridViewAlertCh.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewAlertCh_CellContentClick);
            this.dataGridViewAlertCh.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewAlertCh_CellPainting);
            this.dataGridViewAlertCh.Paint += new System.Windows.Forms.PaintEventHandler(this.dataGridViewAlertCh_Paint);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(9, 85);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 20);
            this.label3.TabIndex = 7;
            this.label3.Text = "■脆弱性対策情報";
            // 
            // dataGridViewVulCh
            // 
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewVulCh.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewVulCh.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewVulCh.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewVulCh.Location = new System.Drawing.Point(21, 113);
            this.dataGridViewVulCh.Name = "dataGridViewVulCh";
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.MenuHighlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewVulCh.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            dataGridViewCellStyle7.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.Color.Black;
            this.dataGridViewVulCh.RowsDefaultCellStyle = dataGridViewCellStyle7;
            this.dataGridViewVulCh.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
            this.dataGridViewVulCh.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Black;
            this.dataGridViewVulCh.RowTemplate.Height = 21;
            this.dataGridViewVulCh.Size = new System.Drawing.Size(600, 140);
            this.dataGridViewVulCh.TabIndex = 1;
            this.dataGridViewVulCh.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewVulCh_CellContentClick);
            this.dataGridViewVulCh.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewVulCh_CellPainting);
            this.dataGridViewVulCh.Paint += new System.Windows.Forms.PaintEventHandler(this.dataGridViewVulCh_Paint);
            // 
            // colorButtonEnd
            // 
            this.colorButtonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonEnd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonEnd.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonEnd.Location = new System.Drawing.Point(9, 354);
            this.colorButtonEnd.Name = "colorButtonEnd";
            this.colorButtonEnd.Size = new System.Drawing.Size(118, 45);
            this.colorButtonEnd.TabIndex = 11;
            this.colorButtonEnd.Text = "終了";
            this.colorButtonEnd.UseVisualStyleBackColor = false;
            this.colorButtonEnd.Click += new System.EventHandler(this.colorButtonEnd_Click);
            // 
            // colorButtonSystem
            // 
            this.colorButtonSystem.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonSystem.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonSystem.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonSystem.Location = new System.Drawing.Point(9, 161);
            this.colorButtonSystem.Name = "colorButtonSystem";
            this.colorButtonSystem.Size = new System.Drawing.Size(118, 45);
            this.colorButtonSystem.TabIndex = 10;
            this.colorButtonSystem.Text = "システム設定";
            this.colorButtonSystem.UseVisualStyleBackColor = false;
            this.colorButtonSystem.Click += new System.EventHandler(this.colorButtonSystem_Click);
            // 
            // colorButtonGroup
            // 
            this.colorButtonGroup.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonGroup.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonGroup.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonGroup.ForeColor = System.Drawing.Color.Black;
            this.colorButtonGroup.Location = new System.Drawing.Point(9, 94);
            this.colorButtonGroup.Name = "colorButtonGroup";
            this.colorButtonGroup.Size = new System.Drawing.Size(118, 45);
            this.colorButtonGroup.TabIndex = 9;
            this.colorButtonGroup.Text = "グループ設定";
            this.colorButtonGroup.UseVisualStyleBackColor = false;
            this.colorButtonGroup.Click += new System.EventHandler(this.colorButtonGroup_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 411);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelFrom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "mjcheck4 (version : 4.0.0)";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.panelFrom.ResumeLayout(false);
            this.panelFrom.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlertCh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVulCh)).EndInit();
            this.ResumeLayout(false);

    }

    #endregion

    private Panel panelFrom;
    private Panel panelMain;
    private Label label2;
    private Label label3;
    private Button buttonDebug;
    private DataGridView dataGridViewAlertCh;
    private Label labelTime;
    private DataGridView dataGridViewVulCh;
    private ColorButton colorButtonGroup;
    private ColorButton colorButtonSystem;
    private ColorButton colorButtonEnd;
    private Label labelTitle;
    private Label labelNotify;
    private Button buttonAllCollect;
}
}
