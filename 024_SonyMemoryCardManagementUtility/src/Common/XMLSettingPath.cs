/*
 * Describes a place in the settings XML file as a chain of names leading back to a root path with
 * no parent. The root path stands for the document element. Every other level is an entry element,
 * nested inside the parent level's element, whose name attribute equals its Name. GetNode walks
 * the chain from the root down and, when allowed, creates missing entries on the way. All paths in
 * one chain share the same FilePath.
 */
using System.Linq;
using System.Xml;

namespace Sony.MemoryCardManagementUtility.Common
{
    internal class XMLSettingPath : SettingPath
    {
        internal const string XMLRootNodeTag = "root";
        internal const int XMLFileVersion = 0;
        private const string IDTagName = "entry";
        private const string IDAttribute = "name";

        public string FilePath { get; set; }
        public XMLSettingPath Parent { get; set; }
        public string Name { get; set; }

        public XMLSettingPath(string filepath, string name, XMLSettingPath parent = null)
        {
            this.FilePath = filepath;
            this.Parent = parent;
            this.Name = name;
        }

        protected override SettingPath  SubPathInner(string sub)
        {
            // The child keeps the same file and points back to this path, which is the link
            // GetNode follows.
            return new XMLSettingPath(this.FilePath, sub, this);
        }

        protected override SettingKey<T> SubKeyInner<T>(string key)
        {
            return new SettingKey<T>(new XMLSettingKeyHolder(this, key));
        }

        private XmlNode findFromChildren(XmlNode parent)
        {
            XmlNode result = null;
            foreach (XmlNode p in parent.ChildNodes)
            {
                // Each child of the parent node is read as an element carrying a name attribute; a
                // child without one makes this lookup throw. When names repeat, the first match
                // wins.
                if (p.Attributes[IDAttribute].Value == this.Name)
                {
                    result = p;
                    break;
                }
            }

            return result;
        }

        private XmlNode createAsChildren(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            
            // create node
            XmlNode node = doc.CreateElement(IDTagName);

            // create att
            XmlAttribute att = doc.CreateAttribute(IDAttribute);
            att.Value = this.Name;
            node.Attributes.Append(att);
            
            // New entries go after the parent's existing children, so creation order becomes file
            // order.
            parent.AppendChild(node);

            return node;
        }

        /// <summary>
        /// ドキュメントからノードを探す。
        /// 無かった場合は、isAllowNewNode = trueなら新規生成を試みる
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="isAllowNewNode"></param>
        /// <returns></returns>
        public XmlNode GetNode(XmlDocument doc, bool isAllowNewNode = false)
        {
            // 自分がもし親じゃなければ、親のノードから再帰的に探していく
            // 親がnullだった場合は、ドキュメントのルートノードを返す
            if (this.Parent == null)
            {
                // The root's own Name is never compared with the document element.
                return doc.DocumentElement;
            }

            // Resolves the parent first, so with isAllowNewNode true any missing ancestors are
            // created from the top down. Example: root, then "A", then "B" resolves to
            // root/entry[name=A]/entry[name=B].
            XmlNode parent = this.Parent.GetNode(doc, isAllowNewNode);
            // Without creation, one missing ancestor ends the search with null for every path
            // below it.
            if (parent == null)
            {
                // parentのどこかを探している途中一致するものがなかったで、探索終了
                return null;
            }

            // 親ノードから子を探す
            XmlNode node = this.findFromChildren(parent);

            // 見つからなかったが、newが可能ならば、作る
            if (node == null && isAllowNewNode)
            {
                node = this.createAsChildren(parent);
            }

            return node;
        }
    }

}
