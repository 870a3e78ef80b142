using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
    /// <summary>
    /// The <see cref="TextProvider"/> class provides data from text files, or text streams.
    /// </summary>
	public class TextProvider : IDataProvider
	{
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextProvider"/> class.
        /// </summary>
		public TextProvider()
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="TextProvider"/> class 
        /// to provide the data specified by the <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">The file name of the file to use as data source.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file specified by <paramref name="fileName"/>
        /// could not be found.</exception>
        /// <exception cref="ArgumentException">The operation is not allowed on the specified file.
        /// <paramref name="fileName"/> represents a device, e.g. "CON" under MS-DOS.</exception>
		public TextProvider(string fileName)
		{
			Open(fileName);
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="TextProvider"/> class 
        /// to provide the data specified by the <see cref="TextReader"/> .
        /// </summary>
        /// <param name="reader">The text readeer to use as a data source.</param>
		public TextProvider(TextReader reader)
		{
			Open(reader);
		}
		#endregion Constructors

		#region Private

		void Init()
		{
			// Defaults are comma and tab separators with en-US rules. Init runs from Open, so a
			// new Open resets any Separators or Culture set earlier and clears the cached column
			// descriptors.
			separators = new char[] { ',', '\t' };
            buffer = new StringBuilder();
			hasHeaders = false;
			decimalChar = '.';
			culture = new CultureInfo("en-US");
			descriptors = null;
		}
		#endregion
		#region Methods

        /// <summary>
        /// Opens the specified file.
        /// </summary>
        /// <param name="fileName">The file to open.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="ArgumentException">The operation is not allowed on the specified file.
        /// <paramref name="fileName"/> represents a device, e.g. "CON" under MS-DOS.</exception>
        /// <exception cref="FileNotFoundException">The file specified by <paramref name="fileName"/>
        /// could not be found.</exception>
		public void Open(string fileName)
		{
            // Marks the reader as owned by this provider so it is closed when the data runs out.
            if (deleteFile && reader != null)
                reader.Close();
            reader = File.OpenText(fileName);
			deleteFile = true;
			this.Init();
		}

        /// <summary>
        /// Opens a text reader for data access.
        /// </summary>
        /// <param name="reader">The reader to use to obtain the data.</param>
		public void Open(TextReader reader)
		{
            if (deleteFile && this.reader != null)
                this.reader.Close();
            this.reader = reader;
			deleteFile = false;
			this.Init();
		}

        /// <summary>
        /// Closes the underlying text reader.
        /// </summary>
		public void Close()
		{
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
            descriptors = null;
		}

		object IDataProvider.Current
		{
			get
			{
                ColumnKind flags;
                // Splits the current line into words for all columns. Once a line ends early, the
                // remaining columns are set to null, which GetValue returns as null.
                int wordStart = 0, wordLength = currentRecord.Length;
                int i = 0;
                while (i < columns)
                {
                    flags = InternalReadWord(currentRecord, wordLength, ref wordStart, false);
                    words[i] = lastWord;
                    ++i;
                    if ((flags & ColumnKind.EndOfLine) != 0)
                    {
                        while (i < columns)
                        {
                            words[i] = null;
                            ++i;
                        }
                    }
                }
				return this;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			if (descriptors != null)
				return descriptors;

			ColumnKind flags;
			int i;
			bool hasLegend = false;
			bool allStrings;
			ArrayList propDescs;
			int wordStart, wordLength;

			// The date format is taken from the culture only when none was set. It is fixed at the
			// first read, so changing Culture later leaves it unchanged.
			if (dateFormat == null)
				dateFormat = culture.DateTimeFormat.ShortDatePattern;

            firstRecord = reader.ReadLine();
			// A leading separator means the first cell is empty, so the file is taken to have a
			// header row plus a legend column at index 0. An empty file makes firstRecord null and
			// this line throws.
			char firstChar = firstRecord.Length != 0 ? firstRecord[0] : '\0';
			foreach (char sep in separators)
			{
				if (firstChar == sep)
				{
					hasHeaders = hasLegend = true;
					break;
				}
			}

			propDescs = new ArrayList();
			allStrings = true;
			wordLength = firstRecord.Length;
			wordStart = 0;
			i = 0;
			if (hasLegend)
			{
				++wordStart;
				propDescs.Add(new TextColumnDescriptor(0, "Legend", typeof(string)));
				++i;
			}

			while (true)
			{
				flags = InternalReadWord(firstRecord, wordLength, ref wordStart, true);
				Type type = DataTypeFromFlags(flags);
				string ld = lastWord.Trim();
				// A blank header cell is named after its column index, formatted with the provider
				// culture.
				propDescs.Add(new TextColumnDescriptor(i, ld.Length != 0 ? ld : i.ToString(culture), type));
				if (type != typeof(string))
					allStrings = false;
				if ((flags & ColumnKind.EndOfLine) != 0)
					break;
				++i;
			}
			columns = propDescs.Count;
			words = new string[columns];

			// If every cell of the first line is text, or headers were detected, the first line is
			// treated as column names and the second line decides the types. Each descriptor is
			// rebuilt keeping its name but taking the newly detected type.
			if (allStrings || hasHeaders)
			{
                firstRecord = reader.ReadLine();
				wordLength = firstRecord != null ? firstRecord.Length : 0;
				wordStart = 0;
				i = 0;
				if (hasLegend)
				{
					InternalReadWord(firstRecord, wordLength, ref wordStart, true);
					++i;
				}
				while (firstRecord != null && i < columns)
				{
					flags = InternalReadWord(firstRecord, wordLength, ref wordStart, true);
					Type theType = DataTypeFromFlags(flags);
					TextColumnDescriptor des = (TextColumnDescriptor)propDescs[i];
					propDescs[i] = new TextColumnDescriptor(i, des.Name, theType);
					++i;
				}
				hasHeaders = true;
			}

			PropertyDescriptor[] propDesc = (PropertyDescriptor[])propDescs.ToArray(typeof(PropertyDescriptor));
			return descriptors = new PropertyDescriptorCollection(propDesc);
		}

		int IDataProvider.Position
		{
			get { return -1; }
			set { }
		}

		int IDataProvider.Count
		{
			get { return -1; }
		}

		bool IDataProvider.MoveNext()
		{
            if (descriptors == null)
                ((IDataProvider)this).GetItemProperties();
            // Reading runs one line ahead: firstRecord always holds the next unread line, so a
            // null here means the reader is exhausted. GetItemProperties has already consumed the
            // header line, so the first call returns the first data row.
            currentRecord = firstRecord;
            if (currentRecord != null)
            {
                firstRecord = reader.ReadLine();
                return true;
            }
            // Only a reader this class opened from a file is closed at the end; a caller-supplied
            // TextReader is left open for its owner.
            if (deleteFile == true && reader != null)
            {
                reader.Close();
                reader = null;
            }
            return false;
		}

		#region DataProvider

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
                DataProviderFlags dataProviderFlags = DataProviderFlags.None;

				if (hasHeaders == true)
					dataProviderFlags |= DataProviderFlags.ColumnNames;
				return dataProviderFlags;
			}
		}

        event DataChangedEventHandler IDataProvider.DataChanged
		{
			add { }
			remove { }
		}

		#endregion
		#endregion

		#region Private

		private ColumnKind InternalReadWord(string str, int wordLength, ref int endWordPos, bool headline)
		{
			ColumnKind h = default(ColumnKind);
			int count = 0;
			bool insideQuote = false;
			bool isNumeric = true;
			bool escaped = false;
			bool endOfWord = false;

			buffer.Length = 0;
			while (!endOfWord && endWordPos < wordLength)
			{
				char currentChar = str[endWordPos];

				if (currentChar == '\\')
				{
					if (insideQuote)
					{
						buffer.Append("\\");
						++count;
					}
					else
					{
						escaped = !escaped;
						if (escaped)
						{
							buffer.Append('\\');
							++count;
							isNumeric = false;
						}
					}
					++endWordPos;
					continue;
				}

				if (currentChar == 'n')
				{
					if (escaped)
					{
						// An escaped 'n' becomes a CR LF pair: the backslash already in the buffer
						// is overwritten with '\r' and '\n' is appended, so count grows by one for
						// the two characters.
						buffer[count - 1] = '\r';
						buffer.Append('\n');
					}
					else
						buffer.Append('n');
					++count;
					isNumeric = false;
				}
				else if (currentChar == 't')
				{
					if (escaped)
						buffer[count - 1] = '\t';
					else
					{
						buffer.Append('t');
						++count;
					}
					isNumeric = false;
				}
				else if (currentChar == '\0')
				{
					endOfWord = true;
				}
				else if (currentChar == '"')
				{
					// A quote toggles quoting unless it follows an unquoted backslash, in which
					// case it replaces that backslash as a literal quote character.
					if (!escaped || insideQuote)
						insideQuote = !insideQuote;
					else
						buffer[count - 1] = '"';
					isNumeric = false;
				}
				else if (currentChar != '\n' || count != 0)
				{
					bool append = true;
					// Digits, the decimal character and '-' keep a cell numeric. A separator
					// outside quotes ends the word without being appended; inside quotes it is
					// kept as data.
					if ((currentChar < '0' || currentChar > '9') && currentChar != decimalChar && currentChar != '-')
					{
						foreach (char sep in separators)
						{
							if (currentChar == sep)
							{
								append = insideQuote;
								endOfWord = !insideQuote;
								break;
							}
						}
						if (!endOfWord)
							isNumeric = false;
					}
					if (append)
					{
						buffer.Append(currentChar);
						++count;
					}
				}

				// Escaping covers only the character right after the backslash; every other branch
				// clears it here.
				escaped = false;
				++endWordPos;
			}

			lastWord = buffer.ToString();
			if (headline)
				h |= isNumeric ? ColumnKind.Numeric : ColumnKind.Text;
			// EndOfLine is reported only when the scan reaches the end of the string. A separator
			// at the very end therefore ends the word without setting this flag.
			if (endWordPos == wordLength)
				h |= ColumnKind.EndOfLine;
			return h;
		}

		private Type DataTypeFromFlags(ColumnKind flags)
		{
			DateTime DateTime;
			// A word is typed Double only when it holds nothing but digits, the decimal character
			// and '-'. Otherwise it is tested against dateFormat, and String is the fallback.
			if ((flags & ColumnKind.Numeric) != 0)
				return typeof(Double);
			if (lastWord != null) 
			{
                if (ChartUtils.TryParseDateTime(lastWord, dateFormat, culture, out DateTime))
					return typeof(System.DateTime);
			}
			return typeof(System.String);
		}

		class TextColumnDescriptor : TypedDescriptor
		{
			public TextColumnDescriptor(int index, string name, Type type)
				: base(name, type)
			{
				this.index = index;
			}

			public override object GetValue(object obj)
			{
				TextProvider provider = (TextProvider)obj;
				string str = provider.words[index];
				if (str == null)
					return null;
				if (str.Length == 0)
					return null;
				// A cell that fails to parse as its column type is returned as the raw string, so
				// a column can yield mixed types.
				try {
					TypeCode tc = Type.GetTypeCode(ValueType);
					switch (tc)
					{
						case TypeCode.Double:
							return double.Parse(str, provider.culture);
						case TypeCode.DateTime:
							return DateTime.ParseExact(str, provider.dateFormat, provider.culture);
						case TypeCode.String:
							return str;
						case TypeCode.Int32:
							return Int32.Parse(str, provider.culture);
						default:
							return str;
					}
				} 
				catch(FormatException)
				{
					return str;
				}
			}

			private int index;
		}

		#region Properties
		public string Separators
		{
			get { return new string(this.separators); }
			set { separators = value.ToCharArray(); }
		}

		public string DateFormat
		{
			get { return this.dateFormat; }
			set { this.dateFormat = value; }
		}

        /// <summary>
        /// Gets or sets the CultureInfo (information about string comparison, currency, 
        /// date/time formats, number formats) for the DataProvider text source.
        /// </summary>
        /// <value>
        /// The CultureInfo (information about string comparison, currency,
        /// date/time formats, number formats) for the DataProvider text source.
        /// </value>
		public System.Globalization.CultureInfo Culture
		{
			get { return this.culture; }
			set {
				this.culture = value;
				// Only the first character of the culture's decimal separator is used when
				// classifying numeric words.
				this.decimalChar = this.culture.NumberFormat.NumberDecimalSeparator[0];
			}
		}
		#endregion

		#region Fields

		private TextReader reader;
		private char[] separators;
		private string firstRecord;
		private string currentRecord;
		private StringBuilder buffer;
		private string lastWord;
		private int columns;
		private bool hasHeaders;
		private char decimalChar;
		private bool deleteFile;
		private PropertyDescriptorCollection descriptors;
		private string dateFormat;
		private string[] words;
		private CultureInfo culture;

		#endregion
		#endregion
	}
}
