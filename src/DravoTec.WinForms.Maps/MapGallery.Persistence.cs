/*
 * Connects the map gallery to its map and chart, handles scroll keys and hit tests while zoomed,
 * and reads or writes the gallery's state through IPersistBase. AttachMap wires annotations, the
 * chart binding and commands, and Detach undoes the annotation and command parts.
 * IPersistable.Serialize runs one sequence of named and positional entries for both directions,
 * with bSaving choosing the direction. Loading fills new objects, installs them at the end and
 * sets IsPendingAttach, so the next AttachMap completes the load-only wiring. Sections are
 * included only for matching FileContents flags and are skipped for templates, and ib.FileVersion
 * is swapped and then restored around nested parts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Annotation;
using System.Collections.Generic;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Represents a type of gallery which displays data in a variety of formats.
	/// </summary>
	public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest
	{
		/// <summary>
		/// Passes the ambient to the default and highlight attributes, skipping whichever one is
		/// null.
		/// </summary>
		internal void ApplyAmbient(IAmbient a)
		{
			if(DefaultAttributes!=null)
				((IRequiresAmbient)DefaultAttributes).SetAmbient(a);
			if(highlightAttributes!=null)
				((IRequiresAmbient)highlightAttributes).SetAmbient(a);
		}
		internal bool AttachMap(Map map)
		{

			// A null map is taken as a detach request: annotations and commands are released and
			// false is returned.
			if(map==null)
			{
				Detach();
				return(false);
			}
			this.map=map;
			// IsPendingAttach is set only by a load in Serialize, so only freshly loaded default
			// attributes get their back-reference here.
			if(IsPendingAttach)
				DefaultAttributes.MapGallery=this;

			userChangesInfo = new ChartBinding(this.map.Chart, this);
			((IExtensionX)annotations).Attach(this.map.Chart);
			// Read from a file, the gallery has no commands yet, and the chart restores its own
			// without the extensions': the gallery's are registered in the chart's.
			if(IsPendingAttach && commands==null && map.Chart.ShouldSerializeCommands())
				commands = map.Chart.Commands;
			// Attached again after a detach (the chart detaches its extensions while it saves
			// itself): the commands the detach removed are registered again.
			if(firstCommand==0 && commands!=null)
				InitializeCommands(commands);
			// Clearing the flag keeps the load-only steps above from running again on a later
			// reattach.
			IsPendingAttach=false;

			return(true);
		}
		private void Detach()
		{
			// Clears labelsLoaded before the annotations are unhooked and the commands are
			// removed.
			labelsLoaded = false;
			((IExtensionX)annotations).Attach(null);
			RemoveCommands();
		}
		/// <summary>
		/// Registers the gallery's commands in the given collection and always reports false.
		/// </summary>
		internal bool HandleCommands(CommandCollection commands)
		{
			InitializeCommands(commands);
			return(false);
		}
        internal bool HandleKeyDown(KeyEventArgs e)
        {
            // Returns false when the gallery is inactive, when no scroll bar is shown or when the
            // key is not an arrow. Returns true for any Control combination or when not zoomed.
            if (!isActive)
                return (false);
            Keys key = e.KeyCode;
            if ((e.KeyData & Keys.Control)==Keys.Control)
                return (true);
            if (!zooming)
                return (true);
            // The step is the visible chart width or height minus the scroll bar size and a
            // 50-pixel margin. For example, with ScrollBarSize 16 and a chart width of 600, a step
            // is 600 - 66 = 534.
            int i = -(ScrollBarSize + 50);
            if (!verticalScrollVisible && !horizontalScrollVisible)
                return (false);
            switch (key)
            {
                case Keys.Left:
                    i += ScaleInfo.m_rcChart.Width;
                    // Moving left or up clamps at 0. For example, a position of 300 with a step of
                    // 534 becomes 0.
                    if (horizontalPosition >= i)
                        horizontalPosition -= i;
                    else
                        horizontalPosition = 0;
                    break;
                case Keys.Up:
                    i += ScaleInfo.m_rcChart.Height;
                    if (verticalPosition >= i)
                        verticalPosition -= i;
                    else
                        verticalPosition = 0;
                    break;
                case Keys.Right:
                    i += ScaleInfo.m_rcChart.Width;
                    // Moving right or down clamps at the range. For example, range 1000, position
                    // 700 and step 534 gives 1000.
                    if (horizontalPosition + i >= horizontalRange)
                        horizontalPosition = horizontalRange;
                    else
                        horizontalPosition += i;
                    break;
                case Keys.Down:
                    i += ScaleInfo.m_rcChart.Height;
                    if (verticalPosition + i >= verticalRange)
                        verticalPosition = verticalRange;
                    else
                        verticalPosition += i;
                    break;
                default:
                    return (false);
            }
            // The positions changed, so a soft repaint shows the scrolled view.
            Repaint(RepaintFlags.SoftRepaint);
            return (false);
        }
        
        internal bool HandleKeyUp(KeyEventArgs e)
        {
            // Key releases are not handled.
            return (false);
        }
        internal bool CheckZoomAllowed(bool up)
        {
            // Reports false for both values of up.
            bool retVal=false;
            return(retVal);
        }
#region Persist Members

		private AnnotationList SerializeAnnotations(IPersistBase ib, AnnotationList annotations)
		{
			FileContents fc = (FileContents)ib.FileContents;
			int iBackupFileVersion=ib.FileVersion;
			// Annotations are read and written under the annotation extension's own version, and
			// the caller's version is put back afterwards.
			ib.FileVersion=(int)((IExtensionX)this.annotations).ExtensionInfo.Version;
			if((FileContents.Compatibility&fc)==FileContents.Compatibility)
			{
				// Templates and files without compatibility content leave the passed list as it
				// is.
				if((ib.Flags&PersFlags.Template)!=PersFlags.Template)
					annotations=(AnnotationList)ib.Serialize("AnnotationList",annotations,null,ObjFlags.Copy|ObjFlags.Create);
			}
			ib.FileVersion=iBackupFileVersion;
			return(annotations);
		}

		void IPersistable.Serialize(bool bSaving,IPersistBase ib)
		{
            int nBuild;
            int nWidth,nHeight;
            FileContents fc;
            bool bTemplate;
            AnnotationList annots;
            DefaultAttributes defaults;
            PointAttributes points;

            // Saving needs a map source, and EnsureMapSource throws if even the default one cannot
            // be loaded.
            if(bSaving)
                EnsureMapSource();

            // The size goes through locals because it is serialized by reference. On load the
            // values are applied to mapSvgSize only at the end.
            nWidth = MapSvgSize.Width;
            nHeight = MapSvgSize.Height;
            fc = (FileContents)ib.FileContents;
            bTemplate = (ib.Flags&PersFlags.Template)==PersFlags.Template;
            nBuild = 2;
            int nBackupFileVersion = ib.FileVersion;
            // Saving writes build 2, and loading replaces nBuild with the stored build. That build
            // then serves as the file version for the entries that follow.
            ib.Serialize("_Build",ref nBuild,nBuild);
            ib.FileVersion=nBuild;

            // Saving uses the live objects. Loading fills new ones, which replace the current ones
            // only at the end.
            if(bSaving)
            {
                annots = annotations.List;
                defaults = DefaultAttributes;
                points = highlightAttributes;
            }
            else
            {
                annots = new AnnotationList();
                defaults = new DefaultAttributes();
                points = new PointAttributes();
            }

            if((FileContents.Compatibility&fc)==FileContents.Compatibility && !bTemplate)
                annots = SerializeAnnotations(ib,annots);
            defaults = (DefaultAttributes)ib.Serialize("DefaultAttributes",defaults,null,ObjFlags.Copy);
            points = (PointAttributes)ib.Serialize("PointAttributes",points,null,0);
            if((FileContents.Compatibility&fc)==FileContents.Compatibility && !bTemplate)
                elements = (MapElementCollection)ib.Serialize("MapElementCollection",elements,null,ObjFlags.Copy|ObjFlags.Create);
            labelLinks = (LabelLinkCollection)ib.Serialize("LabelLinkCollection",labelLinks,null,ObjFlags.Copy|ObjFlags.Create);
            labelStyles = (LabelStyles)ib.Serialize("LabelStyles",labelStyles,LabelStyles.ShowRegionBorders);
            ib.Serialize("DetailLevel",ref detailLevel,0);
            ib.Serialize("MaxDetailLevel",ref maxDetailLevel,-1);
            ib.Serialize("BaseMap",ref mapSource);

            if (!bTemplate)
            {
                // When a non-template load or save lacks compatibility content, both label caches
                // are dropped.
                if ((FileContents.Compatibility&fc)==FileContents.Compatibility)
                {
                    SerializeLabels(bSaving, ib, "OrigLabels", ref labelsCache);
                    SerializeLabels(bSaving, ib, "OrigLabelsBackup", ref originalLegends);
                }
                else
                {
                    labelsCache = null;
                    originalLegends = null;
                }
            }

            ib.Serialize("CurrentTitle",ref currentTitleIndex,-1);
            ib.Serialize("TitleAdded",ref titleAdded,0);
            ib.Serialize("TitleSeparator",ref titleSeparator);
            ib.Serialize("TitleFont",ref titleFont);
            ib.Serialize("MapSvgSizeWidth",ref nWidth,0);
            ib.Serialize("MapSvgSizeHeight",ref nHeight,0);
            DrillDownMode = (DrillDownMode)ib.Serialize("DrillDownMode", DrillDownMode, DrillDownMode.ShowDefault);
            WinnerSeriesType = (WinnerSeriesType)ib.Serialize("WinnerSeriesType", WinnerSeriesType, WinnerSeriesType.Max);

            if ((FileContents.Compatibility&fc)==FileContents.Compatibility && !bTemplate)
                SerializeCommands(bSaving, ib);

            SerializeDrillDown(bSaving, ib);

            // On load a new instance is made for the stored title dock to be read into.
            if (!bSaving)
                titleDock = new TitleDockable();
            titleDock = (TitleDockable)ib.Serialize("TitleDockableSaved", titleDock, null, 0);
            WinnerSeriesType = (WinnerSeriesType)ib.Serialize("WinnerSeriesType", WinnerSeriesType, WinnerSeriesType.Max);

            if ((FileContents.Zoom&fc)==FileContents.Zoom && !bTemplate)
            {
                drillDownElement = (MapElement)ib.Serialize("ZoomedElement",drillDownElement,null,ObjFlags.Copy);
                // Entries with a null name are positional, so these calls must stay in the same
                // order for saving and loading.
                ib.Serialize(null,ref zooming,false);
                if (zooming)
                {
                    if (!bSaving)
                        horizontalScrollVisible = verticalScrollVisible = zooming;
                    ib.Serialize(null,ref horizontalPosition,0);
                    ib.Serialize(null,ref verticalPosition,0);
                    // The map rectangle is stored only when no zoomed element identifies the view.
                    if (drillDownElement == null)
                    {
                        Rectangle r = mapRectangle;
                        int x = r.X;
                        int y = r.Y;
                        int w = r.Width;
                        int h = r.Height;
                        ib.Serialize(null,ref x,0);
                        ib.Serialize(null,ref y,0);
                        ib.Serialize(null,ref w,0);
                        ib.Serialize(null,ref h,0);
                        if (!bSaving)
                            mapRectangle = new Rectangle(x,y,w,h);
                    }
                }
            }

            // Files from build 2 onward carry the base path, and older files skip this entry.
            if (nBuild >= 2)
            {
                ib.Serialize("MapSourceBasePath",ref mapSourceBasePath);
                // A stored base path that does not exist on this machine falls back to
                // DefaultBasePath.
                if (!string.IsNullOrEmpty(MapSourceBasePath) && !Directory.Exists(MapSourceBasePath))
                    MapSourceBasePath = DefaultBasePath;
            }

            if(!bSaving)
            {
                mapSvgSize.Width =nWidth;
                mapSvgSize.Height=nHeight;
                if ((FileContents.Compatibility&fc)==FileContents.Compatibility && !bTemplate)
                {
                    annotations.List.Clear();
                    foreach (AnnotationObject ob in annots)
                        annotations.List.Add(ob);
                }

                // Loaded collections get their back-reference before the loaded attributes are
                // installed.
                elements.MapGallery=this;
                labelLinks.MapGallery = this;
                defaultAttributes = defaults;
                highlightAttributes = points;
                IsInitialized = true;
                // The next AttachMap completes the wiring that depends on the map and chart.
                IsPendingAttach = true;

                if (zooming)
                {
                    // When no zoomed element was stored, the top of the drill-down stack is used.
                    // Outside a drill-down, the element collection is searched for the zoomed
                    // element instead.
                    drillPending = true;
                    if (drillDownElement == null)
                    {
                        if (withinDrillDown)
                        {
                            if (drillDownStack.Count > 0)
                                drillDownElement = ((DrillDownElement)drillDownStack.Peek()).MapElement;
                        }
                        else
                            drillDownElement = elements.FindZoomedElement();
                    }
                }
            }
            // Restores the caller's file version, which was replaced by the build number above.
            ib.FileVersion = nBackupFileVersion;
        }//Serialize

        private void SerializeDrillDown (bool bSaving, IPersistBase ib)
        {
            // Nothing more is stored unless a drill-down is active.
            ib.Serialize("WithinDownload",ref withinDrillDown,false);
            if (!withinDrillDown)
                return;

            int nCount = 0;
            object[] items = null;
            if(bSaving)
            {
                if (drillDownStack!=null)
                    nCount = drillDownStack.Count;
                ib.Serialize("DrillDownStack",ref nCount,0);
                items = drillDownStack.ToArray();
            }
            else
            {
                ib.Serialize("DrillDownStack",ref nCount,0);
                drillDownStack.Clear();
            }
            // Entries are written from the last array index down to 0. Because ToArray lists the
            // top first, the top is written last and pushed last on load, so the order survives.
            // For example, a stack A, B, C with C on top gives [C, B, A], written as DrillDown2=A,
            // DrillDown1=B and DrillDown0=C, then pushed back as A, B, C.
            while(nCount>0)
            {
                nCount--;
                DrillDownElement de;
                if(bSaving && items!=null)
                    de = (DrillDownElement)items[nCount];
                else
                    de = new DrillDownElement();
                de = (DrillDownElement)ib.Serialize("DrillDown"+nCount,de,null,ObjFlags.Copy);
                if(!bSaving && de!=null)
                    drillDownStack.Push(de);
            }
            // After a load, the current drill-down element is the one on top of the restored
            // stack.
            if(!bSaving && drillDownStack.Count>0)
                drillDownElement = ((DrillDownElement)drillDownStack.Peek()).MapElement;
        }
        /// <summary>
        /// Serialize the command array either loading or saving.
        /// </summary>
        private void SerializeCommands(bool bSaving,IPersistBase ib)
        {
            int nCount = 0;
            if (!bSaving)
            {
                // On load, the stored count, 7 by default, must not exceed the length of
                // commandSlots. Each slot gets a new Command with its index before the stored data
                // is read into it.
                ib.Serialize("BackupCommandsSize",ref nCount,7);
                for(int i=0;i<nCount; i++)
                {
                    Command cmd = new Command(i);
                    cmd = (Command)ib.Serialize(null,cmd,"Command",0);
                    commandSlots[i] = cmd;
                }
            }
            else
            {
                // Saving writes every slot in order, so a load refills slots 0 to count - 1 in the
                // same order.
                nCount = commandSlots.Length;
                ib.Serialize("BackupCommandsSize",ref nCount,7);
                for (int i=0;i<nCount; i++)
                {
                    Command cmd = commandSlots[i];
                    cmd = (Command)ib.Serialize(null,cmd,"Command",0);
                }
            }
        }

		private void SerializeLabels(bool bSaving,IPersistBase ib,string sLen,ref string[] props)
		{
			// The length is stored under the name plus "Len", and the entries under the name plus
			// their index, such as OrigLabels0.
			int nLen = 0;
			if(!bSaving)
			{
				ib.Serialize(sLen+"Len",ref nLen,0);
				// A stored length of 0 leaves props unchanged on load, and a null array on save is
				// written as length 0.
				if(nLen>0)
					props = new string[nLen];
			}
			else
			{
				if(props!=null)
					nLen = props.Length;
				ib.Serialize(sLen+"Len",ref nLen,0);
			}
			for(int i=0;i<nLen;i++)
				ib.Serialize(sLen+i,ref props[i]);
		}
		#endregion

		internal bool EnsureMapSource()
		{
			// Returns true when the default source had to be loaded and false when a source was
			// already present. Throws when loading the default still leaves no source.
			if(mapSource == null)
			{
				LoadMapSource(Map.DefaultMapSource,true);
				if(mapSource == null)
					throw new Exception("The MapSource file cannot be not found!");
				return(true);
			}
			return(false);
		}

		bool IGalleryTypeHitTest.HitTest(int serie,PaintMarkBase pm,int x,int y,out IUIObject obj)
		{
			obj=null;
			// Nothing is hit in design mode.
			if(map.IsDesignMode)
				return(false);
			// While zoomed, the scroll bars are tested before annotations, and a hit returns the
			// matching track object.
			if(zooming)
			{
				if(verticalScrollVisible && horizontalScrollBar.IsHit(x,y))
				{
					obj = horizontalTrack;
					return(true);
				}
				if(horizontalScrollVisible && verticalScrollBar.IsHit(x,y))
				{
					obj = verticalTrack;
					return(true);
				}
			}

			int level = 0;
			object hit = HitTestAnnotation(x,y,out level);
			if (hit==null)
				return(false);
			MapElement element = hit as MapElement;
			// A hit that is not a map element, such as an annotation, is returned as is.
			if (element==null)
			{
				obj = (IUIObject)hit;
				return(true);
			}
			// A map element counts only when it lies at the current detail level and shows its
			// region.
			if (level==detailLevel && element.ShowRegion)
			{
				obj = element;
				return(true);
			}
			return(false);
		}
    }
}
