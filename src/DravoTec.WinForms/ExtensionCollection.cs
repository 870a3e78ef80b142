using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Galleries;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The extensions of a chart (Chart.Extensions): components that implement IExtensionX and
	/// paint, keyboard or mouse hooks, and extension galleries (IGalleryType). Each sub-type of an
	/// extension gallery gets a command id when the commands are built; that id is also the
	/// Gallery value that selects it.
	/// </summary>
	public sealed class ExtensionCollection : ICollection, IPersistable
	{
		private ArrayList items;
		private Hashtable galleries;
		private Chart chart;
		private EventHandler createObjectDelegate;

		private struct GalleryEntry
		{
			public IGalleryType galleryType;
			public int index;
		}

		public ExtensionCollection()
		{
			items = new ArrayList();
			galleries = new Hashtable();
		}

		internal ExtensionCollection(Chart chart) : this()
		{
			this.chart = chart;
		}

		/// <summary>
		/// Adds an extension. When the collection belongs to a chart, the extension is attached to
		/// it and its commands are added to the chart's commands.
		/// </summary>
		public void Add(object extension)
		{
			if (extension == null || items.Contains(extension))
				return;
			items.Add(extension);
			if (chart != null)
			{
				AttachItem(extension, chart);
				if (chart.ShouldSerializeCommands())
					InitializeCommands(extension, chart.Commands);
				chart.Repaint(RepaintFlags.Layout | RepaintFlags.All);
			}
		}

		/// <summary>
		/// Removes an extension and forgets the galleries it registered.
		/// </summary>
		public void Remove(object extension)
		{
			int index = items.IndexOf(extension);
			if (index < 0)
				return;
			items.RemoveAt(index);
			ArrayList keys = new ArrayList();
			foreach (DictionaryEntry de in galleries)
			{
				if (object.ReferenceEquals(((GalleryEntry)de.Value).galleryType, extension))
					keys.Add(de.Key);
			}
			foreach (object key in keys)
				galleries.Remove(key);
			if (chart != null)
			{
				IExtensionX ext = extension as IExtensionX;
				if (ext != null)
					ext.Attach(null);
				chart.Repaint(RepaintFlags.Layout | RepaintFlags.All);
			}
		}

		/// <summary>
		/// Returns the first extension of the given type, or null.
		/// </summary>
		public object Find(Type type)
		{
			foreach (object o in items)
			{
				if (type.IsInstanceOfType(o))
					return o;
			}
			return null;
		}

		public object this[int index]
		{
			get { return items[index]; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public void CopyTo(object[] array, int index)
		{
			items.CopyTo(array, index);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return items.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		/// <summary>
		/// Attaches every extension to the chart, or detaches them all when chart is null.
		/// </summary>
		internal void AttachChart(Chart chart)
		{
			this.chart = chart;
			foreach (object o in items)
				AttachItem(o, chart);
		}

		private static void AttachItem(object extension, Chart chart)
		{
			IExtensionX ext = extension as IExtensionX;
			if (ext != null)
				ext.Attach(chart);
			if (chart != null)
				AmbientUtils.SetAmbient(extension, chart);
		}

		/// <summary>
		/// Releases the collection from its chart. With notify set the extensions are told they
		/// are detached; without it (the chart disposes them next) they are only dropped.
		/// </summary>
		internal void Detach(bool notify)
		{
			if (notify)
			{
				foreach (object o in items)
				{
					IExtensionX ext = o as IExtensionX;
					if (ext != null)
						ext.Attach(null);
				}
			}
			chart = null;
			galleries.Clear();
			items.Clear();
		}

		/// <summary>
		/// Adds the commands of every extension, and one gallery command per sub-type of every
		/// extension gallery, to the chart's commands.
		/// </summary>
		internal void InitializeCommands(CommandCollection commands)
		{
			galleries.Clear();
			foreach (object o in items.ToArray())
				InitializeCommands(o, commands);
		}

		private void InitializeCommands(object extension, CommandCollection commands)
		{
			IExtensionX ext = extension as IExtensionX;
			if (ext != null)
				ext.InitializeCommands(commands);
			IGalleryType galleryType = extension as IGalleryType;
			if (galleryType != null && chart != null)
				ChartCommands.BuildGalleryCommands(chart, galleryType);
		}

		/// <summary>
		/// Records that the command (and gallery value) commandId selects sub-type index of the
		/// extension gallery.
		/// </summary>
		internal void RegisterGallery(int commandId, IGalleryType galleryType, int index)
		{
			GalleryEntry entry;
			entry.galleryType = galleryType;
			entry.index = index;
			galleries[commandId] = entry;
			// An extension gallery made the chart's gallery before the commands were built got no
			// gallery value (None, which the chart's files cannot load); it takes this one now.
			int order;
			if (chart != null && index == 0 && chart.GalleryAttributes == galleryType && GetGallery((int)chart.Gallery, out order) != galleryType)
				chart.AllSeries.ActivateGalleryType((Gallery)commandId, index, galleryType, galleryType as IGalleryTypeEx, true);
		}

		/// <summary>
		/// The extension gallery for a gallery value above the built-in ones, with its sub-type
		/// index; null when no extension registered the value.
		/// </summary>
		internal IGalleryType GetGallery(int gallery, out int galleryOrder)
		{
			object o = galleries[gallery];
			if (o == null)
			{
				galleryOrder = 0;
				return null;
			}
			GalleryEntry entry = (GalleryEntry)o;
			galleryOrder = entry.index;
			return entry.galleryType;
		}

		/// <summary>
		/// The gallery value (command id) registered for an extension gallery, taking the lowest
		/// sub-type; 0 when it has none.
		/// </summary>
		internal int GetGalleryValue(IGalleryType galleryType, out int index)
		{
			int gallery = 0;
			index = 0;
			foreach (DictionaryEntry de in galleries)
			{
				GalleryEntry entry = (GalleryEntry)de.Value;
				if (!object.ReferenceEquals(entry.galleryType, galleryType))
					continue;
				if (gallery == 0 || entry.index < index)
				{
					gallery = (int)de.Key;
					index = entry.index;
				}
			}
			return gallery;
		}

		/// <summary>
		/// The Gallery value of a built-in gallery object, or 0 for any other object.
		/// </summary>
		internal int GetBuiltInGallery(object galleryType)
		{
			if (galleryType is Line) return (int)Gallery.Lines;
			if (galleryType is Area) return (int)Gallery.Area;
			if (galleryType is Scatter) return (int)Gallery.Scatter;
			if (galleryType is Pie) return (int)Gallery.Pie;
			if (galleryType is Curve) return (int)Gallery.Curve;
			if (galleryType is Pareto) return (int)Gallery.Pareto;
			if (galleryType is Pyramid) return (int)Gallery.Pyramid;
			if (galleryType is Bubble) return (int)Gallery.Bubble;
			if (galleryType is Surface) return (int)Gallery.Surface;
			if (galleryType is Radar) return (int)Gallery.Radar;
			if (galleryType is HighLow) return (int)Gallery.HighLowClose;
			if (galleryType is Bar) return (int)Gallery.Bar;
			return 0;
		}

		/// <summary>
		/// Calls the method on every extension that implements the target interface, until one
		/// reports it handled the call. Returns true when one did.
		/// </summary>
		internal bool CallMethod(ExtensionTarget target, Enum method, object[] args)
		{
			foreach (object o in items.ToArray())
			{
				if (Call(o, target, method, args))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Calls the method on every extension that implements the target interface.
		/// </summary>
		internal void Invoke(ExtensionTarget target, Enum method, object[] args)
		{
			foreach (object o in items.ToArray())
				Call(o, target, method, args);
		}

		internal void Dispatch(ExtensionTarget target, Enum method, object[] args)
		{
			Invoke(target, method, args);
		}

		private static bool Call(object extension, ExtensionTarget target, Enum method, object[] args)
		{
			if (target == ExtensionTarget.Paint)
			{
				IPaintX paint = extension as IPaintX;
				if (paint == null)
					return false;
				IGraphicsEx gx = (IGraphicsEx)args[0];
				Rectangle rect = (Rectangle)args[1];
				bool flag = (bool)args[2];
				// The painters pass the scale's logical units as shorts.
				switch ((IPaintXMethod)method)
				{
				case IPaintXMethod.PaintBackground:
					return paint.PaintBackground(gx, rect, flag, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
				case IPaintXMethod.PaintBefore:
					return paint.PaintBefore(gx, rect, flag, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
				case IPaintXMethod.PaintAfter:
					return paint.PaintAfter(gx, rect, flag, Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
				case IPaintXMethod.PaintRecalc:
					return paint.PaintRecalc(gx, rect, flag);
				}
				return false;
			}
			if (target == ExtensionTarget.Keyboard)
			{
				IKeyboardX keyboard = extension as IKeyboardX;
				if (keyboard == null)
					return false;
				switch ((IKeyboardXMethod)method)
				{
				case IKeyboardXMethod.KeyDown:
					return keyboard.KeyDown((KeyEventArgs)args[0]);
				case IKeyboardXMethod.KeyUp:
					return keyboard.KeyUp((KeyEventArgs)args[0]);
				case IKeyboardXMethod.SetFocus:
					return keyboard.SetFocus((bool)args[0]);
				}
			}
			return false;
		}

		/// <summary>
		/// Sends a mouse event to the extensions that implement IMouseX, until one handles it.
		/// </summary>
		internal bool CallMouse(MouseEventArgs e, int message)
		{
			foreach (object o in items.ToArray())
			{
				IMouseX mouse = o as IMouseX;
				if (mouse == null)
					continue;
				bool handled;
				if (message == 0)
					handled = mouse.MouseDown(e);
				else if (message == 1)
					handled = mouse.MouseMove(e);
				else
					handled = mouse.MouseUp(e);
				if (handled)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The creation handler the persister used before this collection took over.
		/// </summary>
		internal EventHandler CreateObjectDelegate
		{
			get { return createObjectDelegate; }
			set { createObjectDelegate = value; }
		}

		/// <summary>
		/// While a slice is loaded, an object of a type this collection already holds is loaded
		/// into the existing extension instead of a new one.
		/// </summary>
		internal void HandleCreateObject(object sender, EventArgs e)
		{
			CreateSerializedObjectEventArgs args = e as CreateSerializedObjectEventArgs;
			if (args != null && args.Type != null)
			{
				foreach (object o in items)
				{
					if (o.GetType() == args.Type)
					{
						args.Object = o;
						return;
					}
				}
			}
			if (createObjectDelegate != null)
				createObjectDelegate(sender, e);
		}

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			int count = items.Count;
			pers.Serialize("Count", ref count, 0);
			// Each entry has a name of its own (the XML reader finds an element by its name).
			// When an extension's gallery stands in this list on its own (the map's, when the map
			// was given the chart), the License bit tells the extensions so: the map then keeps
			// its gallery out of its own entry and takes it from the list, with its regions read
			// again, when attached. A map only added to the list keeps its gallery in its entry.
			bool galleries = false;
			foreach (object o in items)
				galleries |= o is IGalleryType;
			pers.Serialize("Galleries", ref galleries, false);
			PersFlags flags = pers.Flags;
			if (galleries)
				pers.Flags |= PersFlags.License;
			if (saving)
			{
				for (int i = 0; i < count; i++)
				{
					pers.Serialize("Extension" + i, items[i], null, ObjFlags.Dynamic);
				}
				pers.Flags = flags;
				return;
			}
			ArrayList loaded = new ArrayList();
			for (int i = 0; i < count; i++)
			{
				object o = pers.Serialize("Extension" + i, null, null, ObjFlags.Dynamic);
				if (o != null)
					loaded.Add(o);
			}
			pers.Flags = flags;
			// Every new entry stands in the list before any is attached: the map takes its
			// gallery, a later entry, from the list when attached.
			ArrayList added = new ArrayList();
			foreach (object o in loaded)
			{
				if (!items.Contains(o))
				{
					items.Add(o);
					added.Add(o);
				}
			}
			if (chart != null)
			{
				foreach (object o in added)
					AttachItem(o, chart);
				// The chart's gallery, read before this list, may be the released extension's
				// (a template's map): it goes over to the loaded gallery of its type.
				object gallery = chart.GalleryAttributes;
				if (gallery is IGalleryType && !items.Contains(gallery) && Find(gallery.GetType()) != null)
					chart.GalleryAttributes = Find(gallery.GetType());
			}
		}

		public override string ToString()
		{
			return "Extensions";
		}
	}
}
