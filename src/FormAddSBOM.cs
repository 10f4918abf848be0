/*
 * Lets the user pick a .swidtag file, checks it against an XSD schema embedded in the assembly,
 * and turns its CPE names into one-column DataTable rows for the form returned by
 * mainForm.getFormAddVulMain(). The register click drives the flow. It checks that the file
 * exists, then runs validationSBOM, which resets and then sets xmlValidatResult. importSBOM runs
 * only while that flag is true, and afterwards the table is handed over and cleared. importSBOM
 * treats the root tagId and every Link href the same way: strip a swid prefix, turn backslash
 * escapes into percent codes, map CPE 2.3 to the cpe:/ form and keep four colon fields. A user
 * close is cancelled: the back button and the close box both hide this form and show the other
 * one, and the Shown event clears the path and rows for the next use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml;
using System.Linq;
using System.Xml.XPath;

namespace mjcheck4
{
    public partial class FormAddSBOM : Form
    {
        /// <summary>
        /// Owner form, used to size and place this form in the constructor and to reach the form
        /// that receives the imported rows and is shown again when this one hides.
        /// </summary>
        private MainForm mainForm;
        private string classSBOM;
        /// <summary>
        /// Result of the last validationSBOM run. It is set back to true at its start and made
        /// false by a load failure or by any schema or validation event of Error severity; the
        /// register click imports only while it is true.
        /// </summary>
        private Boolean xmlValidatResult {get;set;} = true;

        /// <summary>
        /// Message texts keyed by the same code that serves as the message box caption, so each
        /// call looks up errMsg[code] and passes code as the title; a key that is not present would
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> errMsg = new Dictionary<string, string>()
        {
            { "E014_F001", "SBOMファイルがXMLフォーマットエラーです。\r\nSBOMファイルをインポートできません。"},
            { "E014_F002", "SBOMファイルのスキーマがフォーマットエラーです。\r\nhttp://standards.iso.org/iso/19770/-2/2015/schema.xsdではありません。\r\nSBOMファイルをインポートできません。"},
            { "E014_F003", "SBOMファイルのCPEがフォーマットエラーです。\r\n該当行以外の情報をインポートします。\r\n"},
            { "E014_F004", "ファイルが見つかりません。"},

            { "E014_L001", "データにアクセスできません。\r\nアプリケーションを終了します。"}

        };

        private System.Windows.Forms.DataGridViewCellStyle yellowStyle = new System.Windows.Forms.DataGridViewCellStyle();
        private System.Windows.Forms.DataGridViewCellStyle redStyle = new System.Windows.Forms.DataGridViewCellStyle();
        private System.Windows.Forms.DataGridViewCellStyle greenStyle = new System.Windows.Forms.DataGridViewCellStyle();
        private System.Windows.Forms.DataGridViewCellStyle blueStyle = new System.Windows.Forms.DataGridViewCellStyle();
        private System.Windows.Forms.DataGridViewCellStyle aliceBlueStyle = new System.Windows.Forms.DataGridViewCellStyle();

        /// <summary>
        /// Holds one row per accepted CPE name. Rows from the root tagId and from all Link elements
        /// of one import accumulate here, and they are cleared after hand-off and whenever the form
        /// is shown.
        /// </summary>
        private DataTable addProctListDT = new DataTable();

        public FormAddSBOM(MainForm mainForm)
        {
            // Must run first so that comboBoxFormat and the other controls exist before the lines
            // below touch them.
            InitializeComponent();

            this.mainForm = mainForm;

            // DropDownList blocks free text, so the one item added below, selected at index 0, is
            // the only possible choice.
            this.comboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFormat.Items.Clear();
            this.comboBoxFormat.Items.Add("SWID_XML");
            this.comboBoxFormat.SelectedIndex = 0;

            // The single column is named cpe; every row that importSBOM adds fills only this
            // column.
            addProctListDT.Columns.Add("cpe");

            //フォームをコントロールに合わせる
            var height_width = mainForm.AdjustFormSize(this.Height, this.Width);
            // AdjustFormSize returns a pair with the height first and the width second, so Item1
            // goes to Height and Item2 to Width.
            this.Height = height_width.Item1;
            this.Width = height_width.Item2;

            // Manual start position is needed for the Location below to take effect; the form
            // opens with its top-left corner on the main form's top-left corner.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(mainForm.Location.X, mainForm.Location.Y);

        }

        #region メソッド

        public void classSet(string classSBOM)
        {
            // Only stores the caller's value; nothing else on the form changes.
            this.classSBOM = classSBOM;
        }

        //xsdスキーマファイルによるバリデーション
        private void validationSBOM(string xmlfile)
        {
            // Reset first because the form instance is reused, so a failure from an earlier file
            // must not block this one.
            xmlValidatResult = true;
            // The XSD comes from an embedded resource named by namespace and file name;
            // XsdValidationEventCallback receives any problems found while parsing the schema
            // itself.
            var mySchemaStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("mjcheck4.SbomSchema.xsd");
            var mySchemaEventHandler = new ValidationEventHandler(XsdValidationEventCallback);
            var mySchema = XmlSchema.Read(mySchemaStream, mySchemaEventHandler);

            var myXmlSchemaSet = new XmlSchemaSet();
            myXmlSchemaSet.Add(mySchema);

            var myXmlDocument = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs or entities
            // that the file refers to.
            myXmlDocument.XmlResolver = null;
            myXmlDocument.Schemas.Add(myXmlSchemaSet);

            try
            {
                // Load checks only well-formedness; a malformed file is reported as E014_F001, the
                // flag is cleared and validation is skipped.
                myXmlDocument.Load(xmlfile);
            }
            catch (XmlException)
            {
                MessageBox.Show(errMsg["E014_F001"].ToString(), "E014_F001", MessageBoxButtons.OK);
                this.xmlValidatResult = false;
                return;
            }

            try
            {
                // Because a handler is passed, each schema error goes to
                // XmlValidationEventEventHandler instead of stopping validation, so a file with
                // several errors can raise several message boxes. The catch reports an exception
                // that still escapes Validate, with its message appended.
                myXmlDocument.Validate(new ValidationEventHandler(XmlValidationEventEventHandler));
            }
            catch (XmlSchemaValidationException e)
            {
                MessageBox.Show(errMsg["E014_F002"].ToString() + "\r\n" + e.Message.ToString(), "E014_F002", MessageBoxButtons.OK);
                this.xmlValidatResult = false;
                return;
            }

        }

        /// <summary>
        /// Handles events raised while reading the embedded XSD. Warnings are ignored; anything
        /// else shows E014_F002 with the parser's message and clears xmlValidatResult.
        /// </summary>
        private void XsdValidationEventCallback(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                return;
            }
            else
            {

                MessageBox.Show(errMsg["E014_F002"].ToString() + "\r\n" + e.Message.ToString(), "E014_F002", MessageBoxButtons.OK);
                this.xmlValidatResult = false;
                return;

            }
        }

        /// <summary>
        /// Xmlのバリデート
        /// </summary>
        private void XmlValidationEventEventHandler(object sender, ValidationEventArgs e)
        {
            // Warnings pass. An Error-severity event shows E014_F002 without detail text and marks
            // the file as failed, which keeps importSBOM from running.
            if (e.Severity == XmlSeverityType.Warning)
            {
                return;
            }
            else
            {

                MessageBox.Show(errMsg["E014_F002"].ToString(), "E014_F002", MessageBoxButtons.OK);
                this.xmlValidatResult = false;
                return;

            }
        }

        /// <summary>
        /// SBOMファイルのインポート
        /// </summary>
        /// <param name="filename">SBOMファイルパス</param>
        private void importSBOM(String filename)
        {
            // Only XmlException is caught here, and it is reported as E014_F001.
            try
            {
                // Used with a count of 1, so only the first match, the leading cpe:2.3: header, is
                // rewritten to cpe:/.
                Regex check = new Regex("cpe:2.3:");
                IXmlLineInfo lineInfo = null;
                // Source lines of Link elements whose href could not become a row. Problems with
                // the root tagId are not added here; they only stop the root row.
                List<string> cpeErrLine = new List<string>();

                // SetLineInfo gives each element its source line, which the Link loop reads
                // through IXmlLineInfo for the error report.
                XElement rootItem = XElement.Load(filename, LoadOptions.SetLineInfo);

                
                string tagId = rootItem.Attribute("tagId").Value;
                // Cleared when the root tagId fails a check; the root row is added only while this
                // stays true.
                Boolean checkExpression = true;

                if (!string.IsNullOrWhiteSpace(tagId))
                {
                    string tagId_tmp = tagId;

                    string tagIdcheck = tagId_tmp;
                    string cpeHeader = string.Empty;

                    // The "swid: " test must come before "swid:", because the shorter prefix also
                    // matches and would leave a leading space. Two copies are kept: cpeHeader for
                    // the checks and tagId_tmp for finding escaped colons.
                    if (tagIdcheck.StartsWith("cpe:"))
                    {
                        cpeHeader = tagIdcheck;

                    }
                    else if (tagIdcheck.StartsWith("swid: "))
                    {
                        cpeHeader = tagIdcheck.Remove(0, "swid: ".Length);
                        tagId_tmp = tagId_tmp.Remove(0, "swid: ".Length);
                    }
                    else if (tagIdcheck.StartsWith("swid:"))
                    {
                        cpeHeader = tagIdcheck.Remove(0, "swid:".Length);
                        tagId_tmp = tagId_tmp.Remove(0, "swid:".Length);
                    }

                    else
                    {
                        checkExpression = false;
                    }

                    // Colons are counted as the length lost when they are removed. More than two
                    // are needed to reach vendor and product, so cpe:/a:acme:tool (4 colons)
                    // passes and cpe:/a:acme (2) is skipped.
                    if (cpeHeader.Length - cpeHeader.Replace(":", "").Length > 2)
                    {
                        if (checkExpression)
                        {
                            // Backslash escapes become percent codes in both copies so an escaped
                            // colon no longer splits fields; for example, cpe:2.3:a:foo\:bar:tool
                            // becomes cpe:2.3:a:foo%3abar:tool.
                            if (cpeHeader.Contains(@"\"))
                            {
                                cpeHeader = cpeHeader.Replace(@"\!", "%21").Replace("\\\"", "%22").Replace(@"\#", "%23")
                                                     .Replace(@"\$", "%24").Replace(@"\%", "%25").Replace(@"\&", "%26")
                                                     .Replace(@"\'", "%27").Replace(@"\(", "%28").Replace(@"\)", "%29")
                                                     .Replace(@"\*", "%2a").Replace(@"\+", "%2b").Replace(@"\,", "%2c")
                                                     .Replace(@"\/", "%2f").Replace(@"\:", "%3a").Replace(@"\;", "%3b")
                                                     .Replace(@"\<", "%3c").Replace(@"\=", "%3d").Replace(@"\>", "%3e")
                                                     .Replace(@"\?", "%3f").Replace(@"\@", "%40").Replace(@"\[", "%5b")
                                                     .Replace(@"\\", "%5c").Replace(@"\]", "%5d").Replace(@"\^", "%5e")
                                                     .Replace(@"\`", "%60").Replace(@"\{", "%7b").Replace(@"\|", "%7c")
                                                     .Replace(@"\}", "%7d").Replace(@"\~", "%7e");
                                tagId_tmp = tagId_tmp.Replace(@"\!", "%21").Replace("\\\"", "%22").Replace(@"\#", "%23")
                                                     .Replace(@"\$", "%24").Replace(@"\%", "%25").Replace(@"\&", "%26")
                                                     .Replace(@"\'", "%27").Replace(@"\(", "%28").Replace(@"\)", "%29")
                                                     .Replace(@"\*", "%2a").Replace(@"\+", "%2b").Replace(@"\,", "%2c")
                                                     .Replace(@"\/", "%2f").Replace(@"\:", "%3a").Replace(@"\;", "%3b")
                                                     .Replace(@"\<", "%3c").Replace(@"\=", "%3d").Replace(@"\>", "%3e")
                                                     .Replace(@"\?", "%3f").Replace(@"\@", "%40").Replace(@"\[", "%5b")
                                                     .Replace(@"\\", "%5c").Replace(@"\]", "%5d").Replace(@"\^", "%5e")
                                                     .Replace(@"\`", "%60").Replace(@"\{", "%7b").Replace(@"\|", "%7c")
                                                     .Replace(@"\}", "%7d").Replace(@"\~", "%7e");
                            }

                            // Only the a, o and h parts in 2.3 form, and the a, o, h, empty and *
                            // parts in cpe:/ form, go on; any other root tagId adds nothing and
                            // reports nothing.
                            if (cpeHeader.StartsWith("cpe:2.3:a:") || cpeHeader.StartsWith("cpe:2.3:o:") || cpeHeader.StartsWith("cpe:2.3:h") || cpeHeader.StartsWith("cpe:/a:") || cpeHeader.StartsWith("cpe:/o:") || cpeHeader.StartsWith("cpe:/h:") || cpeHeader.StartsWith("cpe:/:") || cpeHeader.StartsWith("cpe:/*:"))
                            {
                                if (cpeHeader.StartsWith("cpe:2.3:"))
                                {
                                    // cpe:2.3:a:foo%3abar:tool:1.0 becomes
                                    // cpe:/a:foo%3abar:tool:1.0, so both forms share the layout
                                    // cpe, part, vendor, product after a split on colons.
                                    cpeHeader = check.Replace(cpeHeader, "cpe:/", 1);
                                    tagId_tmp = check.Replace(tagId_tmp, "cpe:/", 1);

                                    List<string> fstList = cpeHeader.Split(new[] { ':' }).ToList();
                                    // Lower-case %3a is raised to %3A and any remaining \: becomes
                                    // a tab, so an escaped colon in vendor or product shows as a
                                    // marker in sndList without creating an extra field.
                                    tagId_tmp = tagId_tmp.Replace("%3a", "%3A").Replace(@"\:", "\t");
                                    List<string> sndList = tagId_tmp.Split(new[] { ':' }).ToList();

                                    if (sndList.Count > 3)
                                    {
                                        // When vendor or product holds an escaped colon, the
                                        // header is rebuilt from cpe and part of cpeHeader plus
                                        // vendor and product of the marked copy; the example above
                                        // becomes cpe:/a:foo%3Abar:tool.
                                        if (sndList[2].Contains("%3A") || sndList[3].Contains("%3A") ||
                                                                                    sndList[2].Contains("\t") || sndList[3].Contains("\t"))
                                        {
                                            cpeHeader = fstList[0] + ":" + fstList[1] + ":";
                                            cpeHeader = cpeHeader + sndList[2] + ":" + sndList[3];
                                        }
                                    }
                                    else
                                    {
                                        // Fewer than four fields means there is no vendor and
                                        // product, so the root row is dropped.
                                        checkExpression = false;
                                    }
                                }
                                else
                                {
                                    // A tagId already in cpe:/ form gets the same escaped-colon
                                    // handling, without the header rewrite.
                                    List<string> fstList = cpeHeader.Split(new[] { ':' }).ToList();
                                    tagId_tmp = tagId_tmp.Replace("%3a", "%3A").Replace(@"\:", "\t");
                                    List<string> sndList = tagId_tmp.Split(new[] { ':' }).ToList();

                                    if (sndList.Count > 3)
                                    {
                                        if (sndList[2].Contains("%3A") || sndList[3].Contains("%3A") ||
                                                                                    sndList[2].Contains("\t") || sndList[3].Contains("\t"))
                                        {
                                            cpeHeader = fstList[0] + ":" + fstList[1] + ":";
                                            cpeHeader = cpeHeader + sndList[2] + ":" + sndList[3];
                                        }

                                    }
                                    else
                                    {
                                        checkExpression = false;
                                    }
                                }

                                // Only the first four fields are kept: cpe:/a:acme:tool:1.0:en
                                // splits into cpe, /a, acme, tool, 1.0, en and is cut to cpe, /a,
                                // acme, tool, so version and later fields never reach the table.
                                List<string> cpeColonList = cpeHeader.Split(new[] { ':' }).ToList();

                                if (cpeColonList.Count() > 4)
                                {
                                    cpeColonList.RemoveRange(4, cpeColonList.Count() - 4);
                                }

                                if (cpeColonList.Count() > 3)
                                {
                                    // An empty or * vendor or product is rejected, since the row
                                    // would then name no specific product.
                                    if (cpeColonList[2].Equals(string.Empty) || cpeColonList[3].Equals(string.Empty) || cpeColonList[2].Equals("*") || cpeColonList[3].Equals("*"))
                                    {
                                        checkExpression = false;

                                    }
                                    else
                                    {
                                        if (checkExpression)
                                        {

                                            // Literal * and + left in vendor or product become %2a
                                            // and %2b, the same codes as their escaped forms. Tab
                                            // markers become %3a when the row is joined, so
                                            // cpe:/a:acme:tool is stored as is.
                                            cpeColonList[2] = cpeColonList[2].Replace("*", "%2a");
                                            cpeColonList[3] = cpeColonList[3].Replace("*", "%2a");
                                            cpeColonList[2] = cpeColonList[2].Replace("+", "%2b");
                                            cpeColonList[3] = cpeColonList[3].Replace("+", "%2b");
                                            addProctListDT.Rows.Add(string.Join(":", cpeColonList).Replace("\t", "%3a"));

                                        }
                                    }
                                }

                            }


                        }

                    }

                }

                // Each child name is cut to its local part first so that the Link test below
                // matches whatever XML namespace the file uses; only the in-memory tree changes.
                foreach (XElement tmpItem in rootItem.Elements())
                {
                    tmpItem.Name = tmpItem.Name.LocalName;
                }

                foreach (XElement childItem in rootItem.Elements())
                {
                    // The current element is kept as IXmlLineInfo so that its LineNumber can be
                    // recorded for any href that is rejected.
                    lineInfo = childItem;


                    if (childItem.Name.ToString().Equals("Link"))
                    {
                        string hreftag = childItem.Attribute("href").Value;
                        string hrefStr_tmp = hreftag;

                        string hrefStr = string.Empty;

                        // Prefix handling matches the root tagId, but a rejected href records the
                        // element's line and moves on to the next child instead of being dropped
                        // silently.
                        if (hrefStr_tmp.StartsWith("cpe:"))
                        {
                            hrefStr = hrefStr_tmp;

                        }
                        else if (hrefStr_tmp.StartsWith("swid: "))
                        {
                            hrefStr = hrefStr_tmp.Remove(0, "swid: ".Length);
                            hreftag = hreftag.Remove(0, "swid: ".Length);
                        }
                        else if (hrefStr_tmp.StartsWith("swid:"))
                        {
                            hrefStr = hrefStr_tmp.Remove(0, "swid:".Length);
                            hreftag = hreftag.Remove(0, "swid:".Length);
                        }

                        else
                        {
                            cpeErrLine.Add(lineInfo.LineNumber.ToString());
                            continue;
                        }

                        // An href with fewer than three colons has its line recorded as an error.
                        if (hrefStr.Length - hrefStr.Replace(":", "").Length > 2)
                        {
                            if (hrefStr.Contains(@"\"))
                            {
                                hrefStr = hrefStr.Replace(@"\!", "%21").Replace("\\\"", "%22").Replace(@"\#", "%23")
                                                     .Replace(@"\$", "%24").Replace(@"\%", "%25").Replace(@"\&", "%26")
                                                     .Replace(@"\'", "%27").Replace(@"\(", "%28").Replace(@"\)", "%29")
                                                     .Replace(@"\*", "%2a").Replace(@"\+", "%2b").Replace(@"\,", "%2c")
                                                     .Replace(@"\/", "%2f").Replace(@"\:", "%3a").Replace(@"\;", "%3b")
                                                     .Replace(@"\<", "%3c").Replace(@"\=", "%3d").Replace(@"\>", "%3e")
                                                     .Replace(@"\?", "%3f").Replace(@"\@", "%40").Replace(@"\[", "%5b")
                                                     .Replace(@"\\", "%5c").Replace(@"\]", "%5d").Replace(@"\^", "%5e")
                                                     .Replace(@"\`", "%60").Replace(@"\{", "%7b").Replace(@"\|", "%7c")
                                                     .Replace(@"\}", "%7d").Replace(@"\~", "%7e");
                                hreftag = hreftag.Replace(@"\!", "%21").Replace("\\\"", "%22").Replace(@"\#", "%23")
                                                     .Replace(@"\$", "%24").Replace(@"\%", "%25").Replace(@"\&", "%26")
                                                     .Replace(@"\'", "%27").Replace(@"\(", "%28").Replace(@"\)", "%29")
                                                   .Replace(@"\*", "%2a").Replace(@"\+", "%2b").Replace(@"\,", "%2c")
                                                     .Replace(@"\/", "%2f").Replace(@"\:", "%3a").Replace(@"\;", "%3b")
                                                     .Replace(@"\<", "%3c").Replace(@"\=", "%3d").Replace(@"\>", "%3e")
                                                     .Replace(@"\?", "%3f").Replace(@"\@", "%40").Replace(@"\[", "%5b")
                                                     .Replace(@"\\", "%5c").Replace(@"\]", "%5d").Replace(@"\^", "%5e")
                                                     .Replace(@"\`", "%60").Replace(@"\{", "%7b").Replace(@"\|", "%7c")
                                                     .Replace(@"\}", "%7d").Replace(@"\~", "%7e");
                            }

                            // Accepted part prefixes match the root check; any other href is
                            // reported by its line.
                            if (hrefStr.StartsWith("cpe:2.3:a:") || hrefStr.StartsWith("cpe:2.3:o:") || hrefStr.StartsWith("cpe:2.3:h") || hrefStr.StartsWith("cpe:/a:") || hrefStr.StartsWith("cpe:/o:") || hrefStr.StartsWith("cpe:/h:") || hrefStr.StartsWith("cpe:/:") || hrefStr.StartsWith("cpe:/*:"))
                            {
                                if (hrefStr.StartsWith("cpe:2.3:"))
                                {
                                    // A 2.3 header is rewritten to cpe:/ in both copies before
                                    // splitting, as for the root tagId.
                                    hrefStr = check.Replace(hrefStr, "cpe:/", 1);
                                    hreftag = check.Replace(hreftag, "cpe:/", 1);

                                    List<string> fstList = hrefStr.Split(new[] { ':' }).ToList();
                                    hreftag = hreftag.Replace("%3a", "%3A").Replace(@"\:", "\t");
                                    List<string> sndList = hreftag.Split(new[] { ':' }).ToList();

                                    // Fewer than four fields in the marked copy records the line;
                                    // the cut and the checks below still run on hrefStr.
                                    if (sndList.Count > 3)
                                    {
                                        if (sndList[2].Contains("%3A") || sndList[3].Contains("%3A") ||
                                                                                    sndList[2].Contains("\t") || sndList[3].Contains("\t"))
                                        {
                                            hrefStr = fstList[0] + ":" + fstList[1] + ":";
                                            hrefStr = hrefStr + sndList[2] + ":" + sndList[3];
                                        }
                                    }
                                    else
                                    {
                                        cpeErrLine.Add(lineInfo.LineNumber.ToString());
                                    }
                                }
                                else
                                {
                                    List<string> fstList = hrefStr.Split(new[] { ':' }).ToList();
                                    hreftag = hreftag.Replace("%3a", "%3A").Replace(@"\:", "\t");
                                    List<string> sndList = hreftag.Split(new[] { ':' }).ToList();

                                    if (sndList.Count > 3)
                                    {
                                        if (sndList[2].Contains("%3A") || sndList[3].Contains("%3A") ||
                                                                                    sndList[2].Contains("\t") || sndList[3].Contains("\t"))
                                        {
                                            hrefStr = fstList[0] + ":" + fstList[1] + ":";
                                            hrefStr = hrefStr + sndList[2] + ":" + sndList[3];
                                        }
                                    }
                                    else
                                    {
                                        cpeErrLine.Add(lineInfo.LineNumber.ToString());
                                    }
                                }

                                List<string> cpeColonList = hrefStr.Split(new[] { ':' }).ToList();

                                if (cpeColonList.Count() > 4)
                                {
                                    cpeColonList.RemoveRange(4, cpeColonList.Count() - 4);
                                }

                                if (cpeColonList.Count() > 3)
                                {
                                    // An empty or * vendor or product records the line instead of
                                    // adding a row.
                                    if (cpeColonList[2].Equals(string.Empty) || cpeColonList[3].Equals(string.Empty) || cpeColonList[2].Equals("*") || cpeColonList[3].Equals("*"))
                                    { 
                                        cpeErrLine.Add(lineInfo.LineNumber.ToString());
                                    }
                                    else
                                    {
                                        
                                        cpeColonList[2] = cpeColonList[2].Replace("*", "%2a");
                                        cpeColonList[3] = cpeColonList[3].Replace("*", "%2a");
                                        cpeColonList[2] = cpeColonList[2].Replace("+", "%2b");
                                        cpeColonList[3] = cpeColonList[3].Replace("+", "%2b");
                                        // Adds the shortened name, for example cpe:/a:acme:tool,
                                        // with any tab marker turned back into %3a.
                                        addProctListDT.Rows.Add(string.Join(":", cpeColonList).Replace("\t", "%3a"));

                                    }
                                }
                            }
                            else
                            {
                                cpeErrLine.Add(lineInfo.LineNumber.ToString());
                            }
                        }
                        else
                        {
                            cpeErrLine.Add(lineInfo.LineNumber.ToString());
                        }
                    }
                }

                // All rejected Link lines appear in one message after the E014_F003 text. Joining
                // with the suffix and a line break, then appending the suffix once more, puts each
                // number such as 12 and 15 on its own line; rows from other elements are still
                // handed over.
                if (cpeErrLine.Count > 0)
                {
                    MessageBox.Show(errMsg["E014_F003"].ToString() + String.Join("行目\r\n", cpeErrLine) + "行目", "E014_F003", MessageBoxButtons.OK);
                }

            }
            catch (XmlException)
            {
                // Uses the same code as a load failure in validationSBOM; the click handler still
                // hands over the table afterwards.
                MessageBox.Show(errMsg["E014_F001"].ToString(), "E014_F001", MessageBoxButtons.OK);
            }
        }
        #endregion

        #region イベント
        //戻るボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            // Hides instead of closing, so this instance and its controls are kept.
            this.Hide();
            mainForm.getFormAddVulMain().Show();
        }

        //登録ボタン押下時処理
        private void colorButtonRegistSBOM_Click(object sender, EventArgs e)
        {
            // File.Exists is false for an empty or missing path, so both cases show E014_F004 and
            // stop here.
            if(!File.Exists(textBoxFileName.Text))
            {
                MessageBox.Show(errMsg["E014_F004"].ToString(), "E014_F004", MessageBoxButtons.OK);
                return;
            }

            if (!string.IsNullOrEmpty(textBoxFileName.Text))
            {
                validationSBOM(textBoxFileName.Text);

                // Import runs only if validation passed. On failure the steps below still run and
                // pass on an empty table, because rows are cleared on Shown and after each
                // hand-off.
                if (this.xmlValidatResult.Equals(true))
                {
                    importSBOM(textBoxFileName.Text);
                }

                //プロダクトリストに追加後pCPE登録へ
                this.Hide();
                // The DataTable is passed by reference and its rows are cleared right after this
                // call, so any rows the receiving form needs must be read during productAddSBOM.
                mainForm.getFormAddVulMain().productAddSBOM(addProctListDT);
                this.textBoxFileName.Text = string.Empty;
                this.addProctListDT.Rows.Clear();

                mainForm.getFormAddVulMain().Show();
            }
        }

        //ファイル選択ボタン押下時処理
        private void colorButtonFileRead_Click(object sender, EventArgs e)
        {

            // A new dialog is built on every click; it starts on the desktop, lists only .swidtag
            // files, and cancelling leaves the current path unchanged.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            //InitialDirectory
            openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            //Filter
            openFileDialog1.Filter = "swidファイル(*.swidtag)|*.swidtag";
            //FilterIndex
            openFileDialog1.FilterIndex = 1;
            //Title
            openFileDialog1.Title = "ファイルを選択してください";
            //RestoreDirectory
            openFileDialog1.RestoreDirectory = true;
            //CheckFileExists
            openFileDialog1.CheckFileExists = true;
            //CheckPathExists
            openFileDialog1.CheckPathExists = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The text box is read-only, so this dialog is where the path for the register
                // step gets set.
                this.textBoxFileName.Text = openFileDialog1.FileName;
            }

        }

        //sbom画面表示時処理
        private void FormAddSBOM_Shown(object sender, EventArgs e)
        {
            // The form starts empty each time it appears, since the hidden instance is reused and
            // would otherwise keep the last path and rows.
            this.textBoxFileName.Text = string.Empty;
            this.addProctListDT.Rows.Clear();
        }

        //画面×ボタン押下時処理
        private void FormAddSBOM_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close, such as the title bar close box, is turned into hiding and a
            // return to the other form with Cancel set; closes for other reasons, such as
            // application exit, go ahead.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                this.Hide();
                mainForm.getFormAddVulMain().Show();
                e.Cancel = true;
            }
        }
        #endregion
    }
}
