/*
 * Property-grid editor for gauge images. It paints a preview through the image service and opens
 * one of four image editors, chosen by WinForms versus WebForms and by whether the edited instance
 * is a bitmap or a vector image. At design time outside Reporting Services the editor runs inside
 * a modal dialog; otherwise it is asked to run its edit directly and must end in one of two
 * states. A new image is returned only when the editor ends in the ColorPaletteForm state, and
 * every other outcome keeps the incoming value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;
using System.Windows.Forms;

namespace DravoTec.Designer.Gauge
{
    public class ImageEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Painting requires a context because PaintValue draws the context's instance, not
            // e.Value.
            return ( context != null );
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            DesignSite editCtx=new DesignSite(e.Context.Instance);
	        IImageService srv=(IImageService)editCtx.GetService(typeof(IImageService));
            srv.DrawImage(e.Graphics,e.Bounds,e.Context.Instance);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ( context != null )
                return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Edits the value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    DesignSite editCtx = new DesignSite(context.Instance);
                    IBaseGaugeCoreService coreService = (IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
                    ImageEditorBase frm = null;
                    // An instance whose type name lacks "Vector" gets the bitmap editor, and the
                    // others get the vector editor.
                    if (!coreService.IsWebForms && IsBitmapImage(context))
                        frm = new WinFormsBitmapImageEditor(coreService.Component);
                    else if (!coreService.IsWebForms && !IsBitmapImage(context))
                        frm = new WinFormsVectorImageEditor(coreService.Component);
                    else if (coreService.IsWebForms && IsBitmapImage(context))
                        frm = new WebFormsBitmapImageEditor(coreService.Component);
                    else if (coreService.IsWebForms && !IsBitmapImage(context))
                        frm = new WebFormsVectorImageEditor(coreService.Component);

                    if (frm != null)
                    {
                        // The dialog form is disposed once ShowDialog returns.
                        if (coreService.IsDesignTime && !coreService.IsReportingServices)
                        {
                            using (ImageEditorDialog form = new ImageEditorDialog(frm))
                                edSvc.ShowDialog(form);
                        }
                        else
                        {
                            // On the direct path the edit runs at once. A first state other than
                            // the two listed throws FormatException carrying the editor's error
                            // message.
                            frm.ImageEditorFormBase1.EditRequested();
                            switch (frm.FormFirstState)
                            {
                                case ImageEditorAction.ColorPaletteForm:
                                case ImageEditorAction.PatternsOrVectorControl:
                                    break;
                                default:
                                    throw new FormatException( frm.ErrorMsg );
                            }
                        }
                        // Only ColorPaletteForm yields a new image; PatternsOrVectorControl keeps
                        // the old value.
                        if (frm.FormFirstState == ImageEditorAction.ColorPaletteForm)
                            return frm.Image;
                    }
                    return value;
                }
            }

            return base.EditValue(context, provider, value);
        }

        private bool IsBitmapImage(ITypeDescriptorContext context)
        {
            // Checks the runtime type name: Vector anywhere in it means not a bitmap, so
            // VectorImage gives false and BitmapImage gives true.
            string name = context.Instance.GetType().Name;
            return name.IndexOf("Vector") < 0; // no vector
        }
    }
}
