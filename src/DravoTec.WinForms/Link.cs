/*
 * Holds one hyperlink's settings for a UI object: URL, target, post-back choice, reload and client
 * event scripts. Init binds the owning object and its link host and tells the host when a URL
 * exists. The Url setter recomputes whether the URL holds macros, and FinalUrl resolves the URL
 * through the host before expanding those macros. State persists through IPersistable, and
 * CloneFor copies the settings onto another object and host.
 */
using DravoTec.WinForms.Internal;

using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DravoTec.WinForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Link : ILink, IPersistable
	{
		#region Private members

		/// <summary>
		/// Bits packed into the single flags field; HasPostBack records the default PostBack value,
		/// which serialization and ShouldSerializePostBack compare against.
		/// </summary>
		private enum LinkFlags
		{
			PostBackFlag = 1,
			ExpandMacrosFlag = 2,
			ReloadFlag = 4,
			HasPostBack = 8,
			ForceCallback = 16
		}

		internal static class LinkCodes
		{
			public const char CodeC = 'C';
			public const char CodeP = 'P';
			public const char CodeA = 'A';
			public const char CodeU = 'U';
			public const char CodeH = 'H';
		}

		internal static class LinkSymbols
		{
			public const char SymbolP = 'P';
			public const char SymbolX = 'X';
			public const char SymbolY = 'Y';
			public const char SymbolB = 'B';
			public const char SymbolT = 'T';
			public const char SymbolG = 'G';
			public const char SymbolS = 'S';
			public const char SymbolD = 'D';
			public const char SymbolLowerS = 's';
			public const char SymbolE = 'E';
			public const char SymbolLowerT = 't';
		}

		private string url;
		private LinkFlags flags;
		private IUIObject obj;
		private string target;
		private ILinkHost host;
		private string postBackUrl;
		private string onmouseover;
		private string onmouseout;
		private string onclick;
		private string onmousedown;
		private string onmouseup;
		private string oncontextmenu;

		#endregion

		#region Public members

		///<summary>
		/// Creates a new instance of the <see cref="Link"/> class.
		///</summary>
		public Link()
		{
		}

		#endregion

		#region Internal members

		/// <summary>
		/// Setting HasPostBack together with PostBackFlag makes post-back both on and at its
		/// default, so ShouldSerializePostBack returns false until it is changed; this path goes
		/// through Init(owner, host), so ForceCallback stays clear.
		/// </summary>
		internal Link(IUIObject owner, ILinkHost host, bool forceCallback)
			: this()
		{
			Init(owner, host);

			if(forceCallback)
				flags |=  LinkFlags.HasPostBack | LinkFlags.PostBackFlag;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Init(IUIObject owner, ILinkHost host)
		{
			Init(owner, host, false);
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Init(IUIObject owner, ILinkHost host, bool forceCallback)
		{
			this.obj = owner;
			this.host = host;

			if(forceCallback)
				flags |= LinkFlags.ForceCallback;

			// Calculate the hyperlink properties that will be needed at run time.
			OnUpdated();
		}


		#endregion

		void IPersistable.Serialize(bool forReading, IPersistBase s)
		{
			s.Serialize("Url", ref url);
			s.Serialize("Target", ref target);
			s.Serialize("PostBackUrl", ref postBackUrl);
			s.Serialize("OnMouseOver", ref onmouseover);
			s.Serialize("OnMouseOut", ref onmouseout);
			s.Serialize("OnClick", ref onclick);
			s.Serialize("OnMouseDown", ref onmousedown);
			s.Serialize("OnMouseUp", ref onmouseup);
			s.Serialize("OnContextMenu", ref oncontextmenu);
			// In design mode Reload and PostBack are written as separate entries, with PostBack
			// defaulting to the HasPostBack bit; SetProperties then rebuilds ExpandMacrosFlag from
			// the url just read. Otherwise the whole flags value, that bit included, is serialized
			// as one number.
			if((s.Flags & PersFlags.Design) != 0)
			{
				uint flags = (uint)this.flags;
				flags = ChartUtils.SerializeFlags(s, "Reload", flags, (uint)LinkFlags.ReloadFlag, false, true);
				flags = ChartUtils.SerializeFlags(s, "PostBack", flags, (uint)LinkFlags.PostBackFlag, (this.flags & LinkFlags.HasPostBack) != 0, true);
				this.flags = (LinkFlags)flags;
				SetProperties();
			}
			else
				flags = (LinkFlags)s.Serialize(null, flags, (LinkFlags)0);
		}

		public override string ToString()
		{
			return "Hyperlink";
		}

		#region ILink members

		string ILink.FinalUrl
		{
			get
			{
				// Null or empty URLs are returned as they are, without consulting the host.
				if(string.IsNullOrEmpty(url))
					return url;	// Don't expand empty string.

				string macroExpandedUrl = url;

				if(host != null)
					macroExpandedUrl = host.ResolveUrl(url);

				return ExpandMacros(macroExpandedUrl);
			}
		}

		internal string GetExtensionKey()
		{
			return BuildExtensionKey(obj, host);
		}

		/// <summary>
		/// With name "Series1", a non-null tag and extension index 3, the key is "E,3,Series1";
		/// without a host or tag it is just the name, and with no object it is empty.
		/// </summary>
		internal static string BuildExtensionKey(IUIObject obj, ILinkHost host)
		{
			if(obj == null)
				return string.Empty;

			string name = obj.GetString(UIString.Name);
			object tag = obj.GetValue(UIValue.Tag);
			
			if(host == null || tag == null)
				return name;

			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
				LinkSymbols.SymbolE, host.GetExtensionIndex(tag), name);
		}

		/// <summary>
		/// Url is tested only for null, so an empty Url still makes the link non-empty, while event
		/// scripts count as absent when null or empty.
		/// </summary>
		bool ILink.IsEmpty
		{
			get
			{
				return
					url == null && !CanPostBack &&
					string.IsNullOrEmpty(onmouseout) &&
					string.IsNullOrEmpty(onclick) &&
					string.IsNullOrEmpty(onmousedown) &&
					string.IsNullOrEmpty(onmouseup) &&
					string.IsNullOrEmpty(onmouseover) &&
					string.IsNullOrEmpty(oncontextmenu);
			}
		}
		/// <summary>
		/// A non-empty URL takes precedence, so post-back is reported only when no URL is set.
		/// </summary>
		bool ILink.PostBack
		{
			get
			{
				return (string.IsNullOrEmpty(url) && PostBack);
			}
		}
		#endregion

		private bool CanPostBack
		{
			get
			{
				if(obj == null || host == null)
					return false;

				return PostBack;
			}
		}

		/// <summary>
		/// "a%20b" has '%' followed by a digit and gives false; "%NAME" gives true; a trailing '%'
		/// with nothing after it is not a macro.
		/// </summary>
		private static bool CheckMacros(string data)
		{
			if(data == null)
				return false;

			int i = 0;
			while((i = data.IndexOf('%', i)) >= 0)
			{
				// A percent sign followed by a digit is an escape, not a macro.
				if(i + 1 < data.Length && !char.IsDigit(data[i + 1]))
					return true;
				i++;
			}
			return false;
		}

		private void SetProperties()
		{
			// Clearing first ensures that replacing a macro URL with a plain one drops the bit.
			flags &= ~LinkFlags.ExpandMacrosFlag;
			if(CheckMacros(url))
				flags |= LinkFlags.ExpandMacrosFlag;
		}

		/// <summary>
		/// Only ever sets HasUrls to true; clearing both URLs leaves the host flag as it was.
		/// </summary>
		private void OnUpdated()
		{
			if(host != null)
			{
				if(url != null)
					host.HasUrls = true;
				else if(postBackUrl != null)
					host.HasUrls = true;
			}
		}

		internal Link CloneFor(IUIObject objAreaUI, ILinkHost hostAreaUI)
		{
			// The shallow copy keeps url, flags and scripts; only the owner and host are replaced,
			// leaving this instance bound as before.
			Link snapshot = (Link)this.MemberwiseClone();
			snapshot.obj =  objAreaUI;
			snapshot.host = hostAreaUI;
			return snapshot;
		}

		internal string ExpandMacros(string value)
		{
			// Expansion needs an owner, a host and the macro bit, which SetProperties sets only
			// when CheckMacros found a macro.
			if(obj != null && host != null && ((flags & LinkFlags.ExpandMacrosFlag) != 0))
				return host.ExpandMacros(value, obj);
			return value;
		}

		internal static Link Load(IPersistBase s, object data)
		{
			return (Link)s.Serialize("Link", data, "Link", ObjFlags.None);
		}

		#region Public properties

		[NotifyParentProperty(true), EldevexDescription("Link.Url"), DefaultValue(null)]
		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				// The macro bit must be updated before the host is notified, so later FinalUrl
				// reads see the right state.
				url = value;
				SetProperties();
				OnUpdated();
			}
		}

		[NotifyParentProperty(true), EldevexDescription("Link.Target"), DefaultValue(null)]
		public string Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
			}
		}

		[NotifyParentProperty(true), EldevexDescription("Link.Reload"), DefaultValue(false)]
		public bool Reload
		{
			get
			{
				return (flags & LinkFlags.ReloadFlag) != 0;
			}
			set
			{
				if(value)
					flags |= LinkFlags.ReloadFlag;
				else
					flags &= ~LinkFlags.ReloadFlag;
			}
		}

		[NotifyParentProperty(true), EldevexDescription("Link.PostBack")]
		public bool PostBack
		{
			get
			{
				return (flags & LinkFlags.PostBackFlag) != 0;
			}
			set
			{
				if(value)
					flags |= LinkFlags.PostBackFlag;
				else
					flags &= ~LinkFlags.PostBackFlag;
			}
		}

		#endregion

		#region Design-time support methods

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializePostBack()
		{
			// PostBack is saved only when it differs from the HasPostBack default; with both bits
			// set by the forceCallback constructor this is false.
			return ((flags & LinkFlags.HasPostBack) != 0) != PostBack;
		}

		#endregion
	}
}
