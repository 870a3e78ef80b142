/*
 * Record of a style's performance: its name, the name of its type, the context it was measured in,
 * a performance category and an average. Both constructors start the category at NotDefined. The
 * parameterless constructor leaves the name, type name and context unset, to be assigned through
 * the properties.
 */
using System;

namespace DravoTec.Designer.Gauge.StylePerformances
{
	public class StylePerformance
	{
		private const int PerformanceResolution=5;
		private string style;
		private string styleType;
		private StylePerformanceType performance;
		private StylePerformanceContextType context;
		private long average;
		public StylePerformance( string styleName, Type styleType, StylePerformanceContextType context )
		{
			this.style=styleName;
			// Only the type's name is kept, not the Type object itself.
			this.styleType=styleType.Name;
			this.context=context;
			this.performance=StylePerformanceType.NotDefined;
		}
		public StylePerformance()
		{
			this.performance=StylePerformanceType.NotDefined;
		}
		public string Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style=value;
			}
		}
		public string StyleType
		{
			get
			{
				return this.styleType;
			}
			set
			{
				this.styleType=value;
			}
		}
		public StylePerformanceType Performance
		{
			get
			{
				return this.performance;
			}
			set
			{
				this.performance=value;
			}
		}
		public StylePerformanceContextType Context
		{
			get
			{
				return this.context;
			}
			set
			{
				this.context=value;
			}
		}
		public long Average
		{
			get
			{
				return this.average;
			}
			set
			{
				this.average=value;
			}
		}
	}
}
