#region Usings

using System;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using System.ComponentModel.Design;
using DravoTec.Designer;

#endregion

namespace DravoTec.Wizard
{
    /// <summary>
    /// Wizard component interface.
    /// </summary>
	public interface IWizardComponentPreview
	{
        /// <summary>
        /// Gets the chart.
        /// </summary>
        /// <value>The chart.</value>
        Chart Chart { get; }

        /// <summary>
        /// Gets the preview form.
        /// </summary>
        /// <value>The preview form.</value>
        Form PreviewForm { get; }

        /// <summary>
        /// Gets/sets the current gallery icon.
        /// </summary>
        /// <value>The current gallery icon.</value>
        System.Drawing.Image CurrentGalleryIcon{ get; set;}



        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <param name="previewForm">The preview form.</param>
		void InitializeComponent(Form previewForm);
        
        /// <summary>
        /// Creates a new component.
        /// </summary>
		void CreateNewComponent();
		
        /// <summary>
        /// Releases all resources used by the <see cref="T:DravoTec.Wizard.IWizardComponentPreview"/> object.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Hooks the design time component.
        /// </summary>
		void HookDesignTimeComponent();
		
        /// <summary>
        /// Gets a value indicating whether [make visible].
        /// </summary>
        /// <value><c>true</c> if make visible; otherwise, <c>false</c>.</value>
		bool MakeVisible{get;}
        
        /// <summary>
        /// Gets the init data string.
        /// </summary>
        /// <value>The init data string.</value>
        string InitDataString{get;}
        
        /// <summary>
        /// Loads the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="createObjectDelegate">The create object delegate.</param>
		void Load(MemoryStream stream, EventHandler createObjectDelegate);
        
        /// <summary>
        /// Unloads the component.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        /// <returns></returns>
		MemoryStream UnLoad(DialogResult dialogResult);
        
        /// <summary>
        /// Raises the component changed event.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        /// <returns></returns>
		bool RaiseComponentChanged(DialogResult dialogResult);
        
        /// <summary>
        /// Gets the name of the core.
        /// </summary>
        /// <value>The name of the core.</value>
        string CoreName { get; }

        /// <summary>
        /// Gets/sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        object DataSource{get;set;}
	}
}
