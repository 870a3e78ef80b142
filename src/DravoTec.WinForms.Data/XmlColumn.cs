namespace DravoTec.WinForms.DataProviders
{
	using System;

	/// <summary>
	/// Describes an XML column.
	/// </summary>
	public class XmlColumn
	{
		private string _name;
		private string _description;
		private Type _type;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The column name.</value>
		public string Name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The column description. When not specified the column name is used.</value>
		public string Description { get { return _description; } set { _description = value; } }
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public Type Type { get { return _type; } set { _type = value; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlColumn"/> class.
		/// </summary>
		public XmlColumn(string name, Type type)
		{
			// This constructor leaves Description null, so the display name falls back to the
			// column name.
			_name = name;
			_type = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlColumn"/> class.
		/// </summary>
		public XmlColumn(string name, Type type, string description)
		{
			// An empty description is treated like a missing one, so the name is shown in that
			// case too.
			_name = name;
			_type = type;
			_description = description;
		}
	}
}
