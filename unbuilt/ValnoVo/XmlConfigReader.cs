using System;
using System.Collections.Generic;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Walks an XML tree through a current-node cursor. Each Enter call saves the attribute mode
    /// and has to be matched by ExitState.
    /// </summary>
    abstract class XmlConfigReader
    {
        protected XmlDocument document;
        protected XmlNode currentNode;
        private bool attributes;
        private Stack<bool> attrStack;
        protected ValnoVo.Data.ISecureText secureText;
        protected ValnoVo.Data.PersWrapperFlags persistFlags;

        protected XmlConfigReader()
        {
        }

        protected XmlConfigReader(XmlDocument doc, XmlNode root)
        {
            this.document = doc;
            this.currentNode = root;
        }

        protected XmlNode FindChild(string name)
        {
            foreach (XmlNode node in currentNode.ChildNodes)
            {
                // Child names match case-insensitively, and the first match wins when names
                // repeat.
                if (String.Compare(name, node.Name, true) == 0)
                {
                    return node;
                }
            }
            return null;
        }

        private void PushAttr()
        {
            if (attrStack == null)
            {
                attrStack = new Stack<bool>();
            }
            attrStack.Push(attributes);
        }

        public bool EnterChild(string name)
        {
            XmlNode node = FindChild(name);
            if (node == null)
            {
                return false;
            }

            PushAttr();
            currentNode = node;
            return true;
        }

        public bool EnterChildAt(int i)
        {
            // Negative indices are not checked and throw from ChildNodes.
            if (i >= currentNode.ChildNodes.Count)
            {
                return false;
            }

            PushAttr();
            currentNode = currentNode.ChildNodes[i];
            return true;
        }

        public bool IsAttributeMode
        {
            get { return attributes; }
        }

        public void SetAttributeMode(bool value)
        {
            attributes = value;
        }

        protected string ReadValue(string name)
        {
            // In attribute mode only attributes are read; child elements of the same name are
            // ignored, and the reverse holds too.
            if (attributes)
            {
                XmlAttribute attr = currentNode.Attributes[name];
                if (attr != null)
                {
                    return attr.Value;
                }
            }
            else
            {
                XmlNode node = FindChild(name);
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            return null;
        }

        /// <summary>
        /// Calling it without a matching Enter throws on the empty or uncreated stack.
        /// </summary>
        public void ExitState()
        {
            attributes = attrStack.Pop();
            this.currentNode = currentNode.ParentNode;
        }

        public int ChildCount
        {
            get { return currentNode.ChildNodes.Count; }
        }

        public ValnoVo.Data.ISecureText SecureText
        {
            get
            {
                return secureText;
            }
            set
            {
                secureText = value;
            }
        }
    }
}
