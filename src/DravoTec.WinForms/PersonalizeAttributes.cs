using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Lets the end user keep the changes made to a chart (gallery, colours, styles, titles ...):
	/// Save stores the chart's template in the user's isolated storage under a key made from the
	/// chart's name, Load brings it back, and RestoreDefault returns to the state the chart had
	/// before any personalization (kept by SetAsDefault).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PersonalizeAttributes : IPersistable, IDisposable
	{
		[Flags]
		private enum PersonalizeFlags
		{
			None = 0,
			Enabled = 1,
			AutoLoad = 2,
			AutoSave = 4,
			EnableRestore = 8,
		}

		private const PersonalizeFlags DefaultFlags = PersonalizeFlags.Enabled | PersonalizeFlags.EnableRestore;

		private Chart chart;
		private PersonalizeFlags flags;
		private byte[] defaultState;

		public PersonalizeAttributes()
		{
			flags = DefaultFlags;
		}

		internal PersonalizeAttributes(Chart chart) : this()
		{
			this.chart = chart;
		}

		internal void AttachChart(Chart chart)
		{
			this.chart = chart;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			flags = (PersonalizeFlags)persist.Serialize("Flags", flags, DefaultFlags);
		}

		public void Dispose()
		{
			defaultState = null;
			chart = null;
		}

		private bool GetFlag(PersonalizeFlags flag)
		{
			return (flags & flag) != 0;
		}

		private void SetFlag(PersonalizeFlags flag, bool value)
		{
			if (value)
				flags |= flag;
			else
				flags &= ~flag;
		}

		/// <summary>
		/// Whether the user may save and load personalized settings.
		/// </summary>
		[DefaultValue(true), NotifyParentProperty(true)]
		public bool Enabled
		{
			get { return GetFlag(PersonalizeFlags.Enabled); }
			set { SetFlag(PersonalizeFlags.Enabled, value); }
		}

		/// <summary>
		/// Whether the saved settings are loaded when the chart is first shown.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool AutoLoad
		{
			get { return Enabled && GetFlag(PersonalizeFlags.AutoLoad); }
			set { SetFlag(PersonalizeFlags.AutoLoad, value); }
		}

		/// <summary>
		/// Whether changed settings are saved when the chart's window goes away.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool AutoSave
		{
			get { return Enabled && GetFlag(PersonalizeFlags.AutoSave); }
			set { SetFlag(PersonalizeFlags.AutoSave, value); }
		}

		/// <summary>
		/// Whether the state before personalization is kept so that it can be restored.
		/// </summary>
		[DefaultValue(true), NotifyParentProperty(true)]
		public bool EnableRestore
		{
			get { return GetFlag(PersonalizeFlags.EnableRestore); }
			set { SetFlag(PersonalizeFlags.EnableRestore, value); }
		}

		/// <summary>
		/// Whether a default state was kept and can be restored.
		/// </summary>
		[Browsable(false)]
		public bool CanRestore
		{
			get { return defaultState != null; }
		}

		private string Key
		{
			get { return Chart.GetPersonalizedKey(chart.UniqueID); }
		}

		private static IsolatedStorageFile OpenStore()
		{
			return IsolatedStorageFile.GetUserStoreForAssembly();
		}

		/// <summary>
		/// Keeps the chart's current state as the one RestoreDefault returns to.
		/// </summary>
		public void SetAsDefault()
		{
			if (chart == null || !EnableRestore)
				return;
			MemoryStream stream = new MemoryStream();
			chart.Export(FileFormat.BinaryTemplate, stream);
			defaultState = stream.ToArray();
		}

		/// <summary>
		/// Saves the chart's settings for the current user. Returns false when they could not be
		/// stored.
		/// </summary>
		public bool Save()
		{
			if (chart == null || !Enabled)
				return false;
			try
			{
				using (IsolatedStorageFile store = OpenStore())
				using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Key, FileMode.Create, FileAccess.Write, store))
				{
					chart.Export(FileFormat.BinaryTemplate, stream);
				}
				return true;
			}
			catch (IsolatedStorageException)
			{
			}
			catch (IOException)
			{
			}
			catch (SecurityException)
			{
			}
			return false;
		}

		/// <summary>
		/// Loads the settings the current user saved for this chart. Returns false when there are
		/// none.
		/// </summary>
		public bool Load()
		{
			if (chart == null || !Enabled)
				return false;
			try
			{
				using (IsolatedStorageFile store = OpenStore())
				{
					if (store.GetFileNames(Key).Length == 0)
						return false;
					using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(Key, FileMode.Open, FileAccess.Read, store))
					{
						chart.Import(FileFormat.BinaryTemplate, stream);
					}
				}
				return true;
			}
			catch (IsolatedStorageException)
			{
			}
			catch (IOException)
			{
			}
			catch (SecurityException)
			{
			}
			return false;
		}

		/// <summary>
		/// Returns the chart to its state before personalization and forgets the saved settings.
		/// </summary>
		public void RestoreDefault()
		{
			if (chart == null)
				return;
			try
			{
				using (IsolatedStorageFile store = OpenStore())
				{
					if (store.GetFileNames(Key).Length != 0)
						store.DeleteFile(Key);
				}
			}
			catch (IsolatedStorageException)
			{
			}
			catch (SecurityException)
			{
			}
			if (defaultState != null)
			{
				chart.Import(FileFormat.BinaryTemplate, new MemoryStream(defaultState, false));
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
