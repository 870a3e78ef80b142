using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Tracks a current XML node plus a stack of the attribute/element mode, so nested sections can
    /// be entered and left in matching pairs.
    /// </summary>
    abstract class XmlCursorBase
    {
        protected XmlDocument Document;
        protected XmlNode CurrentNode;
        private bool usingAttributes;
        private Stack<bool> stateStack;
        protected ISecureText Cipher;
        protected PersWrapperFlags WrapperFlags;

        protected XmlCursorBase()
        {
        }

        protected XmlCursorBase(XmlDocument document, XmlNode node)
        {
            Document = document;
            CurrentNode = node;
        }

        /// <summary>
        /// Matches element names case-insensitively and returns the first match, so duplicate names
        /// after the first are never reached; returns null when none match.
        /// </summary>
        protected XmlNode FindChildNode(string name)
        {
            IEnumerator _enumerator = CurrentNode.ChildNodes.GetEnumerator();
            while (_enumerator.MoveNext())
            {
                XmlNode _xmlNode = (XmlNode)_enumerator.Current;
                if (string.Compare(name, _xmlNode.Name, true) != 0)
                {
                    continue;
                }
                return _xmlNode;
            }
            return null;
        }

        private void PushState()
        {
            if (stateStack == null)
                stateStack = new Stack<bool>();
            stateStack.Push(usingAttributes);
        }

        /// <summary>
        /// On failure the state is left untouched, so callers must call PopState only after a true
        /// return.
        /// </summary>
        public bool EnterChild(string name)
        {
            XmlNode _child = FindChildNode(name);
            if (_child == null)
                return false;
            PushState();
            CurrentNode = _child;
            return true;
        }

        public bool EnterChildAt(int index)
        {
            // A negative index is not rejected here and reaches ChildNodes as is.
            if (index >= CurrentNode.ChildNodes.Count)
                return false;
            PushState();
            CurrentNode = CurrentNode.ChildNodes[index];
            return true;
        }

        public bool IsUsingAttributes()
        {
            return usingAttributes;
        }

        public void SetUsingAttributes(bool value)
        {
            usingAttributes = value;
        }

        /// <summary>
        /// Attribute mode reads only attributes and element mode only child elements; a value
        /// stored the other way reads as null.
        /// </summary>
        protected string ReadValue(string name)
        {
            if (usingAttributes)
            {
                XmlAttribute _xmlAttribute = CurrentNode.Attributes[name];
                if (_xmlAttribute != null)
                    return _xmlAttribute.Value;
            }
            else
            {
                XmlNode _node = FindChildNode(name);
                if (_node != null)
                    return _node.InnerText;
            }

            return null;
        }

        /// <summary>
        /// Restores the mode saved by the matching Enter call and moves back to the parent, which
        /// only matches the entered node when entry went one level deep.
        /// </summary>
        public void PopState()
        {
            usingAttributes = stateStack.Pop();
            CurrentNode = CurrentNode.ParentNode;
        }

        public int ChildCount()
        {
            return CurrentNode.ChildNodes.Count;
        }

        public ISecureText SecureText
        {
            get
            {
                return Cipher;
            }
            set
            {
                Cipher = value;
            }
        }
    }
}
