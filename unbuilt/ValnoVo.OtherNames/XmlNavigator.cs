using System;
using System.Xml;
using System.Collections.Generic;

using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Reads settings from an XML tree either as child elements or as attributes of the current
    /// node. Each Enter call that succeeds must be matched by exactly one PopState.
    /// </summary>
    internal abstract class XmlNavigator
    {
        protected XmlDocument document;
        protected XmlNode currentNode;
        private bool m_attribs;
        private Stack<bool> m_stack;
        protected XmlNavigator()
        {
        }
        protected XmlNavigator(XmlDocument doc, XmlNode node)
        {
            document = doc;
            currentNode = node;
        }
        /// <summary>
        /// Matches tag names without regard to case and returns the first match only; duplicates
        /// are ignored.
        /// </summary>
        protected XmlNode FindChild(string Tag)
        {
            foreach (XmlNode node in currentNode.ChildNodes)
            {
                if (String.Compare(Tag, node.Name, true) == 0)
                {
                    return node;
                }
            }
            return null;
        }
        private void PushNewContext()
        {
            if (m_stack == null)
            {
                m_stack = new Stack<bool>();
            }
            // Saves the attribute mode of the outer node so PopState can restore it after a child
            // changes it.
            m_stack.Push(m_attribs);
        }
        public bool EnterChild(string Node)
        {
            XmlNode node = FindChild(Node);
            if (node == null)
            {
                return false;
            }
            // The context is pushed only after the child is found, so a failed Enter needs no
            // PopState.
            PushNewContext();
            currentNode = node;
            return true;
        }

        /// <summary>
        /// Indexes include every child node type, such as text and comments, not only elements.
        /// </summary>
        public bool EnterChildAt(int index)
        {
            if (index >= currentNode.ChildNodes.Count)
            {
                return false;
            }
            PushNewContext();
            currentNode = currentNode.ChildNodes[index];
            return true;
        }

        public bool GetUseAttributes()
        {
            return m_attribs;
        }

        public void SetUseAttributes(bool value)
        {
            m_attribs = value;
        }

        /// <summary>
        /// Returns null when the setting is absent, and also when an attribute read is made on a
        /// node without attributes.
        /// </summary>
        protected string ReadValue(string Setting)
        {
            if (m_attribs)
            {
                XmlAttribute xa = currentNode.Attributes[Setting];
                if (xa != null)
                {
                    return xa.Value;
                }
            }
            else
            {
                XmlNode xn = FindChild(Setting);
                if (xn != null)
                {
                    return xn.InnerText;
                }
            }
            return null;
        }
        /// <summary>
        /// Calling this with no matching Enter throws, because the stack is empty, or null if
        /// nothing was ever pushed.
        /// </summary>
        public void PopState()
        {
            m_attribs = m_stack.Pop();
            currentNode = currentNode.ParentNode;
        }
        public int ChildCount
        {
            get
            {
                return currentNode.ChildNodes.Count;
            }
        }
        public ISecureText SecureText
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
        protected ISecureText secureText;
        protected PersWrapperFlags persFlags;
    }
}
