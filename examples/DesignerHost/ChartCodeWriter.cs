using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// Writes the designed form to code as a Windows Forms designer does (an InitializeComponent
	/// method), and reads code back by compiling it. This is the host's code generator: Mono's
	/// component serializer recurses without end on nested objects it cannot describe, so the
	/// host walks the properties itself with the framework's rules (hidden properties skipped,
	/// content properties written member by member, writable visible ones assigned when they
	/// differ from their default), and hands every object whose type names its own
	/// DesignerSerializer (the chart's galleries: GalleryObjSerializer) to that serializer.
	/// </summary>
	public sealed class ChartCodeWriter
	{
		const int MaxDepth = 8;
		readonly IDesignerHost host;
		// the expression each written object was reached by: a property that refers to one of them
		// (a series' AxisY to the chart's AxisY2) is written as that expression, as a designer does
		readonly Dictionary<object, CodeExpression> expressions = new Dictionary<object, CodeExpression>(new ReferenceComparer());

		public ChartCodeWriter(IDesignerHost host)
		{
			this.host = host;
		}

		public CodeCompileUnit Write(string ns, string className)
		{
			CodeCompileUnit unit = new CodeCompileUnit();
			CodeNamespace space = new CodeNamespace(ns);
			unit.Namespaces.Add(space);
			Type rootType = host.RootComponent.GetType();
			CodeTypeDeclaration type = new CodeTypeDeclaration(className);
			type.IsPartial = false;
			type.BaseTypes.Add(new CodeTypeReference(rootType));
			space.Types.Add(type);
			CodeConstructor ctor = new CodeConstructor();
			ctor.Attributes = MemberAttributes.Public;
			ctor.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "InitializeComponent"));
			type.Members.Add(ctor);
			CodeMemberMethod init = new CodeMemberMethod();
			init.Name = "InitializeComponent";
			init.Attributes = MemberAttributes.Private;
			type.Members.Add(init);

			DesignerSerializationManager manager = new DesignerSerializationManager(host);
			using (manager.CreateSession())
			{
				IDesignerSerializationManager m = manager;
				AddMemberSerializers(m);
				CodeThisReferenceExpression root = new CodeThisReferenceExpression();
				m.Context.Push(new RootContext(root, host.RootComponent));
				List<IComponent> children = new List<IComponent>();
				foreach (IComponent component in host.Container.Components)
				{
					if (component == host.RootComponent)
						continue;
					children.Add(component);
					string name = component.Site.Name;
					CodeMemberField field = new CodeMemberField(component.GetType(), name);
					field.Attributes = MemberAttributes.Private;
					type.Members.Add(field);
					CodeFieldReferenceExpression target = new CodeFieldReferenceExpression(root, name);
					init.Statements.Add(new CodeAssignStatement(target, new CodeObjectCreateExpression(component.GetType())));
				}
				foreach (IComponent component in children)
				{
					CodeFieldReferenceExpression target = new CodeFieldReferenceExpression(root, component.Site.Name);
					init.Statements.Add(new CodeCommentStatement(component.Site.Name));
					WriteMembers(m, init.Statements, component, target, new HashSet<object>(new ReferenceComparer()), 0);
				}
				init.Statements.Add(new CodeCommentStatement(host.RootComponent.Site.Name));
				Control rootControl = host.RootComponent as Control;
				foreach (IComponent component in children)
				{
					Control control = component as Control;
					if (control != null && rootControl != null && control.Parent == rootControl)
						init.Statements.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(root, "Controls"), "Add", new CodeFieldReferenceExpression(root, component.Site.Name)));
				}
				if (rootControl != null)
				{
					init.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(root, "ClientSize"), ValueExpression(((Form)rootControl).ClientSize)));
					init.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(root, "Text"), new CodePrimitiveExpression(rootControl.Text)));
				}
			}
			return unit;
		}

		/// <summary>
		/// The serializers of properties and events (which the serializers named by types use)
		/// come from the framework's CodeDom serialization provider; the .NET Framework finds it
		/// through DefaultSerializationProvider, Mono's manager only when a loader adds it.
		/// </summary>
		static void AddMemberSerializers(IDesignerSerializationManager m)
		{
			if (m.GetSerializer(typeof(PropertyDescriptor), typeof(MemberCodeDomSerializer)) != null)
				return;
			Type provider = typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.CodeDomSerializationProvider", false);
			if (provider != null)
				m.AddSerializationProvider((IDesignerSerializationProvider)Activator.CreateInstance(provider, true));
		}

		public string WriteCSharp(string ns, string className)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			CodeGeneratorOptions options = new CodeGeneratorOptions();
			options.BracingStyle = "C";
			new CSharpCodeProvider().GenerateCodeFromCompileUnit(Write(ns, className), text, options);
			return text.ToString();
		}

		/// <summary>
		/// Compiles code written by WriteCSharp and creates the form it describes (its constructor
		/// runs InitializeComponent).
		/// </summary>
		public static Form ReadBack(string code, string typeName)
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				string name = assembly.GetName().Name;
				if (name == "System" || name == "System.Drawing" || name == "System.Windows.Forms" || name.StartsWith("DravoTec.WinForms"))
				{
					if (!assembly.IsDynamic && assembly.Location.Length != 0 && !parameters.ReferencedAssemblies.Contains(assembly.Location))
						parameters.ReferencedAssemblies.Add(assembly.Location);
				}
			}
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
			if (results.Errors.HasErrors)
			{
				System.Text.StringBuilder errors = new System.Text.StringBuilder();
				foreach (CompilerError error in results.Errors)
				{
					if (!error.IsWarning)
						errors.AppendLine(error.ToString());
				}
				throw new InvalidOperationException("The designer code does not compile:\n" + errors);
			}
			return (Form)Activator.CreateInstance(results.CompiledAssembly.GetType(typeName, true));
		}

		void WriteMembers(IDesignerSerializationManager m, CodeStatementCollection statements, object value, CodeExpression target, HashSet<object> written, int depth)
		{
			if (depth > MaxDepth || !written.Add(value))
				return;
			expressions[value] = target;
			// by name, as a forms designer writes them (AllSeries.Gallery before GalleryAttributes)
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value, new Attribute[] { DesignOnlyAttribute.No }).Sort())
			{
				if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
					continue;
				if (value is Control && (property.Name == "Controls" || property.Name == "DataBindings" || property.Name == "Name"))
					continue;
				bool changed;
				object current;
				try
				{
					changed = property.ShouldSerializeValue(value);
					current = property.GetValue(value);
				}
				catch (Exception)
				{
					continue;
				}
				if (!changed)
					continue;
				CodeExpression member = new CodePropertyReferenceExpression(target, property.Name);
				if (property.SerializationVisibility == DesignerSerializationVisibility.Content)
				{
					if (current != null)
						WriteContent(m, statements, value, property, current, member, written, depth);
					continue;
				}
				if (property.IsReadOnly)
					continue;
				WriteAssignment(m, statements, member, current, property.PropertyType, written, depth);
			}
		}

		void WriteContent(IDesignerSerializationManager m, CodeStatementCollection statements, object owner, PropertyDescriptor property, object value, CodeExpression member, HashSet<object> written, int depth)
		{
			CodeDomSerializer own = OwnSerializer(m, value);
			if (own != null)
			{
				ExpressionContext context = new ExpressionContext(member, property.PropertyType, owner, value);
				m.Context.Push(context);
				try
				{
					CodeStatementCollection code = own.Serialize(m, value) as CodeStatementCollection;
					if (code != null)
						statements.AddRange(code);
				}
				finally
				{
					m.Context.Pop();
				}
				return;
			}
			IEnumerable items = value as IEnumerable;
			if (items != null && !(value is string))
			{
				PropertyInfo indexer = value.GetType().GetProperty("Item", new Type[] { typeof(int) });
				if (indexer == null)
					return;
				bool add = value is ICollection && value.GetType().GetMethod("Add", new Type[] { indexer.PropertyType }) != null;
				int index = 0;
				foreach (object item in items)
				{
					if (item != null && !item.GetType().IsPrimitive && !(item is string))
					{
						// an item a new object does not hold (a title the wizard added) is added first,
						// and one of a derived type (TitleDockable) is written through a cast to it
						Type type = item.GetType();
						CodeExpression element = new CodeIndexerExpression(member, new CodePrimitiveExpression(index));
						if (add && type.IsPublic && type.GetConstructor(Type.EmptyTypes) != null)
							statements.Add(new CodeConditionStatement(new CodeBinaryOperatorExpression(new CodePropertyReferenceExpression(new CodeCastExpression(typeof(ICollection), member), "Count"), CodeBinaryOperatorType.LessThanOrEqual, new CodePrimitiveExpression(index)),
								new CodeExpressionStatement(new CodeMethodInvokeExpression(member, "Add", new CodeObjectCreateExpression(type)))));
						WriteMembers(m, statements, item, type == indexer.PropertyType ? element : new CodeCastExpression(type, element), written, depth + 1);
					}
					index++;
				}
				return;
			}
			WriteMembers(m, statements, value, member, written, depth + 1);
		}

		void WriteAssignment(IDesignerSerializationManager m, CodeStatementCollection statements, CodeExpression member, object value, Type declared, HashSet<object> written, int depth)
		{
			CodeExpression expression;
			if (value == null || !expressions.TryGetValue(value, out expression))
				expression = ValueExpression(value);
			if (expression != null)
			{
				statements.Add(new CodeAssignStatement(member, expression));
				return;
			}
			// an object the framework cannot describe: created anew, then its members written
			Type type = value.GetType();
			if (type.IsPublic && type.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
			{
				statements.Add(new CodeAssignStatement(member, new CodeObjectCreateExpression(type)));
				CodeExpression typed = declared == type ? member : new CodeCastExpression(type, member);
				WriteMembers(m, statements, value, typed, written, depth + 1);
			}
		}

		/// <summary>The serializer a type names for itself with [DesignerSerializer], if any.</summary>
		static CodeDomSerializer OwnSerializer(IDesignerSerializationManager m, object value)
		{
			foreach (Attribute attribute in TypeDescriptor.GetAttributes(value))
			{
				DesignerSerializerAttribute named = attribute as DesignerSerializerAttribute;
				if (named == null)
					continue;
				Type serializerType = Type.GetType(named.SerializerTypeName, false);
				if (serializerType != null && typeof(CodeDomSerializer).IsAssignableFrom(serializerType) && serializerType.Assembly != typeof(CodeDomSerializer).Assembly)
					return (CodeDomSerializer)m.GetSerializer(value.GetType(), typeof(CodeDomSerializer));
			}
			return null;
		}

		/// <summary>
		/// An expression creating the value: primitives, strings, enums, types, arrays and values
		/// whose converter gives an InstanceDescriptor. Null when none of these applies.
		/// </summary>
		public static CodeExpression ValueExpression(object value)
		{
			if (value == null || value is string || value.GetType().IsPrimitive)
				return new CodePrimitiveExpression(value);
			Type type = value.GetType();
			if (type.IsEnum)
				return EnumExpression((Enum)value);
			if (value is Type)
				return new CodeTypeOfExpression((Type)value);
			if (value is decimal)
				return new CodePrimitiveExpression(value);
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				CodeArrayCreateExpression create = new CodeArrayCreateExpression(type.GetElementType());
				foreach (object element in array)
				{
					CodeExpression e = ValueExpression(element);
					if (e == null)
						return null;
					create.Initializers.Add(e);
				}
				return create;
			}
			TypeConverter converter = TypeDescriptor.GetConverter(value);
			if (converter == null || !converter.CanConvertTo(typeof(InstanceDescriptor)))
				return null;
			InstanceDescriptor descriptor;
			try
			{
				descriptor = converter.ConvertTo(value, typeof(InstanceDescriptor)) as InstanceDescriptor;
			}
			catch (Exception)
			{
				return null;
			}
			if (descriptor == null || !descriptor.IsComplete)
				return null;
			List<CodeExpression> arguments = new List<CodeExpression>();
			foreach (object argument in descriptor.Arguments)
			{
				CodeExpression e = ValueExpression(argument);
				if (e == null)
					return null;
				arguments.Add(e);
			}
			MemberInfo member = descriptor.MemberInfo;
			if (member is ConstructorInfo)
				return new CodeObjectCreateExpression(member.DeclaringType, arguments.ToArray());
			CodeTypeReferenceExpression declaring = new CodeTypeReferenceExpression(member.DeclaringType);
			if (member is MethodInfo)
				return new CodeMethodInvokeExpression(declaring, member.Name, arguments.ToArray());
			if (member is PropertyInfo)
				return new CodePropertyReferenceExpression(declaring, member.Name);
			if (member is FieldInfo)
				return new CodeFieldReferenceExpression(declaring, member.Name);
			return null;
		}

		static CodeExpression EnumExpression(Enum value)
		{
			Type type = value.GetType();
			CodeTypeReferenceExpression enumType = new CodeTypeReferenceExpression(type);
			if (Enum.IsDefined(type, value))
				return new CodeFieldReferenceExpression(enumType, value.ToString());
			if (type.IsDefined(typeof(FlagsAttribute), false))
			{
				ulong bits = Convert.ToUInt64(value, CultureInfo.InvariantCulture);
				CodeExpression result = null;
				ulong covered = 0;
				foreach (object flag in Enum.GetValues(type))
				{
					ulong f = Convert.ToUInt64(flag, CultureInfo.InvariantCulture);
					if (f == 0 || (f & bits) != f || (covered & f) == f)
						continue;
					covered |= f;
					CodeExpression e = new CodeFieldReferenceExpression(enumType, Enum.GetName(type, flag));
					result = result == null ? e : new CodeBinaryOperatorExpression(result, CodeBinaryOperatorType.BitwiseOr, e);
				}
				if (result != null && covered == bits)
					return result;
			}
			return new CodeCastExpression(type, new CodePrimitiveExpression(Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture)));
		}

		sealed class ReferenceComparer : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			int IEqualityComparer<object>.GetHashCode(object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}
	}
}
