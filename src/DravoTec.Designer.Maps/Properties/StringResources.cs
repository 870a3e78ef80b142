/*
 * Lazily creates and caches one ResourceManager over this assembly's resources, and holds a
 * culture value that callers read and replace through static accessors.
 */
namespace DravoTec.Designer.Maps.Properties {


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class StringResources {
        
        /// <summary>
        /// Stays null until the first GetResourceManager call; after that the same instance is
        /// returned to every caller.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceManager;
        
        /// <summary>
        /// Null until SetResourceCulture assigns a value; GetResourceCulture returns it unchanged.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringResources() {
        }
        
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            // The manager is built on first access only, so later calls skip construction.
            if (object.ReferenceEquals(resourceManager, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DravoTec.Designer.Maps.Properties.Resources", typeof(DravoTec.Designer.Maps.Properties.StringResources).Assembly);
                resourceManager = temp;
            }
            return resourceManager;
        }
        
        internal static global::System.Globalization.CultureInfo GetResourceCulture() {
            return resourceCulture;
        }
        
        internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
            resourceCulture = value;
        }
    }
}
