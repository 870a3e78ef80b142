using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using DravoTec.WinForms.DataProviders;
using Microsoft.CSharp;

namespace ValnoVo.Data
{
	/// <summary>
	/// Data read from a SOAP web service: the service described by a WSDL (a URL or a file) gets a
	/// client proxy built at run time, and one of its methods is called with the stored parameter
	/// values. A DataSet or DataTable result is charted as is; an array of objects becomes a table
	/// of their public properties and fields; a single value becomes a one-cell table.
	/// </summary>
	public sealed class WebServiceSource : IDataSource, IPersistableWrapper, IDisposable
	{
		private string wsdl;
		private string method;
		private object[] parameters;
		private IDataSourceHost host;
		private IDataSourceEditor editor;
		private Type proxyType;
		private string proxyWsdl;

		public string Wsdl
		{
			get { return wsdl; }
			set { wsdl = value; }
		}

		public string Method
		{
			get { return method; }
			set { method = value; }
		}

		/// <summary>
		/// The argument values of Method, in parameter order.
		/// </summary>
		public object[] Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}

		#region Proxy

		private Type GetProxyType()
		{
			if (proxyType != null && proxyWsdl == wsdl)
				return proxyType;
			if (string.IsNullOrEmpty(wsdl))
				throw new InvalidOperationException("No WSDL is set for the web service.");

			ServiceDescription description;
			using (WebClient client = new WebClient())
			using (Stream stream = client.OpenRead(wsdl))
			{
				description = ServiceDescription.Read(stream);
			}

			ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
			importer.ProtocolName = "Soap";
			importer.Style = ServiceDescriptionImportStyle.Client;
			importer.AddServiceDescription(description, null, null);

			CodeNamespace codeNamespace = new CodeNamespace("ValnoVo.WebServiceProxy");
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(codeNamespace);
			ServiceDescriptionImportWarnings warnings = importer.Import(codeNamespace, unit);
			if ((warnings & ServiceDescriptionImportWarnings.NoCodeGenerated) != 0)
				throw new InvalidOperationException("The WSDL describes no SOAP service: " + wsdl);

			CompilerParameters options = new CompilerParameters(new string[] { "System.dll", "System.Xml.dll", "System.Web.Services.dll", "System.Data.dll" });
			options.GenerateInMemory = true;
			CompilerResults results;
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				results = provider.CompileAssemblyFromDom(options, unit);
			}
			if (results.Errors.HasErrors)
				throw new InvalidOperationException("The client of the web service could not be built: " + results.Errors[0].ErrorText);

