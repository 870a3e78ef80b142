/*
 * Declares interface contracts for chart windows, layout nodes, configuration and SQL settings,
 * path resolution, data providers, console output, pipe channels and stream serialization. It also
 * declares enums for object types, load results, export formats, text styles, draw flags and read
 * modes. The file holds only interfaces and enums, so implementers supply all behavior. A chart
 * window exposes its layout node through both GetLayout and Layout and replaces it through
 * SetLayout, and the node's Place takes the same mode, info and coordinates as the window's
 * DragTo.
 */
using System;
using System.Windows.Forms;
using ValnoVo.Data;
using System.Management.Automation;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace ValnoVo
{
	internal interface IChartWindow
	{
		void Refresh();
		void SetVisible(bool visible);
		void Attach(Control parent, Rectangle bounds);
		void ApplyInfo(BaseInfo info, bool update);
		void ApplySizes(PredefinedSize size, PredefinedSize minimumSize, bool update);
		void Close();
		void Invalidate();
		ILayoutNode GetLayout();
		Size Size { get; set; }
		Size ClientSize { get; }
		/// <summary>
		/// The parameters match ILayoutNode.Place, so an implementation can forward the drag to its
		/// layout node unchanged.
		/// </summary>
		void DragTo(PlacementMode mode, BaseInfo info, int x, int y);
		DockState DockState { get; }
		Control Host { get; }
		void Initialize();
		void Finish();
		ILayoutNode Layout { get; }
		void SetLayout(ILayoutNode layout);
		void Resize(Size size);
		bool IsLocked { get; }
		void SetAutoSize(bool autoSize);
	}
}

namespace ValnoVo.Configuration
{
	internal enum ObjectType
	{
		Chart,
		Gauge,
		Map
	}

	interface IConfigStore
	{
		void Load(object source);
		void Store(string target);
		void Reset();
		bool HasChanges();
		void Bind(IComponent component, IDictionary values);
	}
}

namespace ValnoVo
{
	internal interface IPathResolver
	{
		/// <summary>
		/// The file name and result are passed by ref, so an implementation can rewrite the
		/// caller's path and hand back the loaded object. The returned LoadResult tells Succeeded
		/// apart from NotFound or Invalid.
		/// </summary>
		LoadResult Load(ref string fileName, Type type, string defaultExtension, ref object result);
		string FixPath(string fileName, string defaultExtension, string defaultFolder);
	}

	internal enum LoadResult
	{
		/// <summary>
		/// Because Succeeded is zero, a LoadResult that was never assigned reads as success.
		/// </summary>
		Succeeded = 0,
		NotFound = 1,
		Invalid = 2
	}
	
	/// <summary>
	/// Each format is one bit, so formats combine; for example, Png | Svg is 17.
	/// </summary>
	[Flags]
	internal enum ExportFormat
	{
		Png = 1,
		Jpeg = 2,
		Bmp = 4,
		Gif = 8,
		Svg = 16,
		Pdf = 32
	}
}

namespace ValnoVo.Data
{
	/// <summary>
	/// Extends IDataSource with open state, querying, binding, lookup and read-only control. Apply
	/// receives an IPathResolver to use for file paths.
	/// </summary>
	interface ISqlDataProvider : IDataSource
	{
		bool IsOpen { get; }
		object Query(object source);
		void Bind(BaseInfo info, object source);
		object Lookup(object source, string key);
		void SetReadOnly(bool readOnly);
		void Apply(IPathResolver fileHelper, object source);
	}

	interface IDataNode
	{
		string Name { get; }
		void Write(bool append, string text);
	}
}

namespace ValnoVo.Configuration.Data
{
	interface ISqlConfig
	{
		bool Validate();
		void Apply(SqlDataSource dataSource, Dictionary<string, string> values);
		void Attach(SqlDataSource dataSource);
		bool IsConfigured();
		Control Editor { get; }
	}
}

namespace ValnoVo
{
	interface ILayoutNode
	{
		/// <summary>
		/// The bounds are passed by ref, so the node can adjust the caller's rectangle in place.
		/// </summary>
		void Measure(ref Rectangle bounds);
		void Arrange();
		void SetSize(Size size);
		void Place(PlacementMode mode, BaseInfo info, int x, int y);
		void Update2();
	}

	interface IMessageSink
	{
		void Post(string message);
	}

	interface IConsoleWriter
	{
		/// <summary>
		/// The style is a flags value, so Bold | Italic (3) requests both.
		/// </summary>
		void Write(ConsoleColor foreground, ConsoleColor background, string text, TextStyle style);
		/// <summary>
		/// The size uses the PowerShell host Size type, not System.Drawing.Size.
		/// </summary>
		System.Management.Automation.Host.Size WindowSize { get; }
		void WriteLine(string text);
		bool IsInteractive { get; }
		void SetInteractive(bool interactive);
	}

	interface ISwitchable
	{
		bool Enabled { get; set; }
	}

	interface IDocumentSource
	{
		void Attach(ToolStripInserter inserter);
		void Reset();
		int Position { get; set; }
		int Length { get; }
		bool IsSupported(string name);
	}

	interface IDataCollection : ValnoVo.Data.IPersistWrapper
	{
		bool Exists(string name);
		bool Remove(int index);
		void Flush();
		int Version { get; }
		bool IsDirty { get; set; }
	}
}

namespace ValnoVo.IPC
{
	/// <summary>
	/// The channel is IDisposable, so callers should dispose it, for example through a using block,
	/// once they are done with it.
	/// </summary>
	interface IPipeChannel : IDisposable
	{
		int Id { get; }
		void Connect();
		void Disconnect();
		string ReadText();
		byte[] ReadBytes();
		void Write(string text);
		void Write(byte[] data);
		g Receive();
	}

	interface CommandContext
	{
		string Read(string name);
		void Close();
	}
}

namespace ValnoVo
{
	[Flags]
	internal enum TextStyle
	{
		Bold = 1,
		Italic = 2
	}

	[Flags]
	internal enum DrawFlags
	{
		Outline = 1,
		Fill = 2
	}

	internal enum ReadMode
	{
		/// <summary>
		/// Default is the only member and equals zero, so an unassigned ReadMode is Default.
		/// </summary>
		Default = 0
	}

	/// <summary>
	/// Serialization returns a stream, and reading works from either a file path or an existing
	/// stream.
	/// </summary>
	interface IStreamSerializer
	{
		System.IO.Stream Serialize(object source);
		void Deserialize(object target);
		object ReadFrom(string path);
		object ReadStream(System.IO.Stream stream);
	}
}
