/*
 * Describes one output column, either from an object property with a known value type or from a
 * named script whose values are doubles when its settings are enabled and strings otherwise.
 */
using System;
using System.Management.Automation;

namespace ValnoVo.Commands {
	class ColumnDefinition {

		public ColumnDefinition(PSPropertyInfo pi, Type valueType) {
			this.Property = pi;
			this.ValueType = valueType;
		}

		public ColumnDefinition(string name, ScriptSettings settings) {
			this.Name = name;
			this.Expression = settings.Script;
			this.ValueType = (settings.IsEnabled ? typeof(double) : typeof(string));
		}

		public PSPropertyInfo Property;

		public Type ValueType;

		public string Name;

		public ScriptBlock Expression;

	}
}
