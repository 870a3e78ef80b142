/*
 * Sets up a chart's command collection from a resource set, fills toolbars with fixed id lists,
 * and adds or removes per-type commands under the submenu of the command at index 27.
 * Update prepares the shared UI and the collection before anything else reads it.
 * The gallery methods set IgnoreDirty for their bulk changes and then restore the caller's
 * setting.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace DravoTec.WinForms.Internal { internal static class ChartCommands {
		internal static bool IsBarVisible(IDockableBar bar){
			if (bar == null) return false;
			return bar.Visible;
		}
		/// <summary>
		/// The gallery value is offset to a fixed command index: value 1 gives index 41, and value
		/// 2 gives 42.
		/// </summary>
		internal static Command GetGalleryCommand(ICommandCollection commands, Gallery gallery) {
			return commands.GetCommandFromIndex((int)gallery - 1 + 41);
		}
		/// <summary>
		/// The UI is static and shared by every collection; it is created only when none exists.
		/// </summary>
		internal static void EnsureCommandCollection(){
			if (CommandCollection.CmdUI == null) {
				CommandCollection.CmdUI = new ContextMenuUI();
			}
		}
		internal static void Update(Chart chart,bool updateRouter,bool skipExtensions){
			ResourceSet resources;
			CommandCollection commands;
			ChartCommands.EnsureCommandCollection();
			resources = chart.LoadResourceSet("Tools.Commands", null);
			chart.UpdateCommandRouter(updateRouter);
			commands = chart.Commands;
			((ICommandCollection)commands).Init(resources, 16, 29440, 30207, 29952, chart);
			chart.Repaint(RepaintFlags.Data | RepaintFlags.FlyOverRefresh);
			if (chart.ShouldSerializeExtensions() && !skipExtensions) {
				chart.Extensions.InitializeCommands(commands);
			}
		}
		/// <summary>
		/// The alternate list replaces the default's last three entries with one different id. When
		/// compact is true, its short list overrides both, so alternate has no effect.
		/// </summary>
		internal static void PopulateToolBar(ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate) {
			int[] ids;
			if (!alternate) {
				ids = new int[] { 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29448, -1, 29449 };
			}
			else {
				ids = new int[] { 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29553 };
			}
			if (compact) {
				ids = new int[] { 29470, 29457, 29471, 29458, 29472 };
			}
			toolBar.Commands = commands;
			toolBar.Init(ids);
		}
		internal static void Copy2ToolBar(ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate) {
			// A null toolbar or one that already has items is left as it is, so a second call does
			// not fill it again.
			if (toolBar == null || toolBar.HasItems) {
				return;
			}
			ChartCommands.PopulateToolBar(commands, toolBar, compact, alternate);
		}
		internal static void BuildGalleryCommands(Chart chart, IGalleryType galleryType) {
			Bitmap bitmap = (Bitmap)galleryType.GetAttr(0, GalleryAttribute.GalleryBitmap, 0, null);
			if (bitmap == null) {
				return;
			}
			string[] texts = (string[])galleryType.GetAttr(0, GalleryAttribute.GalleryStrings, 0, null);
			int typeCount = (int)galleryType.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
			CommandCollection commands = chart.Commands;
			ICommandCollection commandList = commands;
			// The caller's flag is saved and restored at the end.
			bool ignoreDirty = commandList.IgnoreDirty;
			commandList.IgnoreDirty = true;
			int imageIndex = commands.AppendImage(bitmap);
			bitmap.Dispose();
			Command galleryCommand = commandList.GetCommandFromIndex(27);
			// Ids are consecutive from the first reserved one. For example, if the first id is 500
			// and there are three types, the commands get ids 500, 501 and 502, and images
			// imageIndex, +1 and +2.
			int commandId = commandList.ReserveCommands(typeCount);
			int[] ids = new int[typeCount];
			int index = 0;
			while (index < typeCount) {
				Command command = new Command(commandId);
				commands.Add(command);
				command.ImageIndex = imageIndex++;
				command.Text = texts[index];
				chart.Extensions.RegisterGallery(commandId, galleryType, index);
				ids[index] = commandId;
				commandId++;
				index++;
			}
			galleryCommand.SubCommands.AddRange(ids);
			commandList.IgnoreDirty = ignoreDirty;
		}
		internal static void RemoveGalleryCommand(Chart chart, int commandId) {
			CommandCollection commands = chart.Commands;
			ICommandCollection commandList = commands;
			bool ignoreDirty = commandList.IgnoreDirty;
			commandList.IgnoreDirty = true;
			Command galleryCommand = commandList.GetCommandFromIndex(27);
			// An id that is not in the submenu is skipped there but still passed to Remove.
			int position = galleryCommand.SubCommands.IndexOf(commandId);
			if (position >= 0) {
				galleryCommand.SubCommands.RemoveAt(position);
			}
			commandList.Remove(commandId);
			commandList.IgnoreDirty = ignoreDirty;
		}
}}
