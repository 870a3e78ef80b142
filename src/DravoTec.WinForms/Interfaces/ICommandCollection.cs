using System;
using System.Drawing;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	public interface ICommandCollection
	{
		Command this[int commandId] { get; }
		Font Font { get; }
		ICommandPaint Painter { get; set; }
		ILinkHost LinkHost { get; }
		bool IgnoreDirty { get; set; }
		bool Interactive { get; set; }
		event CommandEventHandler CommandChange;
		event CommandEventHandler CommandEvent;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		event RenderItemCmdEventHandler RenderItem;
		void Init(ResourceSet res, int iw, int rangeFirst, int rangeLast, int reservedFirst, ILinkHost host);
		bool DelayedInit(bool duringPainting);
		int Merge(ResourceSet tempCommandRes, int count);
		Image LoadImage(string imageName);
		Command GetCommandFromIndex(int i);
		int GetCommandIndexFromID(int id);
		int GetGroupHead(ICommand cmd, out int groupID);
		int ReserveCommands(int count);
		bool IsReserved(int id);
		void ResetReserved();
		void Remove(int id);
		int ProcessPush(object sender, int index, ICommand cmd, out int cumulativeIndex);
		bool PushCommand(object sender, int index, ICommand cmd, bool checkSubCommand, IUIObject element);
		void PushCommand(object sender, int index, ICommand cmd, Point point, CommandEventHandler handler, CommandMenuFlags flags);
		void ShowCommandMenu(ICommand cmd, int index, object sender, Point p, CommandEventHandler handlers, CommandMenuFlags flags, IUIObject element);
		void OnCommandChange(object sender, int index, int newSel, int oldSel, int code);
		void OnCommandEvent(CommandsEventArgs cea);
		void OnDrawItem(Graphics g, Font font, int id, int index, int ix, int iy, int width, int height, DrawItemCmdState state, int subId);
		void OnMeasureItem(MeasureItemCmdEventArgs e);
		void OnRederItem(RenderItemCmdEventArgs e);
	}
}
