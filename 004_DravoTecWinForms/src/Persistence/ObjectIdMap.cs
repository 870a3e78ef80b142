namespace DravoTec.WinForms
{
	using System.Collections.Generic;

	/// <summary>
	/// Maps the ids written in a binary stream to the objects (and types and assemblies) already
	/// read, so a later reference to the same id yields the same instance.
	/// </summary>
	internal sealed class ObjectIdMap
	{
		private Dictionary<long, object> objects;

		public ObjectIdMap()
		{
			objects = new Dictionary<long, object>();
		}

		/// <summary>
		/// An id not seen yet gives null.
		/// </summary>
		public object GetObject(long id)
		{
			object value;
			objects.TryGetValue(id, out value);
			return value;
		}

		/// <summary>
		/// Reassigning an id replaces the earlier object.
		/// </summary>
		public void SetObject(object value, long id)
		{
			objects[id] = value;
		}
	}
}