			foreach (Type type in results.CompiledAssembly.GetTypes())
			{
				if (typeof(SoapHttpClientProtocol).IsAssignableFrom(type))
				{
					proxyType = type;
					proxyWsdl = wsdl;
					return proxyType;
				}
			}
			throw new InvalidOperationException("The WSDL describes no SOAP service: " + wsdl);
		}

		private static bool IsWebMethod(MethodInfo info)
		{
			return info.IsDefined(typeof(SoapDocumentMethodAttribute), false) || info.IsDefined(typeof(SoapRpcMethodAttribute), false);
		}

		/// <summary>
		/// Fills combo with the methods of the service and shows the current Method.
		/// </summary>
		public void PopulateMethods(ComboBox combo)
		{
			combo.Items.Clear();
			foreach (MethodInfo info in GetProxyType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (IsWebMethod(info))
					combo.Items.Add(info.Name);
			}
			combo.Text = method;
		}

		/// <summary>
		/// The proxy method for Method (null when the service has none of that name); state gets
		/// the stored argument values.
		/// </summary>
		public MethodInfo GetMethodInfo(out object state)
		{
			state = parameters;
			if (string.IsNullOrEmpty(method))
				return null;
			foreach (MethodInfo info in GetProxyType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (info.Name == method && IsWebMethod(info))
					return info;
			}
			return null;
		}

		/// <summary>
		/// An input for one parameter: a drop-down list for an enum or bool, a text box otherwise;
		/// with showValue the stored value is shown in it.
		/// </summary>
		public Control AddInput(ParameterInfo parameter, bool showValue)
		{
			Type type = parameter.ParameterType;
			object value = null;
			if (showValue && parameters != null && parameter.Position < parameters.Length)
				value = parameters[parameter.Position];
			string text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

			if (type.IsEnum || type == typeof(bool))
			{
				ComboBox combo = new ComboBox();
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				if (type.IsEnum)
					combo.Items.AddRange(Enum.GetNames(type));
				else
					combo.Items.AddRange(new object[] { bool.FalseString, bool.TrueString });
				int index = combo.Items.IndexOf(text);
				combo.SelectedIndex = index >= 0 ? index : 0;
				return combo;
			}

			TextBox box = new TextBox();
			box.Text = text;
			return box;
		}

		internal static object ConvertArgument(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			// A value-type parameter left empty on the page is sent as its type's default (0, false).
			if (text.Length == 0 && type.IsValueType)
				return Activator.CreateInstance(type);
			if (type.IsEnum)
				return Enum.Parse(type, text);
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			if (converter.CanConvertFrom(typeof(string)))
				return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		#endregion

		#region Result

		private static DataTable ToTable(object result)
		{
			DataTable table = result as DataTable;
			if (table != null)
				return table;
			DataSet dataSet = result as DataSet;
			if (dataSet != null)
				return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();

			table = new DataTable();
			IEnumerable rows = result as IEnumerable;
			if (rows == null || result is string)
			{
				table.Columns.Add("Value", result == null ? typeof(string) : result.GetType());
				table.Rows.Add(new object[] { result });
				return table;
			}

			MemberInfo[] members = null;
			foreach (object row in rows)
			{
				if (row == null)
					continue;
				Type rowType = row.GetType();
				if (members == null)
				{
					if (rowType.IsPrimitive || rowType == typeof(string) || rowType == typeof(decimal) || rowType == typeof(DateTime))
					{
						members = new MemberInfo[0];
						table.Columns.Add("Value", rowType);
					}
					else
					{
						ArrayList list = new ArrayList();
						foreach (PropertyInfo property in rowType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
						{
							if (property.GetIndexParameters().Length == 0)
							{
								list.Add(property);
								table.Columns.Add(property.Name, ColumnType(property.PropertyType));
							}
						}
						foreach (FieldInfo field in rowType.GetFields(BindingFlags.Public | BindingFlags.Instance))
						{
							list.Add(field);
							table.Columns.Add(field.Name, ColumnType(field.FieldType));
						}
						members = (MemberInfo[])list.ToArray(typeof(MemberInfo));
					}
				}
				if (members.Length == 0)
				{
					table.Rows.Add(new object[] { row });
					continue;
				}
				object[] values = new object[members.Length];
				for (int i = 0; i < members.Length; i++)
				{
					PropertyInfo property = members[i] as PropertyInfo;
					object cell = property != null ? property.GetValue(row, null) : ((FieldInfo)members[i]).GetValue(row);
					values[i] = cell ?? DBNull.Value;
				}
				table.Rows.Add(values);
			}
			return table;
		}

		private static Type ColumnType(Type type)
		{
			Type underlying = Nullable.GetUnderlyingType(type);
			return underlying ?? type;
		}

		#endregion

		#region IDataSource Members

		IDataSourceHost IDataSource.Host
		{
			get { return host; }
			set { host = value; }
		}

		bool IDataSource.HasData
		{
			get { return !string.IsNullOrEmpty(wsdl) && !string.IsNullOrEmpty(method); }
		}

		object IDataSource.GetData(object arguments)
		{
			object state;
			MethodInfo info = GetMethodInfo(out state);
			if (info == null)
				throw new InvalidOperationException("The web service has no method " + method + ".");
			ParameterInfo[] infos = info.GetParameters();
			object[] values = new object[infos.Length];
			for (int i = 0; i < infos.Length; i++)
			{
				object value = parameters != null && i < parameters.Length ? parameters[i] : null;
				values[i] = ConvertArgument(value, infos[i].ParameterType);
			}
			using (SoapHttpClientProtocol client = (SoapHttpClientProtocol)Activator.CreateInstance(GetProxyType()))
			{
				try
				{
					return new DataTableProvider(ToTable(info.Invoke(client, values)));
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			}
		}

		void IDataSource.ApplyKnowledge(ref string[] valueFields, ref string labelField, ref string[] tipFields, ref string keyLabelField)
		{
		}

		DrillDownFlags IDataSource.DrillDownFlags
		{
			get { return DrillDownFlags.None; }
		}

		object IDataSource.DrillDown(int index, Control parent, ExceptionHandler handler)
		{
			return null;
		}

		object IDataSource.DataBlob
		{
			get { return null; }
			set { }
		}

		IDataSourceEditor IDataSource.Editor
		{
			get
			{
				if (editor == null)
					editor = new WebServiceEditor(this);
				return editor;
			}
		}

		void IDataSource.Close()
		{
			Dispose();
		}

		#endregion

		#region IPersistableWrapper Members

		void IPersistableWrapper.Serialize(bool save, IPersistWrapper serializer)
		{
			serializer.Serialize("Data.WSDL", ref wsdl);
			serializer.Serialize("Data.Method", ref method);
			int count = parameters == null ? 0 : parameters.Length;
			serializer.Serialize("Data.ParameterCount", ref count, 0);
			if (!save)
				parameters = count == 0 ? null : new object[count];
			for (int i = 0; i < count; i++)
			{
				// Values are kept as invariant text; GetData converts them to the parameter types.
				string text = save && parameters[i] != null ? Convert.ToString(parameters[i], CultureInfo.InvariantCulture) : null;
				serializer.Serialize("Data.Parameter" + i.ToString(CultureInfo.InvariantCulture), ref text);
				if (!save)
					parameters[i] = text;
			}
		}

		#endregion

		public void Dispose()
		{
			proxyType = null;
			proxyWsdl = null;
		}
	}
}
