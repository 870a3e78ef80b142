/*
 * Maps a crosstab field name to a FieldUsage and, when read, pulls that field's value from a
 * CrosstabDataProvider instance, so each descriptor exposes one of the provider's current-row
 * fields.
 */
using System;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.DataProviders;
namespace DravoTec.WinForms.DataProviders
{
	internal class CrosstabFieldDescriptor : TypedDescriptor
	{
		private string name;

		private FieldUsage usage;

		/// <summary>
		/// Label and XValue both map to FieldUsage.Label; a null or unlisted name leaves usage at
		/// the enum's default value.
		/// </summary>
		public CrosstabFieldDescriptor(string name, Type type) : base(name, type)
		{
			this.name = name;
			string text;
			if ((text = this.name) != null)
			{
				switch (text)
				{
				case "Series":
					usage = FieldUsage.ColumnHeading;
					break;
				case "Point":
					usage = FieldUsage.RowHeading;
					break;
				case "Value":
					usage = FieldUsage.Value;
					break;
				case "FromValue":
					usage = FieldUsage.FromValue;
					break;
				case "Label":
					usage = FieldUsage.Label;
					break;
				case "XValue":
					usage = FieldUsage.Label;
					break;
				}
			}
		}

		/// <summary>
		/// The instance must be a CrosstabDataProvider or the cast throws; Value and FromValue
		/// yield null while their provider flag is set, otherwise the stored number.
		/// </summary>
		public override object GetValue(object instance)
		{
			CrosstabDataProvider crosstabDataProvider = (CrosstabDataProvider)instance;
			switch (this.usage)
			{
			case FieldUsage.Label:
				return crosstabDataProvider.lastKey;
			case FieldUsage.Value:
				if (crosstabDataProvider.hasNullSeries)
				{
					return null;
				}
				return crosstabDataProvider.numericValue;
			case FieldUsage.FromValue:
				if (crosstabDataProvider.hasNullValue)
				{
					return null;
				}
				return crosstabDataProvider.fromNumber;
			case FieldUsage.ColumnHeading:
				return crosstabDataProvider.seriesIndex;
			case FieldUsage.RowHeading:
				return crosstabDataProvider.pointIndex;
			default:
				throw new Exception(string.Format(ResourceStrings.GetString("InvalidCrossTabField"), this.usage));
			}
		}
	}
}
