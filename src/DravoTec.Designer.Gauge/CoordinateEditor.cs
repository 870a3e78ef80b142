/*
 * Property-grid editors for gauge designer objects. They cover drop-down pickers for angles and
 * callback services, collection editors for titles, inner gauges, indicators, sections, strips and
 * images, a modal editor for custom labels, and a data-binding drop-down, along with paint-only
 * editors that draw preview bitmaps. Most of them wrap the edited instance in a DesignSite and ask
 * it for gauge services, which add, index and store the items. After a change they call
 * DesignerUtilities.SetTransactionState so the designer records or refreshes it. The collection
 * editors share ElementItemCollectionEditor, which brackets commits, counts open editor forms and
 * reports property edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;
using System.ComponentModel.Design;

namespace DravoTec.Designer.Gauge
{
	/// <summary>
	/// Shows a GaugeCustomizer supplied by a subclass in a drop-down. The value read when the
	/// drop-down closes is kept in a field and returned from EditValue unless the user cancelled.
	/// </summary>
	public abstract class CoordinateEditor : UITypeEditor
	{
		/// <summary>
		/// Context of the current edit, stored here so that SetTransactionState can use it from the
		/// close handler as well as from EditValue.
		/// </summary>
		ITypeDescriptorContext context;

		/// <summary>
		/// Value read from the picker when it closes. It is null until a close has happened, and
		/// EditValue treats null as nothing chosen.
		/// </summary>
		object value = null;

		/// <summary>
		/// Each subclass returns a new customizer for every edit, and that customizer decides what
		/// the drop-down shows.
		/// </summary>
		internal abstract GaugeCustomizer CreateCustomizer();

		/// <summary>
		/// Gets the editor style.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Without a context no drop-down is offered and the base style is used.
			if (context != null)
				return UITypeEditorEditStyle.DropDown;
			return base.GetEditStyle(context);
		}
        /// <summary>
        /// Edits the value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Editing needs both a context for the instance and the editor service; otherwise the
            // base editor handles the call.
            if (context != null && provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    this.context = context;
                    // The picker gets the design site of the edited instance, the service it
                    // closes itself with, and a fresh customizer.
                    DesignSite editCtx = new DesignSite(context.Instance);
                    CustomizerDropDown picker = new CustomizerDropDown(editCtx, edSvc, CreateCustomizer());
                    picker.SetValue(value);
                    // The handler must be attached before DropDownControl, which returns only
                    // after the drop-down has closed, so the handler has already stored the picked
                    // value by then.
                    picker.CloseDropDown += new EventHandler(PickerCloseDropDown);
                    edSvc.DropDownControl(picker);
                    // A cancel, or no captured value, returns the original value so the property
                    // stays unchanged.
                    if (picker.DialogResult == DialogResultCode.Cancel || this.value == null)
                        return value;
                    // Reports the accepted value with opened set to true, after the close handler
                    // reported it with false.
                    SetTransactionState(true);
                    return this.value;
                }
            }
            return base.EditValue(context, provider, value);
        }

        void PickerCloseDropDown(object sender, EventArgs e)
        {
            // Reads the value at close time, while the picker still exists, so that EditValue can
            // return it once DropDownControl returns.
            this.value = ((CustomizerDropDown)sender).GetValue();
            SetTransactionState(false);
        }

        private void SetTransactionState(bool opened)
        {
            // Uses the stored context and value, so it must run after the assignments in EditValue
            // and in the close handler.
            DesignerUtilities.SetTransactionState(context, this.value, opened);
        }
    }


    /// <summary>
    /// Drop-down editor for annotation angles, using a SimpleIndicator customizer.
    /// </summary>
    public class AnnotationAngleEditor : CoordinateEditor
    {
        internal override GaugeCustomizer CreateCustomizer()
        {
            return new SimpleIndicator();
        }
    }

    /// <summary>
    /// Drop-down editor for a radial scale's start angle, using a StartAngleScale customizer.
    /// </summary>
    public class RadialScaleStartAngleEditor : CoordinateEditor
    {
        internal override GaugeCustomizer CreateCustomizer()
        {
            return new StartAngleScale();
        }
    }


    /// <summary>
    /// Drop-down editor for a radial scale's sweep angle, using a RadialSweepPointer customizer.
    /// </summary>
    public class RadialScaleSweepAngleEditor : CoordinateEditor
    {
        internal override GaugeCustomizer CreateCustomizer()
        {
            return new RadialSweepPointer();
        }
    }


    /// <summary>
    /// Always offers a drop-down, even without a context, and returns whatever callback service the
    /// form holds when the drop-down closes.
    /// </summary>
    public class CallbackServiceEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
        return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context,IServiceProvider provider,object value)
        {
            if ( context != null && provider != null )
            {
                IWindowsFormsEditorService edSvc=(IWindowsFormsEditorService)provider.GetService( typeof(IWindowsFormsEditorService) );
                DesignSite editCtx=new DesignSite(context.Instance);
                // The form is built for the gauge component that the core service of the edited
                // instance reports.
                IBaseGaugeCoreService coreService=editCtx.GetService( typeof(IBaseGaugeCoreService) ) as IBaseGaugeCoreService;
                CallbackServiceForm picker=new CallbackServiceForm( coreService.Component, edSvc);
                edSvc.DropDownControl(picker);
                // The result comes from the form alone; the incoming value is not passed to it.
                return picker.CallbackService;
            }
        return base.EditValue(context,provider,value);
        }
    }


    /// <summary>
    /// Base class for the gauge collection editors. It lets every item be removed, brackets each
    /// commit with removal permission, and reports property edits and removals as designer changes.
    /// </summary>
    public class ElementItemCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        public ElementItemCollectionEditor(Type type):base(type)
        {
        }
        protected override bool CanRemoveInstance(object value)
        {
            // Every item may be removed; the item itself is not checked.
            return true;
        }
        protected override object SetItems(object editValue,object[] value)
        {
            // Main-object removal is switched on only while base.SetItems runs, since that call
            // may remove items no longer in the list, and is switched off again right after.
            DesignSite editCtx=new DesignSite(base.Context.Instance);
            IGaugeCoreService srv=(IGaugeCoreService)editCtx.GetService( typeof(IGaugeCoreService) );
            if ( srv != null )
                srv.AllowMainObjectRemoval( true, editValue );

            base.SetItems(editValue,value);

            if ( srv != null )
                srv.AllowMainObjectRemoval( false, editValue );

            // After the commit, the collection object is wrapped in a DesignSite and refreshed
            // with ChangeKind.Refresh2.
            DesignerUtilities.SetTransactionState(new DesignSite(editValue), ChangeKind.Refresh2);

            // Refreshes the type descriptors for the whole assembly of the collection object, so
            // property grids query the changed items again.
            TypeDescriptor.Refresh( editValue.GetType().Assembly );

            return editValue;
        }

        protected override CollectionEditor.CollectionForm CreateCollectionForm()
        {
            
            CollectionEditor.CollectionForm form=base.CreateCollectionForm();
            try
            {
                // The form's property grid is not public, so it is fetched by reflection through
                // the non-public member named propertyBrowser.
                object o=form.GetType().InvokeMember( "propertyBrowser", System.Reflection.BindingFlags.IgnoreCase|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.InvokeMethod|System.Reflection.BindingFlags.GetField|System.Reflection.BindingFlags.GetProperty, null, form, new object[0] );
                System.Windows.Forms.PropertyGrid propertyGrid=o as System.Windows.Forms.PropertyGrid;
                // Value edits in the grid start a component change; propertyGrid_Disposed removes
                // this subscription again.
                propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
                propertyGrid.Disposed += new EventHandler(propertyGrid_Disposed);

                DesignSite editCtx = new DesignSite(base.Context.Instance);
                IBaseGaugeCoreService coreService = (IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
                // Counts open collection editors, paired with the decrement in
                // propertyGrid_Disposed.
                if (coreService != null)
                    coreService.IncrementCollectionEditorCounter();
            }
            catch (Exception)
            {
            }
            // If the reflection or the hook-up threw, the exception is swallowed and the form is
            // returned without handlers. The counter is not incremented in that case, because the
            // increment is the last step.
            return form;
        }

        private void propertyGrid_Disposed(object sender, EventArgs e)
        {
            System.Windows.Forms.PropertyGrid propertyGrid =(System.Windows.Forms.PropertyGrid) sender;
            // Removal uses a new delegate for the same method and target, which matches the one
            // added in CreateCollectionForm.
            propertyGrid.PropertyValueChanged -= new System.Windows.Forms.PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
            DesignSite editCtx = new DesignSite(base.Context.Instance);
            IBaseGaugeCoreService coreService = (IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
            if (coreService != null)
                coreService.DecrementCollectionEditorCounter();//closing CollectionEditor
        }

        void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            // Each property change in the grid starts a component change on the instance whose
            // collection is being edited.
            if ( base.Context != null )
			    DesignerUtilities.SetTransactionState(new DesignSite(base.Context.Instance), ChangeKind.BeginComponentChange);
        }

        protected override void DestroyInstance(object instance)
        {
            base.DestroyInstance(instance);
            // After the base removal, the removed instance itself is wrapped in a DesignSite and
            // refreshed.
            DesignerUtilities.SetTransactionState( new DesignSite(instance), ChangeKind.Refresh2 );
        }
    }
    /// <summary>
    /// New titles are created by the title service rather than by constructing the requested type.
    /// </summary>
    public class TitleCollectionEditor : ElementItemCollectionEditor
    {
        public TitleCollectionEditor(Type type):base(type)
        {
        }
        protected override object CreateInstance(Type type)
        {
            DesignSite editCtx=new DesignSite(base.Context.Instance);
            IGaugeTitleService srv=(IGaugeTitleService)editCtx.GetService(typeof(IGaugeTitleService));
            // AddNewTitle returns the index of the added title, and that index is then used to
            // fetch the title object.
            int no=srv.AddNewTitle();
            return srv.GetTitle(no);
        }
    }
    public class InnerGaugeCollectionEditor : ElementItemCollectionEditor
    {
        public InnerGaugeCollectionEditor(Type type):base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Limits the new-item choices to the four listed inner gauge type names, as resolved
            // against the collection type.
            return DesignerUtilities.GetCreatableTypes( base.CollectionType, new string[]{"InnerDigitalPanel","InnerRadialGauge","InnerHorizontalGauge","InnerVerticalGauge"} );
        }
        protected override void DestroyInstance(object instance)
        {
            // A sited inner gauge is removed from its container first, so it leaves the design
            // container before the base editor destroys it.
            IComponent comp=instance as IComponent;
            ISite site=comp.Site;
            if ( site != null )
            {
                site.Container.Remove( comp );
            }
            base.DestroyInstance(instance);
        }
    }
    /// <summary>
    /// Forwards every call to a collection editor chosen per call. That editor offers needle and
    /// marker items when the core service accepts needles, and filler and marker items otherwise;
    /// without a core service the base behavior is used.
    /// </summary>
    public class IndicatorCollectionEditor : UITypeEditor
    {
        private readonly Type type;

        /// <summary>
        /// Builds a new nested editor on each call, based on the core service of the context's
        /// instance, or returns null when there is no such service.
        /// </summary>
        private ElementItemCollectionEditor Create( ITypeDescriptorContext context)
        {
            DesignSite editCtx=new DesignSite(context.Instance);
            IBaseGaugeCoreService srv=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
            if ( srv != null )
                if ( srv.AcceptNeedle )
                    return new NeedleMarkerCollectionEditor(this.type);
                else
                    return new FillerMarkerCollectionEditor(this.type);
            return null;
        }
        public IndicatorCollectionEditor(Type type)
		{
            this.type=type;
		}
		public override object EditValue(ITypeDescriptorContext context,IServiceProvider provider,object value)
        {
            UITypeEditor ed=Create(context);
            if ( ed != null )
                return ed.EditValue(context, provider, value);
			return base.EditValue (context, provider, value);
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
            UITypeEditor ed=Create(context);
            if ( ed != null )
                return ed.GetEditStyle(context);
			return base.GetEditStyle (context);
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
            UITypeEditor ed=Create(context);
            if ( ed != null )
                return ed.GetPaintValueSupported(context);
            return base.GetPaintValueSupported (context);
		}
		public override void PaintValue(PaintValueEventArgs e)
		{
            UITypeEditor ed=Create(e.Context);
            if ( ed != null )
                ed.PaintValue(e);
            base.PaintValue (e);
		}
		// inner class
        private sealed class NeedleMarkerCollectionEditor : ElementItemCollectionEditor
		{
			public NeedleMarkerCollectionEditor(Type type):base(type)
			{
			}

            protected override Type[] CreateNewItemTypes()
            {
                // New items may be Needle or Marker types.
                return DesignerUtilities.GetCreatableTypes( base.CollectionType, new string[]{"Needle","Marker"});
            }
		}

        private sealed class FillerMarkerCollectionEditor : ElementItemCollectionEditor
        {
            public FillerMarkerCollectionEditor(Type type):base(type)
            {
            }

            protected override Type[] CreateNewItemTypes()
            {
                // New items may be Filler or Marker types.
                return DesignerUtilities.GetCreatableTypes( base.CollectionType, new string[]{"Filler","Marker"});
            }
        }
    }
	/// <summary>
	/// Adds sections or strips to the scale that owns the edited property, through the matching
	/// gauge service.
	/// </summary>
	public class RangeCollectionEditor : ElementItemCollectionEditor
	{
		public RangeCollectionEditor(Type type):base(type)
		{
		}
        protected override object CreateInstance(Type type)
		{
            DesignSite editCtx=new DesignSite(base.Context.Instance);
			IGaugeCoreService scaleSrv=(IGaugeCoreService)editCtx.GetService(typeof(IGaugeCoreService));
			// The scale index of the owning instance selects which scale receives the new item.
			int scaleNo=scaleSrv.GetScaleIndex(base.Context.Instance);
			// The property type's name decides the kind: a name containing Section adds a section,
			// and any other name adds a strip.
			if ( base.Context.PropertyDescriptor.PropertyType.Name.IndexOf("Section") >= 0 )
			{
                IGaugeSectionService service = (IGaugeSectionService)editCtx.GetService( typeof(IGaugeSectionService) );
				// The service adds the section and returns its index within the scale, which is
				// used to look the section up.
				int no=service.AddNewSection(scaleNo);
				return service.GetSection(scaleNo,no);
			}
			else
			{
                // Strips follow the same add-then-fetch pattern as sections, through the strip
                // service.
                IGaugeStripService service=(IGaugeStripService)editCtx.GetService(typeof(IGaugeStripService));
				int no=service.AddNewStrip(scaleNo);
				return service.GetStrip(scaleNo,no);
			}
		}
	}
	/// <summary>
	/// Creates strips that take their size from an existing strip of the same scale.
	/// </summary>
	public class StripCollectionEditor : RangeCollectionEditor
	{
		public StripCollectionEditor(Type type):base(type)
		{
		}
		protected override object CreateInstance(Type type)
		{
			object strip=base.CreateInstance(type);
            DesignSite editCtx=new DesignSite(base.Context.Instance);
            IGaugeStripService srv=(IGaugeStripService)editCtx.GetService(typeof(IGaugeStripService));
			int scaleNo,secNo;
			// Locates the strip just created, giving its scale index and its index within that
			// scale.
			srv.GetStripIndex(strip,out scaleNo,out secNo);
			// Copying happens only when the scale holds more than one strip. Thickness and radius
			// are taken from index count minus two; with three strips that is index 1, the second
			// to last.
			if ( srv.GetStripCount(scaleNo) > 1 )
			{
				int i=srv.GetStripCount(scaleNo)-2;
				srv.SetStripThickness(srv.GetStripThickness(scaleNo,i),scaleNo,secNo);
				srv.SetStripRadius(srv.GetStripRadius(scaleNo,i),scaleNo,secNo);
			}

			// Returns the strip looked up again after the setters have run.
			return srv.GetStrip(scaleNo,secNo);
		}
	}
	public class ImageCollectionEditor : ElementItemCollectionEditor
	{
		public ImageCollectionEditor(Type type):base(type)
		{
		}
		protected override Type[] CreateNewItemTypes()
		{
			// New items may be BitmapImage or VectorImage types.
			return DesignerUtilities.GetCreatableTypes( base.CollectionType, new string[]{"BitmapImage","VectorImage"
                                           } );
		}
	}

    /// <summary>
    /// Modal editor for a scale's custom labels, which are stored through a service rather than
    /// through the property value.
    /// </summary>
    public class CustomLabelsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
                return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    DesignSite editCtx = new DesignSite(context.Instance);
                    // Labels are kept per scale, so the scale index of the edited instance picks
                    // which set is loaded and saved.
                    ICustomLabelsService srv = (ICustomLabelsService)editCtx.GetService(typeof(ICustomLabelsService));
                    IGaugeCoreService scaleSrv = (IGaugeCoreService)editCtx.GetService(typeof(IGaugeCoreService));
                    int scaleNo = scaleSrv.GetScaleIndex(context.Instance);

                    // The form opens with the scale's current labels.
                    CustomLabelsForm editor = new CustomLabelsForm(srv.GetCustomLabels(scaleNo));
                    if (edSvc.ShowDialog(editor) == DialogResult.OK)
                    {
                        // On OK the labels are written through the service and the instance is
                        // refreshed. The unchanged value is returned, because the service holds
                        // the edit.
                        srv.SetCustomLabels(editor.GetCustomLabels(), scaleNo);
                        DesignerUtilities.SetTransactionState( editCtx, ChangeKind.Refresh2 );
                        return value;
                    }
                    else
                        return value;
                }
            }
            return base.EditValue(context, provider, value);
        }
    }

    /// <summary>
    /// Offers a design-time data-binding drop-down for a property and paints an icon that shows
    /// whether the property is bound.
    /// </summary>
    public class DataBoundPropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Bitmap indexes passed to DesignerUtilities.GetBitmap: one for a plain value, one for a
        /// bound property.
        /// </summary>
        private const int ObjectValueBitmapIndex=6;
        private const int DataBoundBitmapIndex=7;
        /// <summary>
        /// Binding is offered only at design time, only when the component's site provides
        /// IHelpService, and only for WinForms or for WebForms on FrameworkVersion.Net11. A null
        /// context or a missing core service gives false.
        /// </summary>
        protected bool IsDesignTimeDatabindingEnabled( ITypeDescriptorContext context )
        {
            if ( context != null )
            {
                DesignSite editCtx=new DesignSite(context.Instance);
                IBaseGaugeCoreService coreService=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
                if ( coreService != null )
                {
                    if ( !coreService.IsDesignTime )
                        return false;
                    if ( coreService.Component.Site.GetService(typeof(IHelpService)) == null )
                        return false;
                    // Because && binds tighter than ||, this reads as (WebForms and Net11) or
                    // WinForms.
                    if ( coreService.IsWebForms && GaugeDesignerHelpers.GetRuntimeVersionTag()==FrameworkVersion.Net11
                        || coreService.IsWinForms )
                        return true;
                }
            }
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
        {
            // None removes the drop-down button when binding is not available.
            if ( !IsDesignTimeDatabindingEnabled(context) )
                return UITypeEditorEditStyle.None;
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported( ITypeDescriptorContext context )
        {
            return IsDesignTimeDatabindingEnabled( context );
        }

        protected bool IsDesignTimeDatabound( ITypeDescriptorContext context )
        {
            if ( IsDesignTimeDatabindingEnabled(context) )
            {
                DesignSite editCtx=new DesignSite(context.Instance);
                IBaseGaugeCoreService coreService=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
                object member;
                string exp;
                // A property counts as bound when the core service reports a data member for it;
                // the expression is not consulted.
                coreService.GetDataBinding( context.Instance, context.PropertyDescriptor.Name, out member, out exp );
                return member != null;
            }else
                return false;
        }

        public override void PaintValue( PaintValueEventArgs e )
        {
            // Picks the bound icon or the plain-value icon from the current binding state.
            int index = IsDesignTimeDatabound(e.Context)?DataBoundBitmapIndex:ObjectValueBitmapIndex;
            e.Graphics.DrawImage( DesignerUtilities.GetBitmap( index ), e.Bounds );
        }
        /// <summary>
        /// Shows the binding drop-down and replaces binding with the picker's selection. The value
        /// is passed by ref so an override can change it too; this version leaves it untouched.
        /// </summary>
        internal virtual void GetValueFromEditor(ref DesignBindingWrapper binding,ref object value,IServiceProvider serviceProvider, ITypeDescriptorContext context)
        {
            IWindowsFormsEditorService edSvc=(IWindowsFormsEditorService)serviceProvider.GetService( typeof(IWindowsFormsEditorService) );
            DataBindingDropDown picker=new DataBindingDropDown(edSvc,serviceProvider,context,binding);
            edSvc.DropDownControl(picker);
            binding=picker.GetSelectedBinding();
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ( provider != null )
            {
                IWindowsFormsEditorService edSvc=(IWindowsFormsEditorService)provider.GetService( typeof(IWindowsFormsEditorService) );
                if ( edSvc == null )
                    return value;
                DesignSite editCtx=new DesignSite(context.Instance);
                IBaseGaugeCoreService coreService=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
                try
                {
                    object member;
                    string exp;
                    // The property's current binding seeds the picker, so the drop-down opens on
                    // the existing selection.
                    coreService.GetDataBinding( context.Instance, context.PropertyDescriptor.Name, out member, out exp );
                    DesignBindingWrapper binding=new DesignBindingWrapper(member,exp);

                    GetValueFromEditor( ref binding, ref value, provider, context );

                    // A non-null selection is stored as the property's binding. The value returned
                    // below is whatever GetValueFromEditor left in it.
                    if ( binding != null )
                        coreService.AddDataBinding( context.Instance, context.PropertyDescriptor.Name, binding.GetDataSource(), binding.GetDataMember()  );
                }
                catch( Exception exc )
                {
                    throw exc;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Paints the toolbox image that belongs to the value's runtime type.
    /// </summary>
    public class InnerBaseGaugeEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        public override void PaintValue( PaintValueEventArgs e )
        {
            // The value itself supplies the site. If the service has no image for the type,
            // nothing is drawn.
            DesignSite editCtx=new DesignSite(e.Value);
            IGaugeToolboxService srv=(IGaugeToolboxService)editCtx.GetService(typeof(IGaugeToolboxService));
            System.Drawing.Image img=srv.GetImage( e.Value.GetType() );
            if ( img != null )
            {
                // MakeTransparent runs on a new bitmap copied from the toolbox image, and that
                // copy is disposed after drawing.
                using ( System.Drawing.Bitmap bmp=new System.Drawing.Bitmap( img ) )
                {
                    bmp.MakeTransparent( srv.TransparentColor );
                    e.Graphics.DrawImage( bmp, e.Bounds );
                }
            }
        }
    }

    /// <summary>
    /// Paints an indicator icon chosen by indicator kind.
    /// </summary>
    public class IndicatorEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // The value may be a type name given as a string, or an indicator object whose runtime
            // type name is used.
            string typeName;
            if (e.Value is string)
                typeName =(string) e.Value;
            else
            {
                Type type=e.Value.GetType();
                typeName = type.Name;
            }

            int bitmap=0;
            switch( typeName )
            {
                case "Filler": bitmap = 1; break;
                case "Needle": bitmap = 0; break;
                case "Marker": bitmap = 2; break;
                // Any other name throws NotImplementedException instead of drawing a default icon.
                default:
                    throw new NotImplementedException();
            }

            e.Graphics.DrawImage( DesignerUtilities.GetBitmap(bitmap), e.Bounds );
        }
    }

    /// <summary>
    /// Paints an image preview through the image service.
    /// </summary>
    public class BaseImageEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Uses the context's instance for the site when a context exists, and the value
            // otherwise; the service then draws the value itself.
            DesignSite editCtx=new DesignSite( e.Context!=null?e.Context.Instance:e.Value );
	        IImageService srv=(IImageService)editCtx.GetService(typeof(IImageService));
            srv.DrawImage(e.Graphics,e.Bounds,e.Value);
        }
    }
}
