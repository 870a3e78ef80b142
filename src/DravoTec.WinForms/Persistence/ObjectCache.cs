using System.Collections.Generic;

namespace DravoTec.Designer
{
	internal sealed class ObjectCache
	{
		private Dictionary<long, object> objects;
		
		public ObjectCache()
		{
			objects = new Dictionary<long, object>();
		}

		public object GetObject(long id)
		{
			object tmp;
			objects.TryGetValue(id, out tmp);
			return tmp;
		}

		/// <summary>
		/// Reassigning an id replaces the earlier object instead of throwing.
		/// </summary>
		public void SetObject(object value, long id)
		{
			// make sure no exception is generated because the key already exists
			objects[id] = value;
		}
	}
}
