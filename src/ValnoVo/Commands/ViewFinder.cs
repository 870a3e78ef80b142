namespace ValnoVo.Commands
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Management.Automation;
    using System.Xml;

    /// <summary>
    /// Finds the knowledge view for an object from its PowerShell type names, most specific first.
    /// The views are read once from Knowledge.xml in the application folder:
    /// &lt;Knowledge&gt;&lt;View TypeName="..."&gt;&lt;Field Name="..." Style="Value|Label|ToolTip" Expression="..."/&gt;...
    /// A missing or unreadable file means nothing is known.
    /// </summary>
    internal static class ViewFinder
    {
        internal const string FileName = "Knowledge.xml";

        private static Dictionary<string, View> views;
        private static readonly object syncRoot = new object();

        public static View Find(PSObject obj)
        {
            if (obj == null)
                return null;
            Dictionary<string, View> known = Load();
            foreach (string typeName in obj.TypeNames)
            {
                View view;
                if (typeName != null && known.TryGetValue(typeName, out view))
                    return view;
            }
            return null;
        }

        private static Dictionary<string, View> Load()
        {
            lock (syncRoot)
            {
                if (views != null)
                    return views;
                views = new Dictionary<string, View>(StringComparer.OrdinalIgnoreCase);
                string path = Path.Combine(Settings.AppPath ?? string.Empty, FileName);
                if (!File.Exists(path))
                    return views;
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(path);
                    foreach (XmlElement viewNode in document.DocumentElement.SelectNodes("View"))
                    {
                        View view = new View(viewNode.GetAttribute("TypeName"));
                        foreach (XmlElement fieldNode in viewNode.SelectNodes("Field"))
                        {
                            string expression = fieldNode.HasAttribute("Expression") ? fieldNode.GetAttribute("Expression") : null;
                            view.Fields.Add(new Field(fieldNode.GetAttribute("Name"), fieldNode.GetAttribute("Style"), expression));
                        }
                        views[view.TypeName] = view;
                    }
                }
                catch (XmlException)
                {
                }
                return views;
            }
        }
    }
}
