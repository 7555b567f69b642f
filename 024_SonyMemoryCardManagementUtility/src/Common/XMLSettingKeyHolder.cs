/*
 * Stores one setting value as the text of an entry element in the XML file named by its path. The
 * constructor turns the parent path plus the key into the path of the entry itself. Each operation
 * reloads the whole file, finds that entry through XMLSettingPath.GetNode, and saves the whole
 * file again after a change. Reads never create anything, so a missing file or entry yields null.
 * Writes create the file with an empty root and any missing entries on the way. Errors are logged
 * and swallowed; SetStringValueForCheck also reports success.
 */
using System;
using System.Xml;
using System.IO;

namespace Sony.MemoryCardManagementUtility.Common
{
    internal class XMLSettingKeyHolder : SettingKeyHolder
    {
        public XMLSettingPath Self { get; set; }

        public XMLSettingKeyHolder(XMLSettingPath parent, string key)
        {
            // 親のルートを1回辿って子供までいく
            this.Self = parent.SubPath(key) as XMLSettingPath;
        }

        private void createNewDocument()
        {
            // 書き込み場所にファイルを作る
            using (StreamWriter stream = new StreamWriter(this.Self.FilePath))
            {
                // The StreamWriter above replaces any existing file. The result holds only an XML
                // declaration and an empty element named XMLRootNodeTag, which GetNode returns for
                // the top path.
                using (XmlTextWriter xtw = new XmlTextWriter(stream))
                {
                    xtw.Formatting = Formatting.Indented;
                    xtw.WriteStartDocument();

                    xtw.WriteStartElement(XMLSettingPath.XMLRootNodeTag);
                    xtw.WriteEndElement();

                    xtw.WriteEndDocument();
                }
            }
        }

        private bool isDocumentExists()
        {
            // ファイルの存在可否
            return File.Exists(this.Self.FilePath);
        }

        private XmlDocument  loadDocument(bool isAllowNewFile=false)
        {
            XmlDocument doc = new XmlDocument();

            // 存在を確認
            if( isAllowNewFile && !this.isDocumentExists())
            {
                // Only writers pass true, so reading never creates the file.
                this.createNewDocument();
            }

            // A file that exists but is not well-formed XML throws XmlException here.
            doc.Load(this.Self.FilePath);

            return doc;
        }

        private void saveDocument(XmlDocument doc)
        {
            if (doc != null)
            {
                doc.Save(this.Self.FilePath);
            }
        }

        public override string GetStringValue()
        {
            string result = null;
            try
            {
                // Checking first turns a missing file into a plain null instead of a load failure.
                if (this.isDocumentExists())
                {
                    XmlDocument document = this.loadDocument();
                    XmlNode node = this.Self.GetNode(document);
                    if (node != null)
                    {
                        // InnerText joins the text of all descendants, so an entry that also holds
                        // child entries returns their text run together.
                        result = node.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
            }

            return result;
        }

        public override int? GetIntValue()
        {
            int? result = null;

            string strValue = this.GetStringValue();
            if (strValue != null)
            {
                try
                {
                    // Text such as "12a" or "" fails to parse, is logged, and null is returned as
                    // if the value were unset.
                    result = int.Parse(strValue);
                }
                catch (Exception ex)
                {
                    SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
                }
            }

            return result;
        }

        public override void SetStringValue(string value)
        {
            try
            {
                XmlDocument document = this.loadDocument(true);
                XmlNode node = this.Self.GetNode(document, true);
                // Setting InnerText replaces every child node of the entry, including any nested
                // entries.
                node.InnerText = value;
                this.saveDocument(document);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
            }
        }

        public override void SetIntValue(int value)
        {
            // Stored as decimal text, which GetIntValue turns back into a number with int.Parse.
            this.SetStringValue(value.ToString());
        }

        public override void ForceInitialize()
        {
            // まだ起動した事ない人が初めて起動したときだけ通る
            // ファイルの削除処理
            try
            {
                // Deleting a file that does not exist does not throw, so this also works on a
                // fresh install; every setting in the file is lost.
                File.Delete(this.Self.FilePath);
                this.createNewDocument();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
            }
        }

        /// <summary>
        /// 初回起動のSetStringValueだけは失敗する可能性があるのでチェックできるようにする
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetStringValueForCheck(string value)
        {
            try
            {
                // Same steps as SetStringValue; returns true only when load, node creation and
                // save all succeed.
                XmlDocument document = this.loadDocument(true);
                XmlNode node = this.Self.GetNode(document, true);
                node.InnerText = value;
                this.saveDocument(document);
                return true;
            }
            catch (System.Xml.XmlException ex)
            {
                // A corrupt file surfaces as XmlException and is logged with its own tag, apart
                // from other failures.
                SxSDebugLog.WriteLine("Setting file load error1.", "Setting file load error1.");
                SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("Setting file load error2.", "Setting file load error2.");
                SxSDebugLog.WriteLine(ex.ToString(), OutputExceptionMessage(ex));
            }
            return false;
        }

        private string OutputExceptionMessage(Exception ex)
        {
            // Used as the release message for SxSDebugLog, so release logs carry only the
            // exception type and message, without the stack trace.
            return ex.GetType().ToString() + " " +ex.Message;
        }
    }
}
