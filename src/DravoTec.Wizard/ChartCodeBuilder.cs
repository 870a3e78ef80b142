/*
 * Compiles the chart sample methods named in an XML configuration into one helper assembly, and
 * renders each sample onto a fresh chart to fill a resource file of preview pictures.
 * BuildAssembly compares the existing assembly's version with the preview component's version,
 * sends every sample name through AddSampleMethod into a shared CodeSampler, and then compiles
 * once. PageNames and dataFiles are parallel lists. FolderPath must be set before building, since
 * every path is joined to it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using DravoTec.Wizard.Internal;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;

namespace DravoTec.Wizard
{
	internal class ChartCodeBuilder
	{

		/// <summary>
		/// DravoTec references are appended to this with plain concatenation, so it needs a trailing
		/// separator.
		/// </summary>
		private string folderPath; 

		/// <summary>
		/// Set by BuildAssembly; AssemblyPath is not usable until then.
		/// </summary>
		private string pageName;

		private string resourceFileName;
		
		/// <summary>
		/// Sample method names in the order they were added; position i matches dataFiles[i].
		/// </summary>
		public ArrayList PageNames; 

		private ArrayList dataFiles; 

		private CodeSampler codeSampler; 

		/// <summary>
		/// True from CreateSampler until Compile, so a rebuild creates and seeds the sampler only
		/// once.
		/// </summary>
		private bool samplerPending; 

		public ChartCodeBuilder() 
		{
			PageNames = new ArrayList(); 
			dataFiles = new ArrayList();
			codeSampler = new CodeSampler();
		}

		public string FolderPath
		{
			get
			{
				return folderPath;
			}
			set
			{
				folderPath = value;
			}
		}

		public string AssemblyPath
		{
			get
			{
				// Example: folder C:\W\ and page Bars give C:\W\Bars.dll.
				return Path.Combine(folderPath, pageName) + ".dll";
			}
		}

		/// <summary>
		/// This also clears folderPath, so FolderPath must be set again before the next build.
		/// </summary>
		public void ResetState()
		{
			PageNames.Clear(); 
			dataFiles.Clear(); 
			codeSampler = new CodeSampler(); 
			folderPath = null; 
			samplerPending = false;
		}

		/// <summary>
		/// Routes each node by element name into the sampler or the ref outputs. addLists gates
		/// only the grouped References and NameSpaces sections, and duplicates in them are skipped.
		/// A group is ignored when its first child is not the expected element. Unknown names are
		/// ignored.
		/// </summary>
		private void ParseCodeNodes(XmlNodeList nodes, ref CodeSampler sampler, bool addLists, ref bool isVBCode, ref string code, ref string toolTip) 
		{
			foreach (XmlNode node in nodes)
			{
				switch (node.Name)
				{
					case "Language": 
						// Any value other than exactly C# marks the code as VB. Nothing here
						// resets the flag to false.
						if (node.Attributes.GetNamedItem("Value").Value != "C#") 
						{
							isVBCode = true;
						}
						break;
					case "Reference": 
					{
						string reference = node.Attributes.GetNamedItem("Value").Value; 
						if (reference.IndexOf("DravoTec") != -1) 
						{
							reference = folderPath + reference; 
						}
						sampler.AddReferencedAssembly(reference); 
						break;
					}
					case "References": 
						if (node.FirstChild.Name != "Reference")
						{
							break;
						}
						if (addLists) 
						{
							foreach (XmlNode referenceNode in node.ChildNodes)
							{
								string reference = referenceNode.Attributes.GetNamedItem("Value").Value;
								if (reference.IndexOf("DravoTec") != -1) 
								{
									reference = folderPath + reference;
								}
								if (!sampler.ReferencedAssemblies.Contains(reference)) 
								{
									sampler.ReferencedAssemblies.Add(reference);
								}
							}
						}
						break;
					case "NameSpaces": 
						if (node.FirstChild.Name != "NameSpace")
						{
							break;
						}
						if (addLists)
						{
							foreach (XmlNode nameSpaceNode in node.ChildNodes)
							{
								string item = nameSpaceNode.Attributes.GetNamedItem("Value").Value;
								if (!sampler.UsedNameSpaces.Contains(item)) 
								{
									sampler.UsedNameSpaces.Add(item);
								}
							}
						}
						break;
					case "NameSpace": 
					{
						string nameSpace = node.Attributes.GetNamedItem("Value").Value; 
						sampler.AddUsedNameSpaces(nameSpace); 
						break;
					}
					case "ToolTip":
						toolTip = node.Attributes.GetNamedItem("Text").Value;
						break;
					case "Code": 
						sampler.ObjectName = node.Attributes.GetNamedItem("ObjectName").Value; 
						code = node.InnerText;
						break;
				}
			}
		}

		/// <summary>
		/// The new sampler writes to AssemblyPath, so pageName must already be set.
		/// </summary>
		private void CreateSampler(bool isVBCode) 
		{
			if (codeSampler != null) 
			{
				codeSampler = null;
			}
			codeSampler = new CodeSampler(); 
			codeSampler.PathToAssembly = AssemblyPath; 
			codeSampler.IsVBCode = isVBCode; 
			samplerPending = true;
		}

		/// <summary>
		/// On failure, all compiler errors are shown in one message box. samplerPending is cleared
		/// either way, so the next rebuild starts a new sampler.
		/// </summary>
		private bool Compile(Version version)
		{
			bool succeeded = false;
			if (codeSampler == null) 
			{
				return false;
			}
			succeeded = codeSampler.CreateAssembly(version);
			if (!succeeded)
			{
				string text = "The Following Compilation errors have occured:\r\n";
				foreach (string error in codeSampler.CompilerErrors)
				{
					text = text + error + "\r\n";
				}
				MessageBox.Show(text); 
			}
			samplerPending = false; 
			return succeeded;
		}

		/// <summary>
		/// output gets the generated code with each compiler error on its own line, and it stays
		/// unchanged when the method returns null. The data file is applied even when execution
		/// fails.
		/// </summary>
		public bool ExecuteSample(Chart chart, ref string output, string methodName) 
		{
			bool succeeded = false;
			if (codeSampler == null) 
			{
				return false;
			}
			if (codeSampler.ExecuteMethod(chart, AssemblyPath, methodName) != null)
			{
				output = codeSampler.GeneratedCode; 
				if (codeSampler.CompilerErrors.Count <= 0) 
				{
					succeeded = true;
				}
				else
				{
					foreach (string error in codeSampler.CompilerErrors)
					{
						output = output + "\r\n";
						output = output + error;
					}
				}
			}
			ApplyDataFile(chart, methodName); 
			return succeeded;
		}

		private void ApplyDataFile(Chart chart, string methodName) 
		{
			// The index also works for dataFiles because both lists are always appended together.
			int index = PageNames.IndexOf(methodName); 
			if (index != -1) 
			{
				string dataFile = (string)dataFiles[index];
				if (dataFile != null && dataFile.Length > 0) 
				{
					chart.RandomData.File = Path.Combine(folderPath, dataFile);
				}
			}
		}

		/// <summary>
		/// With rebuild, the first call creates the sampler, clears the lists and loads the shared
		/// References and NameSpaces sections. Later calls only add method bodies. Without rebuild,
		/// only the name is recorded. Names missing from Code, or already present, are skipped.
		/// </summary>
		private bool AddSampleMethod(XmlElement config, string methodName, bool rebuild)
		{
			if (codeSampler == null) 
			{
				return false;
			}
			bool isVBCode = false; 
			XmlNode codeNode = config["Code"][methodName]; 
			string toolTip = null;
			string code = null;
			if (codeNode != null) 
			{
				// In a rebuild, the language found for the first sample decides the language of
				// the whole sampler.
				ParseCodeNodes(codeNode.ChildNodes, ref codeSampler, rebuild, ref isVBCode, ref code, ref toolTip);
			}
			if (rebuild)
			{
				if (!samplerPending)
				{
					CreateSampler(isVBCode);
					if (codeNode != null)
					{
						ParseCodeNodes(codeNode.ChildNodes, ref codeSampler, rebuild, ref isVBCode, ref code, ref toolTip);
					}
					PageNames.Clear();
					dataFiles.Clear();
					// config must contain References and NameSpaces elements; otherwise Item(0)
					// returns null and this line throws.
					ParseCodeNodes(config.GetElementsByTagName("References").Item(0).ChildNodes, ref codeSampler, true, ref isVBCode, ref code, ref toolTip);
					ParseCodeNodes(config.GetElementsByTagName("NameSpaces").Item(0).ChildNodes, ref codeSampler, true, ref isVBCode, ref code, ref toolTip);
				}
				if (PageNames.Contains(methodName) || codeNode == null)
				{
					return true;
				}
				codeSampler.AddMethod(code, methodName);
				PageNames.Add(methodName); 
				dataFiles.Add(null); 
				return true;
			}
			if (codeNode == null || PageNames.Contains(methodName)) 
			{
				return true;
			}
			PageNames.Add(methodName); 
			dataFiles.Add(null);
			return true;
		}

		private Chart GetPreviewChart(Wizard wizard) 
		{
			Chart chart = wizard.ComponentPreview.Chart; 
			chart.Reset(); 
			return chart;
		}

		public bool BuildAssembly(XmlNodeList types, XmlElement config, Wizard wizard) 
		{
			pageName = wizard.GetUniquePageName(config); 
			bool rebuild = false; 
			AssemblyName name = wizard.ComponentPreview.GetType().Assembly.GetName(); 
			Version version = name.Version;
			if (!File.Exists(AssemblyPath)) 
			{
				rebuild = true;
			}
			else
			{
				try
				{
					if (AssemblyName.GetAssemblyName(AssemblyPath).Version < version) 
					{
						rebuild = true;
					}
				}
				catch
				{
					rebuild = true;
				}
			}
			foreach (XmlNode typeNode in types)
			{
				if (typeNode.Name == "TYPE" && typeNode.HasChildNodes)
				{
					foreach (XmlNode sampleNode in typeNode.ChildNodes)
					{
						if (sampleNode.NodeType == XmlNodeType.Element)
						{
							AddSampleMethod(config, sampleNode.Attributes.GetNamedItem("FUNC").Value, rebuild);
						}
					}
				}
			}
			AddSampleMethod(config, "ResetChart", rebuild);
			if (!rebuild) 
			{
				return true;
			}
			return Compile(version);
		}

		/// <summary>
		/// An existing resource file is reused. Otherwise each sample runs on a fresh chart, is
		/// exported at 1000 by 1000 into memory, and is stored as a metafile under its method name
		/// plus .bmp. A sample that throws still gets a picture of whatever the chart holds.
		/// </summary>
		public bool BuildResources(XmlNodeList types, XmlElement config, out ResourceSet resources, Wizard wizard) 
		{
			resourceFileName = wizard.GetUniquePageName(config) + ".Resources"; 
			string resourcePath = Path.Combine(folderPath, resourceFileName); 
			if (File.Exists(resourcePath)) 
			{
				resources = new ResourceSet(Path.Combine(wizard.WizardPath, resourceFileName)); 
				return true;
			}
			IResourceWriter resourceWriter = new ResourceWriter(resourcePath);
			wizard.ClearPreviewCache();
			foreach (XmlNode typeNode in types)
			{
				if (typeNode.Name == "TYPE" && typeNode.HasChildNodes)
				{
					foreach (XmlNode sampleNode in typeNode.ChildNodes)
					{
						if (sampleNode.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						Chart chart = new Chart();
						PrepareChart(chart);
						string output = null;
						string methodName = sampleNode.Attributes.GetNamedItem("FUNC").Value;
						try
						{
							ExecuteSample(chart, ref output, methodName);
						}
						catch
						{
						}
						string imageName = methodName + ".bmp";
						MemoryStream memoryStream = new MemoryStream();
						chart.Border = null;
						chart.PlotAreaColor = Color.Transparent;
						chart.Background = new SolidBackground(Color.Transparent);
						chart.ExtraStyle |= (ChartStyles)64;
						chart.ExportImageSize = new Size(1000, 1000);
						chart.Export(FileFormat.Metafile, memoryStream);
						// The export is already in memoryStream, so the chart can be disposed
						// before the stream is read.
						chart.Dispose();
						// The stream is rewound so the Metafile reads the export from its first
						// byte.
						memoryStream.Seek(0L, SeekOrigin.Begin);
						Metafile image = new Metafile(memoryStream);
						resourceWriter.AddResource(imageName, image);
						wizard.ClearPreviewCache();
					}
				}
				wizard.ClearPreviewCache();
			}
			// The ResourceSet is opened only after Close has released the written file.
			resourceWriter.Generate();
			wizard.ClearPreviewCache();
			resourceWriter.Close(); 
			resources = new ResourceSet(Path.Combine(wizard.WizardPath, resourceFileName));
			wizard.ClearPreviewCache();
			return true;
		}

		/// <summary>
		/// Three series of four random points give each preview the same data size before the
		/// sample runs.
		/// </summary>
		private static void PrepareChart(Chart chart) 
		{
			chart.Background = null; 
			chart.Border = null; 
			chart.LegendBox.Visible = false; 
			chart.RandomData.Series = 3; 
			chart.RandomData.Points = 4;
		}
	}
}
