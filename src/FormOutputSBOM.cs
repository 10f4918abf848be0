/*
 * Writes the component list from the vulnerability screen to an ISO/IEC 19770-2 SWID tag file. The
 * export button opens a save dialog that starts on the desktop. When the user picks a file,
 * exportXML reads the group name label, the UUID and the grid rows from the form returned by
 * getFormAddVulMain. It builds a SoftwareIdentity document with one component Link per grid row
 * and saves it. After the export attempt this form is hidden and the vulnerability screen is shown
 * again, while cancelling the dialog leaves this form open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;

namespace mjcheck4
{
    /// <summary>
    /// SBOM出力
    /// </summary>
    public class FormOutputSBOM : Form
    {
        private MainForm mainForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxFormat;
        private ColorButton colorButtonOutputSBOM;
        private ColorButton colorButtonBack;
        private System.Windows.Forms.Panel panel1;
        
        /// <summary>
        /// Maps a message code to its text; the same code is used as the message box caption.
        /// </summary>
        private Dictionary<string, string> errMsg = new Dictionary<string, string>
        {
            { "E013_L001", "データにアクセス出来ません。\r\nアプリケーションを終了します。" },
            { "E013_L002", "ファイルが生成できません。\r\n権限や空き容量を確認してください。" },
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mainForm">メインフォーム（引継用）</param>
        public FormOutputSBOM(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            // 出力形式コンボボックス（ドロップダウン、一覧項目追加、デフォルト値設定）
            comboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFormat.Items.Clear();
            comboBoxFormat.Items.Add("SWID_XML");
            comboBoxFormat.SelectedIndex = 0;

            //画面サイズ調整
            (int newFormHeight, int newFormWidth) = mainForm.AdjustFormSize(this.Height, this.Width);
            this.Height = newFormHeight;
            this.Width = newFormWidth;

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            Location = new System.Drawing.Point(mainForm.Location.X, mainForm.Location.Y);
        }

        /// <summary>
        /// xml形式での出力
        /// </summary>
        /// <param name="filename">保存先のファイル名</param>
        private void exportXML(string filename)
        {
            // XML形式の準備
            //▼名前空間
            XNamespace ns = @"http://standards.iso.org/iso/19770/-2/2015/schema.xsd";
            XNamespace ns2 = @"http://www.w3.org/2001/XMLSchema-instance";
            // Putting the root in the ns namespace and adding the xmlns:swid declaration below
            // makes LINQ to XML serialize it as swid:SoftwareIdentity; the plain-named attributes
            // added later carry no namespace.
            XElement elemRoot = new XElement(ns + "SoftwareIdentity");

            // xsi:schemaLocation pairs a namespace URI with a schema document location, separated
            // by a space.
            elemRoot.Add(
                new XAttribute(XNamespace.Xmlns + "swid", ns),
                new XAttribute(XNamespace.Xmlns + "xsi", ns2),
                new XAttribute(ns2 + "schemaLocation", @"http://standards.iso.org/iso/19770/-2/2015/schema.xsd http://standards.iso.org/iso/19770/-2/2015-current/schema.xsd")
                );

            //▼SoftwareIdentity要素　属性（パッケージ名、タグID、バージョン）
            elemRoot.Add(new XAttribute("name", mainForm.getFormAddVulMain().labelGroupName.Text));
            elemRoot.Add(new XAttribute("tagId", mainForm.getFormAddVulMain().UUID));
            elemRoot.Add(new XAttribute("version", "1.0"));

            //▼作成者要素（作成者、リンク、権限）
            XElement elem = new XElement(ns + "Entity");
            // Identifies this tool as the creator of the tag.
            elem.Add(new XAttribute("name", "MyJVN mjcheck4"));
            elem.Add(new XAttribute("regid", "https://jvndb.jvn.jp/apis/myjvn/mjcheck4.html"));
            elem.Add(new XAttribute("role", "tagCreator"));
            elemRoot.Add(elem);

            //▼コンポーネント要素（使用ライブラリのファイル名、ファイルパス）
            foreach (DataGridViewRow dg in mainForm.getFormAddVulMain().dataGridViewMain.Rows)
            {
                XElement elem2 = new XElement(ns + "Link");
                elem2.Add(new XAttribute("rel", "component"));

                // Column index 3 supplies the component's path, which becomes the Link's href.
                string hrefTxt = dg.Cells[3].Value.ToString();

                // Example: C:\lib\a b.dll becomes C%3A%5Clib%5Ca%20b.dll after escaping and
                // C:%5Clib%5Ca%20b.dll after the colon is restored; the lower-case replacements
                // run first so either hex case is restored, and a path that already contains % is
                // written unchanged.
                if (!hrefTxt.Contains("%"))
                {
                    // 既に%を含む値はエスケープ済みとみなし、
                    // ダブルエスケープ防止のため再エスケープしない。

                    hrefTxt = Uri.EscapeDataString(hrefTxt);

                    //コロンとスラッシュが%でエスケープされているため、元に戻す
                    hrefTxt = hrefTxt.Replace("%3a", "%3A").Replace("%3A", ":")
                                     .Replace("%2f", "%2F").Replace("%2F", "/");
                }

                // 要素作成
                elem2.Add(new XAttribute("href", hrefTxt));

                elemRoot.Add(elem2);
            }

            var xmldoc = new XDocument();
            xmldoc.Add(elemRoot);

            // Only I/O and access errors are caught and reported, and any other exception
            // propagates to the caller.
            try
            {
                // save
                xmldoc.Save(filename, SaveOptions.None);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(errMsg["E013_L002"].ToString(), "E013_L002", MessageBoxButtons.OK);
                return;
            }
        }

        /// <summary>
        /// 「戻る」ボタンクリック
        /// メインフォームに切り替える
        /// </summary>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormAddVulMain().Show();
        }

        /// <summary>
        /// 「エクスポート」ボタンクリック
        /// SBOMファイルを出力する
        /// </summary>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void colorButtonOutputSBOM_Click(object sender, EventArgs e)
        {
            outputSBOM(sender, e);
        }

        /// <summary>
        /// SBOM出力
        /// </summary>
        /// <remarks>
        /// 保存先を指定させてSBOMファイルを出力し、脆弱性表示画面に戻る
        /// </remarks>
        private void outputSBOM(object sender, EventArgs e)
        {
            //デスクトップを保存先のディレクトリにする
            SaveFileDialog sfd = new SaveFileDialog();
            // The dialog starts on the desktop with a default file name, asks before overwriting,
            // and RestoreDirectory puts the process's current directory back afterwards.
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            sfd.Filter = "swidファイル(*.swidtag)|*.swidtag";
            sfd.FilterIndex = 1;
            sfd.Title = "保存先のファイルを指定してください";
            sfd.FileName = "mjcheck4_sbom.swidtag";
            sfd.RestoreDirectory = true;
            sfd.OverwritePrompt = true;
            sfd.CheckPathExists = true;
            string filename = string.Empty;

            //ダイアログを表示する
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filename = sfd.FileName;
            }
            // FileName has already been copied, so the dialog can be disposed before the file is
            // written.
            sfd.Dispose();

            // A cancelled dialog leaves filename empty, so nothing is written and this form stays
            // visible.
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // 出力
            exportXML(filename);

            // 出力後、脆弱性表示画面に戻る
            Hide();
            mainForm.getFormAddVulMain().Show();
        }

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
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOutputSBOM));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.colorButtonOutputSBOM = new ColorButton();
            this.colorButtonBack = new ColorButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(4, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 20);
            this.label1.TabIndex = 62;
            this.label1.Text = "■ファイルフォーマット";
            //
            // comboBoxFormat
            //
            this.comboBoxFormat.FormattingEnabled = true;
            this.comboBoxFormat.Location = new System.Drawing.Point(23, 48);
            this.comboBoxFormat.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(203, 28);
            this.comboBoxFormat.TabIndex = 1;
            //
            // colorButtonOutputSBOM
            //
            this.colorButtonOutputSBOM.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.colorButtonOutputSBOM.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonOutputSBOM.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonOutputSBOM.Location = new System.Drawing.Point(251, 39);
            this.colorButtonOutputSBOM.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.colorButtonOutputSBOM.Name = "colorButtonOutputSBOM";
            this.colorButtonOutputSBOM.Size = new System.Drawing.Size(104, 45);
            this.colorButtonOutputSBOM.TabIndex = 2;
            this.colorButtonOutputSBOM.Text = "エクスポート";
            this.colorButtonOutputSBOM.UseVisualStyleBackColor = false;
            this.colorButtonOutputSBOM.Click += new System.EventHandler(this.colorButtonOutputSBOM_Click);
            //
            // colorButtonBack
            //
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(284, 172);
            this.colorButtonBack.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(104, 45);
            this.colorButtonBack.TabIndex = 3;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.colorButtonOutputSBOM);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBoxFormat);
            this.panel1.Location = new System.Drawing.Point(18, 30);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(370, 118);
            this.panel1.TabIndex = 63;
            //
            // FormOutputSBOM
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 239);
            this.Controls.Add(this.colorButtonBack);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.Name = "FormOutputSBOM";
            this.Text = "SBOMファイルエクスポート";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
