/*
 * Wraps C# or Visual Basic snippets in methods of one generated class, compiles them with CodeDOM,
 * and calls a chosen method by reflection with a chart object as its single argument. AddMethod
 * and AddEvent append wrapped methods to a shared source buffer, and the first such call after a
 * compile clears it. CompileAssembly, reached through CreateAssembly or ExecuteMethod, adds header
 * and footer, compiles with the collected references and closes the block. Execute and
 * ExecuteMethod then create the generated class and invoke the method, and GetReferenceVersion
 * reads a dependency's version from a compiled file.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Collections.Specialized;

namespace DravoTec.Wizard.Internal
{
	public class CodeSampler
	{   
		#region Provides Defaults
		internal const string RunMethodName="Run";
		/// <summary>
		/// Must match the class name written literally by BuildSourceHeader, because
		/// InvokeOnInstance looks the type up by this name.
		/// </summary>
		internal const string GeneratedClassName="EldevexDynamicAssembly";
		#endregion Provides Defaults

		internal StringCollection assemblyReferences;
		internal StringCollection usedNamespaces;
		internal StringCollection errorMessages;
		/// <summary>
		/// Holds only the wrapped methods while a block is open, and the complete compilable text
		/// once FinalizeSource has run.
		/// </summary>
		internal string sourceBuffer;
		/// <summary>
		/// Empty means the compiler picks the output file; after a successful compile it holds that
		/// file's path.
		/// </summary>
		internal string assemblyPath;
		/// <summary>
		/// The output file the compiler chose on the last successful compile, if any.
		/// </summary>
		private string generatedAssemblyPath;
		internal string instanceName;
		internal string instanceTypeName;
		/// <summary>
		/// Visual Basic is the default language until IsVBCode is set.
		/// </summary>
		internal bool useVisualBasic=true;    
		/// <summary>
		/// True while methods are being collected; cleared when the source is finalized, so the
		/// next AddMethod starts a new buffer.
		/// </summary>
		internal bool blockOpen=false;

		public CodeSampler()
		{
			assemblyReferences=new StringCollection();	

			assemblyReferences.Add("System.dll");
			usedNamespaces=new StringCollection();
			usedNamespaces.Add("System");

			errorMessages=new StringCollection();
			assemblyPath="";
			instanceName="chart";
			instanceTypeName="DravoTec.WinForms.Chart";
		}
		#region Properties
		/// <summary>
		/// Collection of all assembly names whichs are required to compile the code.
		/// The collection is pre-filled with the name "System.dll".
		/// </summary>
		public StringCollection ReferencedAssemblies
		{
			get
			{
				return assemblyReferences;
			}
		}

		/// <summary>
		/// Adds the name of an assembly required to compile the passed source code.
		/// </summary>
		/// <param name="val">Name of an Assembly to add.</param>
		/// <returns>The current number of items in the collection</returns>
		public int AddReferencedAssembly(string val)
		{
			// Duplicates are ignored with a case-sensitive comparison, so the returned count only
			// grows when the name is new.
			if(!(assemblyReferences.Contains(val)))
				assemblyReferences.Add(val);
			return assemblyReferences.Count;
		}

		/// <summary>
		/// Collection of all Namespaces used in the passed source code.
		/// The collection is pre-filled with the name "System".
		/// </summary>
		public StringCollection UsedNameSpaces
		{
			get
			{
				return usedNamespaces;
			}
		}

		/// <summary>
		/// Adds the name of a NameSpace used by the passed source code.
		/// </summary>
		/// <param name="val">Name of the NameSpace e.g "System"</param>
		/// <returns>Returns the current number of items in the colletion</returns>
		public int AddUsedNameSpaces(string val)
		{
			if(!(usedNamespaces.Contains(val)))
				usedNamespaces.Add(val);
			return usedNamespaces.Count;
		}

		/// <summary>
		/// Returns a collection of Errors which occured during 
		/// the creation of the assembly
		/// </summary>
		public StringCollection CompilerErrors
		{
			get
			{
				return errorMessages;
			}
		}

		/// <summary>
		/// Returns code, which is passed to the Compiler to build the DLL.
		/// Especially helpfull during debugging
		/// </summary>
		public string GeneratedCode
		{
			get
			{
				return sourceBuffer;
			}
		}

		/// <summary>
		/// Path to the Dll
		/// </summary>
		public string PathToAssembly
		{
			get
			{
				return assemblyPath;
			}
			set
			{
				assemblyPath=value;
			}
		}

		/// <summary>
		/// The Object which will be used to call methods
		/// </summary>
		public string ObjectName
		{
			get
			{
				return instanceName;
			}
			set
			{
				instanceName=value;
			}
		}

		/// <summary>
		/// The ObjectType of the ObjectName object
		/// </summary>
		public string ObjectType
		{
			get
			{
				return instanceTypeName;
			}
			set
			{
				instanceTypeName=value;
			}
		}
		#endregion Properties

		#region Methods
		internal void AppendLineEnding(ref string code)
		{
			code+=(char)13;    // Cariage return
			code+=(char)10;    // New line
		}

		/// <summary>
		/// Returns null instead of throwing when the file does not exist; an existing file that is
		/// not a loadable assembly still makes LoadFrom throw.
		/// </summary>
		internal Assembly LoadAssemblyFile(string path)
		{
			FileInfo info= new FileInfo(path);
			if(!info.Exists)
				return null;
			return Assembly.LoadFrom(path);
		}

		/// <summary>
		/// FinalizeSource must run right before compiling because it wraps the buffer in header and
		/// footer and closes the block; running it twice on the same buffer would wrap the code
		/// twice.
		/// </summary>
		internal Assembly CompileAssembly(Version VersionToUse)
		{
			CodeDomProvider provider=CreateCodeProvider();
			FinalizeSource(VersionToUse);
			Assembly tmp=CompileSource(sourceBuffer, ref provider);
			return tmp;
		}

		private Assembly LoadDomAssembly()
		{
			return CompileAssembly(null);
		}

		/// <summary>
		/// Passes every collected reference to the compiler. A failing compile adds each error text
		/// to CompilerErrors, after any messages from earlier compiles, and returns null.
		/// </summary>
		internal Assembly CompileSource(string tocompile, ref CodeDomProvider provider)
		{
			CompilerParameters param=new CompilerParameters();

			for(int i=(assemblyReferences.Count-1);i>=0;i--)            
				param.ReferencedAssemblies.Add(assemblyReferences[i]);

			CompilerResults results;
			// With no path set, or with the path the compiler chose last time, the compiler chooses
			// the output location, which is recorded into assemblyPath after a successful build.
			bool compilerChoosesPath=assemblyPath.Length==0 || assemblyPath==generatedAssemblyPath;
			if(compilerChoosesPath)
				results=provider.CompileAssemblyFromSource(param, tocompile);
			else
			{
				param.OutputAssembly=assemblyPath;
				results=provider.CompileAssemblyFromSource(param, tocompile);
			}

			if(results.Errors.HasErrors)
			{
				foreach(CompilerError err in results.Errors)
				{
					errorMessages.Add(err.ErrorText);
				}
				return null;
			}

			if(compilerChoosesPath)
				generatedAssemblyPath=assemblyPath=results.PathToAssembly;
			return results.CompiledAssembly;
		}

		internal CodeDomProvider CreateCodeProvider()
		{
			if(useVisualBasic)
				return new Microsoft.VisualBasic.VBCodeProvider();
			return new Microsoft.CSharp.CSharpCodeProvider();
		}

		/// <summary>
		/// With C# and the namespaces System and DravoTec.WinForms, this gives the lines "using
		/// System;" and "using DravoTec.WinForms;", then a blank line, the opening of class
		/// EldevexDynamicAssembly and a marker comment. Visual Basic gives Imports lines and Public
		/// Class instead.
		/// </summary>
		internal string BuildSourceHeader(Version VersionToUse)
		{
			string code="";

			if(!useVisualBasic)
			{
				for(int i=0; i<usedNamespaces.Count; i++)
				{
					code+="using "+usedNamespaces[i]+";";
					AppendLineEnding(ref code);
				}
			}
			else
			{
				for(int i=0; i<usedNamespaces.Count; i++)
				{
					code+="Imports "+usedNamespaces[i];
					AppendLineEnding(ref code);
				}
			}

			// A version line is written only when one is passed; LoadDomAssembly passes null, so
			// assemblies built through ExecuteMethod carry none.
			if (VersionToUse!=null)
			{
				if(!useVisualBasic)
					code+=String.Format("[assembly: System.Reflection.AssemblyVersion(\"{0}\")]\n", VersionToUse);
				else
					code+=String.Format("<Assembly: System.Reflection.AssemblyVersion(\"{0}\")>", VersionToUse);
				AppendLineEnding(ref code);
			}

			if(!useVisualBasic)
			{
				AppendLineEnding(ref code);
				code+="class EldevexDynamicAssembly{";
				AppendLineEnding(ref code);
				code+="//your code starts here";
			}
			else
			{
				AppendLineEnding(ref code);
				code+="Public Class EldevexDynamicAssembly";
				AppendLineEnding(ref code);
				code+=" 'your code starts here";
			}

			AppendLineEnding(ref code);

			return code;
		}

		/// <summary>
		/// Closes the class opened by BuildSourceHeader and clears blockOpen, so building a footer
		/// alone also ends the current block.
		/// </summary>
		internal string BuildSourceFooter()
		{
			string code="";
			AppendLineEnding(ref code);
			if(!useVisualBasic)
			{
				code+=" //you code ends here";
				AppendLineEnding(ref code);
				code+=" }";
			}
			else
			{
				code+=" 'you code ends here";
				AppendLineEnding(ref code);
				code+="End Class";
				AppendLineEnding(ref code);
			}
			blockOpen=false;
			return code;
		}      

		/// <summary>
		/// A snippet containing "public" (C#) or "Public" (VB) anywhere in its text is treated as a
		/// complete method and inserted unchanged. Otherwise, for C# with the name Run and the
		/// default instance settings, the snippet is placed inside "public void
		/// Run(DravoTec.WinForms.Chart chart) { ... }" on separate lines. Visual Basic gets "Public
		/// Sub Run(ByRef chart As DravoTec.WinForms.Chart)" followed by "End Sub".
		/// </summary>
		internal string BuildMethodWrapper(string srccode, string sMethodName)
		{
			string tmp="";
			if(!useVisualBasic)
			{
				bool hasDeclaration=srccode.IndexOf("public",0)!=-1;
				if(!hasDeclaration)    //no method declaration in the sourcecode snippet
				{
					AppendLineEnding(ref tmp);
					tmp+="\tpublic void ";
					tmp+=sMethodName;
					tmp+="(";
					tmp+=instanceTypeName;
					tmp+=" ";
					tmp+=instanceName;
					tmp+=")";
					AppendLineEnding(ref tmp);
					tmp+="\t{";
					AppendLineEnding(ref tmp);
					tmp+="\t";
				}
				tmp+=srccode;
				if(!hasDeclaration)
				{
					AppendLineEnding(ref tmp);
					tmp+="\t}";
				}
				AppendLineEnding(ref tmp);
			}
			else
			{
				bool hasDeclaration=srccode.IndexOf("Public",0)!=-1;
				if(!hasDeclaration)    //no method declaration in the sourcecode snippet
				{
					AppendLineEnding(ref tmp);
					tmp+="\tPublic Sub ";
					tmp+=sMethodName;
					tmp+="(ByRef ";
					tmp+=instanceName;
					tmp+=" As ";
					tmp+=instanceTypeName;
					tmp+=")";
					AppendLineEnding(ref tmp);
					tmp+="\t";
				}
				tmp+=srccode;
				if(!hasDeclaration)
				{
					AppendLineEnding(ref tmp);
					tmp+="\tEnd Sub";
					AppendLineEnding(ref tmp);
				}
				AppendLineEnding(ref tmp);
			}

			return tmp;
		}

		/// <summary>
		/// Clears the buffer only when no block is open, so consecutive AddMethod calls accumulate,
		/// while the first call after a compile discards the previous source.
		/// </summary>
		internal void BeginCodeBlock()
		{
			if(!blockOpen)
			{
				blockOpen=true;
				sourceBuffer="";
			}
		}

		/// <summary>
		/// GeneratedCode returns this full wrapped text afterwards.
		/// </summary>
		internal void FinalizeSource(Version VersionToUse)
		{			
			sourceBuffer=BuildSourceHeader(VersionToUse)+sourceBuffer+BuildSourceFooter();
			blockOpen=false;
		}

		/// <summary>
		/// For the event Click this gives OnClickHandler. Both the subscribing method and the
		/// handler method use this name, so the subscription always points at the generated
		/// handler.
		/// </summary>
		internal static string GetHandlerName(string eventname)
		{
			return "On"+eventname+"Handler";
		}

		/// <summary>
		/// For the event Click this builds a method SetClickHandler that subscribes OnClickHandler
		/// on the chart passed to it. The text already contains the public keyword, so AddMethod
		/// inserts it without wrapping it again.
		/// </summary>
		internal string CreateSetHandlerMethod(string eventname, string delegatetype)
		{
			string tmp="";
			string method="Set"+eventname+"Handler";
			if(!useVisualBasic)
			{
				tmp="\tpublic void "+method+" ("+instanceTypeName+" "+instanceName+")";
				AppendLineEnding(ref tmp);
				tmp+="\t{";
				AppendLineEnding(ref tmp);
				tmp+="\t\t"+instanceName+"."+eventname+" += new "+delegatetype+" ("+GetHandlerName(eventname)+");";
				AppendLineEnding(ref tmp);
				tmp+="\t}";
			}
			else
			{
				tmp="\tPublic Sub "+method+" (ByVal "+instanceName+" As "+instanceTypeName+")";
				AppendLineEnding(ref tmp);
				tmp+="\t\tAddHandler "+instanceName+"."+eventname+", AddressOf "+GetHandlerName(eventname);
				AppendLineEnding(ref tmp);
				tmp+="\tEnd Sub";
			}
			AddMethod(tmp, method);
			return method;
		}

		/// <summary>
		/// The handler always takes sender as object. A second parameter is declared only when
		/// handlerparamname is non-empty, and its type is then taken word for word from
		/// handlerparamtype.
		/// </summary>
		internal void AddEventHandlerMethod(string eventname, string handlerparamtype, string handlerparamname, string srccode)
		{
			string tmp="";
			string handlername=GetHandlerName(eventname);		
			if(!useVisualBasic)
			{
				tmp="\tpublic void "+handlername+" ( object sender";
				if(handlerparamname.Length>0)
					tmp+=", "+handlerparamtype+" "+handlerparamname;
				tmp+=")";
				AppendLineEnding(ref tmp);
				tmp+="\t{";
				AppendLineEnding(ref tmp);
				tmp+=srccode;
				AppendLineEnding(ref tmp);
				tmp+="\t}";
			}
			else
			{
				tmp="\tPublic Sub "+handlername+" (ByVal sender As Object";				
				if(handlerparamname.Length>0)
					tmp+=", ByVal "+handlerparamname+" As "+handlerparamtype;
				tmp+=")";
				AppendLineEnding(ref tmp);
				tmp+=srccode;
				AppendLineEnding(ref tmp);
				tmp+="\tEnd Sub";
			}
			AddMethod(tmp, handlername);
		}

		/// <summary>
		/// Creates the generated class with its parameterless constructor, looks up the public
		/// method by name and calls it with the single argument. Returns null when the class or
		/// method is missing; otherwise it returns the object that was passed in, which the method
		/// may have changed, and discards the method's own return value.
		/// </summary>
		internal object InvokeOnInstance(ref object parameter, ref Assembly SourceAssembly, string sMethodName)
		{
			object obj=SourceAssembly.CreateInstance(GeneratedClassName);
			if(obj==null)
				return null;
			Type instance=SourceAssembly.GetType(GeneratedClassName);
			if(instance==null)
				return null;
			MethodInfo method=instance.GetMethod(sMethodName);
			if(method==null)
				return null;
			object[] parameters=new object [1];
			parameters[0]=parameter;
			// Exceptions thrown inside the snippet reach the caller wrapped in a
			// TargetInvocationException.
			method.Invoke(obj, parameters);
			return parameter;
		}
		#endregion Methods
    
		#region Interface
		/// <summary>
		/// wenn true VB code wäre, ansonsten CSharp code
		/// </summary>
		public bool IsVBCode
		{
			get
			{
				return useVisualBasic;
			}
			set
			{
				useVisualBasic=value;
			}
		}

		/// <summary>
		/// defines a complete method that will be added to the code that should be compiled,
		/// the generated code will wrap the srccode in a method definition, so you only
		/// have to pass the actual algorithm of the method.
		/// The passed code will remain in the buffer, so you can add as many methods to
		/// the assembly as you like. May be you should choose a unique methodnames,
		/// you can not call two method with the same name in an assembly.
		/// Attention: No checks are made!!!
		/// </summary>
		/// <param name="srccode">Your code you want to execute</param>
		/// <param name="sMethod">The unique name of this method</param>
		public void AddMethod(string srccode, string sMethod)
		{
			BeginCodeBlock();
			sourceBuffer+=BuildMethodWrapper(srccode, sMethod);		
		}

		/// <summary>
		/// Adds a method that attaches a handler to the event and the handler itself
		/// to the code that should be compiled.
		/// Attention: No checks are made!!!
		/// </summary>
		/// <param name="eventname">The unique name of this event</param>
		/// <param name="delegatetype">The unaltered name of the delegate the event needs to be called</param>
		/// <param name="handlerparamtype">The unaltered name of the second parameter in the delegate</param>
		/// <param name="handlerparamname">The name to be used for the second parameter in the handler, if empty, no second parameter is declared</param>
		/// <param name="srccode">Your code you want to execute</param>
		/// <returns>The name of the method that attaches the handler</returns>
		public string AddEvent(string eventname, string delegatetype, string handlerparamtype, string handlerparamname, string srccode)
		{
			// Both generated methods end up in the same class. After compiling, the caller invokes
			// the returned Set method with the chart to attach the handler.
			string ret=CreateSetHandlerMethod(eventname, delegatetype);
			AddEventHandlerMethod(eventname, handlerparamtype, handlerparamname, srccode);
			return ret;
		}

		/// <summary>
		/// Builds an assembly from passed sourcecode. This should be called after AddMethod
		/// is finished. The reason, why this is not done within AddMethod is, that there is
		/// no way to remove a method you added with a mistake, all methods are added at once.
		/// </summary>
		public bool CreateAssembly(Version version)
		{
			// Only reports success; the compiled assembly is not kept here, and its file location
			// is available from PathToAssembly.
			Assembly assembly=CompileAssembly(version);
			
			if(assembly==null)
				return false;
			
			return true;
		}		

		/// <summary>
		/// Executes the method of the name "Run", needs an DravoTec.WinForms.Chart object to be passed.
		/// </summary>
		/// <param name="srcobject">Data that should be manipulated in some way</param>
		public object Execute(object srcobject, string assemblyname)
		{
			// Runs the method named Run from an existing assembly file rather than compiling the
			// buffer.
			return ExecuteMethod(srcobject, assemblyname, RunMethodName);
		}

		/// <summary>
		/// allows you to execute code directly, pass the VB/CSharp code, the object you want to manipulate
		/// </summary>
		public object Execute(object srcobject, string srccode, bool bVBCode)
		{
			// The language applies to the whole buffer, including any methods added before this
			// call.
			IsVBCode=bVBCode;
			AddMethod(srccode, RunMethodName);
			return ExecuteMethod(srcobject, RunMethodName);
		}

		public object Execute(object srcobject, StringReader srcreader, bool bVBCode)
		{
			return Execute(srcobject, srcreader.ReadToEnd(), bVBCode);
		}

		/// <summary>
		/// Executes a method with the passed name, needs an DravoTec.WinForms.Chart object to be passed.
		/// </summary>
		/// <param name="srcobject">Data that should be manipulated in some way</param>
		/// <param name="sMethod">method to execute</param>
		public object ExecuteMethod(object srcobject, string sMethod)
		{
			// Compiles whatever the buffer currently holds, without a version, on every call.
			Assembly assembly=LoadDomAssembly();
			if(assembly==null)
				return null;
			return InvokeOnInstance(ref srcobject, ref assembly, sMethod);
		}

		/// <summary>
		/// Executes a method with the passed name, needs an object of passed type to be passed.
		/// </summary>
		/// <param name="srcobject">Data that should be manipulated in some way</param>
		/// <param name="assemblyname">the name of the assembly which contains the object to execute for</param>
		/// <param name="sMethod">name of the method, which should be executed on the object</param>
		public object ExecuteMethod(object srcobject, string assemblyname, string sMethod)
		{
			Assembly assembly=LoadAssemblyFile(assemblyname);
			if(assembly==null)
				return null;
			return InvokeOnInstance(ref srcobject, ref assembly, sMethod);
		}

		/// <summary>
		/// Matches the simple name with a case-sensitive comparison and returns the version of the
		/// first match. Returns null when the file is missing or when no reference has that name.
		/// </summary>
		public Version GetReferenceVersion(string assemblyname, string referencename)
		{			
			Assembly assembly=LoadAssemblyFile(assemblyname);
			if (assembly==null)
				return null;
			AssemblyName[] names=assembly.GetReferencedAssemblies();
			if (names==null)
				return null;
			if (names.Length==0)
				return null;
			for(int i=0; i<names.Length; ++i)
			{
				if (names[i].Name==referencename)
					return names[i].Version;
			}
			return null;
		}
		#endregion Interface
	}
}
