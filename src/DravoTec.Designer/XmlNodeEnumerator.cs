/*
 * Walks the child nodes of one XML node. The instance is its own enumerable, so every
 * GetEnumerator call shares one cursor.
 */
using System.Collections;
using System.Xml;

namespace DravoTec.Designer
{
	sealed class XmlNodeEnumerator
		: IEnumerator, IEnumerable
	{
		public XmlNodeEnumerator(XmlNode stack)
		{
			_nodes = stack.ChildNodes;
		}

		object IEnumerator.Current
		{
			get
			{
				return _nodes[_index];
			}
		}

		bool IEnumerator.MoveNext()
		{
			++_index;

			if (_index >= _nodes.Count)
				return false;
			
			return true;
		}

		void IEnumerator.Reset()
		{
			_index = -1;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}

		XmlNodeList _nodes;
		/// <summary>
		/// Starts before the first node so the first MoveNext reaches index 0.
		/// </summary>
		int _index = -1;
	}
}
