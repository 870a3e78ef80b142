/*
 * Provides property-grid editors for a point location and for values that can be data bound. The
 * location editor reuses the shared coordinate drop-down with a point-marker customizer. The
 * data-bound value editor opens one drop-down that returns a binding and a literal value together.
 * When design-time binding is unavailable, it hands both editing and painting to the plain value
 * editor. The plain value editor shows a culture-aware value form and paints a glyph chosen by the
 * value's type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

namespace DravoTec.Designer.Gauge
{
    public class LocationEditor : CoordinateEditor
    {
        internal override GaugeCustomizer CreateCustomizer()
        {
            return new PointMarker() ;
        }
    }

    /// <summary>
    /// Edits a value that can also be data bound. When design-time binding is unavailable, it falls
    /// back to the plain initial-value drop-down.
    /// </summary>
    public class DataBoundValueEditor : DataBoundPropertyEditor
    {
        /// <summary>
        /// Unlike the base, the style does not depend on whether binding is enabled, because
        /// EditValue falls back to the plain value drop-down; only a missing context gives no
        /// editor.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ( context != null )
                return UITypeEditorEditStyle.DropDown;
            else
                return UITypeEditorEditStyle.None;
        }
        /// <summary>
        /// Painting is offered for any context, since the unbound path still has a type glyph to
        /// draw.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return context != null;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // A bound property shows the binding glyph; otherwise the glyph for the value's kind
            // is shown.
            if ( IsDesignTimeDatabound(e.Context) )
            {
                // The base paints the binding glyph here; its own bound check repeats the one just
                // made.
                base.PaintValue(e);
                return;
            }

            // This path is also taken when binding is disabled, because IsDesignTimeDatabound then
            // returns false.
            new ObjectValueEditor().PaintValue( e );
        }
        /// <summary>
        /// A single drop-down returns both the binding and the literal value; both are written back
        /// through the ref parameters.
        /// </summary>
        internal override void GetValueFromEditor(ref DesignBindingWrapper binding,ref object value,IServiceProvider serviceProvider, ITypeDescriptorContext context)
        {
            DesignSite editCtx=new DesignSite(context.Instance);
            // The core service supplies the culture for the session and is used without a null
            // check, so it must be available.
            IBaseGaugeCoreService coreService=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));

            IWindowsFormsEditorService edSvc=(IWindowsFormsEditorService)serviceProvider.GetService( typeof(IWindowsFormsEditorService) );
            LocationEditSession picker=new LocationEditSession( coreService.Culture, edSvc, serviceProvider, context, binding );
            LocationDropDown dropDown=new LocationDropDown(picker);
            // The current value is seeded before the drop-down opens, so the picker starts from
            // it.
            picker.Value=value;

            edSvc.DropDownControl(dropDown);
            // Both results are read after DropDownControl returns; the base EditValue then stores
            // a non-null binding and returns the updated value.
            binding=picker.Binding;
            value=picker.Value;
            
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // With binding disabled, the whole edit goes to the plain value drop-down, which
            // matches the DropDown style reported above.
            if ( !IsDesignTimeDatabindingEnabled(context) )
            {
                return new ObjectValueEditor().EditValue(context,provider,value);
            }
            return base.EditValue(context, provider, value);
        }
    }

    public class ObjectValueEditor : UITypeEditor
    {
        /// <summary>
        /// Title shown on the value drop-down.
        /// </summary>
        internal const string InitialValueLabel="Initial Value";
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ( context != null )
                return UITypeEditorEditStyle.DropDown;
            return base.GetEditStyle(context);
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
		    if ( context != null && provider != null )
		    {
			    IWindowsFormsEditorService edSvc=(IWindowsFormsEditorService)provider.GetService( typeof(IWindowsFormsEditorService) );
			    if ( edSvc != null )
			    {
                    DesignSite editCtx=new DesignSite(context.Instance);
                    IBaseGaugeCoreService coreService=(IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
				    // The form formats and parses with the core service's culture; that service
				    // must be present because it is dereferenced directly.
				    ObjectValueForm form=new ObjectValueForm(edSvc,coreService.Culture);
				    form.Title=InitialValueLabel;
				    form.Value=value;
				    edSvc.DropDownControl(form);
				    // Whatever the form holds after closing is returned; this editor makes no
				    // cancel check of its own.
				    return form.Value;
			    }
		    }
		    return base.EditValue(context, provider, value);
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override void PaintValue(PaintValueEventArgs e)
        {
            int bitmap;
            // Numeric values get glyph 4, DateTime gets 5, and anything else, including a null
            // value, gets 3.
            if ( e.Value != null && GaugeDesignerHelpers.IsNumericType(e.Value.GetType()) )
                bitmap=4;
            else if ( e.Value is DateTime )
                bitmap=5;
            else
                bitmap=3;

            e.Graphics.DrawImage( DesignerUtilities.GetBitmap(bitmap), e.Bounds );
        }
    }

}
