/*
 * Loads a chart colour palette from a binary resource and turns it into colours for series and
 * chart elements. The resource starts with 49 RGB triples (147 bytes). After them come named
 * sub-palettes, each a separator byte, a name ended by '.', 16 series indices and 28 element
 * indices. Init tries the requested name and falls back to the default palette, and Serialize
 * either stores the raw arrays of a user palette or stores the name and reloads it on read.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;



namespace DravoTec.WinForms.Internal
{
	public sealed class Palette : IPersistable
	{
		const short MaxSeriesColors = 16;
		const short MaxColors = 49;

		public const string DefaultPaletteName = "Default";

		Color[] seriesColors;
		byte[] series;
		byte[] elements;
		string sName;
		bool userPalette;

		public Palette()
		{
		}

		public Palette(string sName)
		{
			this.Init(sName);
		}

		/// <summary>
		/// A user palette stores its three arrays and returns before Name is written, so its name
		/// is not persisted; a named palette is rebuilt from its resource when read.
		/// </summary>
		void IPersistable.Serialize(bool bSave, IPersistBase persist)
		{
			persist.Serialize("User", ref this.userPalette, false);
			if (this.userPalette)
			{
				this.seriesColors = (Color[])persist.Serialize("Colors", this.seriesColors, null, ObjFlags.Array);
				this.series = (byte[])persist.Serialize("Series", this.series, null, ObjFlags.Array);
				this.elements = (byte[])persist.Serialize("Elem", this.elements, null, ObjFlags.Array);
				return;
			}

			persist.Serialize("Name", ref this.sName);
			if (!bSave)
			{
				this.sName = Palette.ConvertName(this.sName);
				this.Init(this.sName);
			}
		}

		public string Name
		{
			get
			{
				return this.sName;
			}
		}

		public Color GetElementColor(ElementColor elem)
		{
			// Indices below MaxColors pick a palette colour; 242 to 255 stand for theme-dependent
			// system colours, and any other value gives black.
			byte el = this.elements[(int)elem];
			if (el < MaxColors)
				return this.seriesColors[el];

			switch (el)
			{
			case 242:
				return ChartUtils.ApplyAlpha(32, SystemColors.Highlight);
			case 243:
				return SystemColors.HighlightText;
			case 244:
				return SystemColors.Highlight;
			case 245:
				return SystemColors.ActiveCaptionText;
			case 246:
				return SystemColors.ActiveCaption;
			case 247:
				return SystemColors.ControlDarkDark;
			case 248:
				if (ChartUtils.UseFlatColors())
					return SystemColors.Control;
				return SystemColors.ControlLightLight;
			case 249:
				if (ChartUtils.UseFlatColors())
					return SystemColors.Control;
				return SystemColors.ControlLight;
			case 250:
				return SystemColors.ControlText;
			case 251:
				return SystemColors.WindowText;
			case 252:
				return SystemColors.ControlDark;
			case 253:
				return SystemColors.Control;
			case 254:
				return SystemColors.Window;
			case 255:
				return Color.Transparent;
			}
			return Color.Black;
		}

		public Color GetSeriesColor(int nSeries)
		{
			Color result;
			if (nSeries < 0)
			{
				result = Color.Empty;
			}
			else
			{
				// Series numbers wrap every 16 slots, so series 17 uses slot 1; negative numbers
				// give Color.Empty.
				result = this.seriesColors[this.series[nSeries % MaxSeriesColors]];
			}
			return result;
		}

		public Color[] Colors
		{
			get
			{
				return this.seriesColors;
			}
		}

		byte[] LoadPalette(string sName, out string sRef)
		{
			// Text after the last '.' names the sub-palette. For example, "Default.Dark" looks up
			// "Default.pal" with sRef "Dark".
			int num = sName.LastIndexOf('.');
			string text;
			byte[] array;
			if (num == -1)
			{
				sRef = null;
				text = sName;
			}
			else
			{
				text = sName.Substring(0, num);
				sRef = sName.Substring(num + 1);
			}

			array = (byte[])Chart.GetResource(text + ".pal", true);
			if (array != null)
				return array;

			ResourceSet resourceSet = null;
			try
			{
				// Fallback forms separated by '|': four parts mean assembly, resource base name,
				// resource key and sub-palette. Otherwise part 0 is a resource file, part 1 the
				// key and part 2 an optional sub-palette, and the result is marked as a user
				// palette.
				string[] array2 = sName.Split('|');
				if (array2.Length >= 2)
				{
					resourceSet = null;
					if (array2.Length == 4)
					{
						Assembly assembly = Assembly.Load(array2[0]);
						ResourceManager resourceManager = new ResourceManager(array2[1], assembly, null);
						resourceSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
						array = (byte[])ChartUtils.GetResourceObject(resourceSet, array2[2], true);
						sRef = array2[3];
					}

					if (array == null)
					{
						if (array2.Length >= 3)
							sRef = array2[2];
						else
							sRef = null;

						resourceSet = new ResourceSet(array2[0]);
						array = (byte[])ChartUtils.GetResourceObject(resourceSet, array2[1], true);
						this.userPalette = true;
					}
				}
			}
			catch (FileNotFoundException)
			{
			}
			catch (InvalidCastException)
			{
			}
			finally
			{
				if (resourceSet != null)
					resourceSet.Close();
			}
			return array;
		}

		void Init(string sName)
		{
			if (sName == null)
				sName = DefaultPaletteName;

			if (!this.Load(sName))
				this.Load(DefaultPaletteName);
		}

		bool Load(string sName)
		{
			this.sName = sName;
			string sRef;
			byte[] array = this.LoadPalette(sName, out sRef);
			if (array == null)
				return false;

			this.seriesColors = new Color[MaxColors];
			int i;
			int pos;
			i = pos = 0;
			while (i < MaxColors)
			{
				this.seriesColors[i] = Color.FromArgb(array[pos], array[pos + 1], array[pos + 2]);
				pos += 3;
				i++;
			}

			int length = array.Length;
			StringBuilder stringBuilder = new StringBuilder(20);
			// Each pass skips one separator byte, reads a name up to a '.' not followed by a
			// letter, then steps over the dot. With sRef null the first sub-palette is taken;
			// otherwise a non-matching entry skips its 44 index bytes.
			for (;;)
			{
				stringBuilder.Length = 0;
				pos++;
				// Running past the data without finding a match makes the load fail.
				if (pos > length)
					return false;

				while (pos < length)
				{
					if (array[pos] == '.' && (pos + 1 >= length || !char.IsLetter((char)array[pos + 1])))
						break;
					stringBuilder.Append((char)array[pos]);
					pos++;
				}
				pos++;

				if (sRef == null || string.Compare(stringBuilder.ToString(), sRef, true, CultureInfo.InvariantCulture) == 0)
					break;

				pos += 44;
			}

			this.series = new byte[MaxSeriesColors];
			for (i = 0; i < MaxSeriesColors; i++)
			{
				this.series[i] = array[pos];
				pos++;
			}

			// The element count matches the 28 bytes skipped per entry after the 16 series bytes.
			int elementCount = 28;
			this.elements = new byte[elementCount];
			for (i = 0; i < elementCount; i++)
			{
				this.elements[i] = array[pos];
				pos++;
			}
			return true;
		}

		/// <summary>
		/// Enumerates sub-palette names in file order. pos[i] gives the target slot in palettes for
		/// the i-th name, and -1 skips it. Names end at the first '.', and adding 45 steps over the
		/// dot plus 44 index bytes.
		/// </summary>
		public void GetSubPalettes(string sName, string[] palettes, int[] pos)
		{
			string sRef;
			byte[] array = this.LoadPalette(sName, out sRef);
			if (array == null)
				return;

			int length = array.Length;
			int offset = 147;
			StringBuilder stringBuilder = new StringBuilder(20);
			for (int i = 0; i < pos.Length; i++)
			{
				stringBuilder.Length = 0;
				offset++;
				while (offset < length && array[offset] != '.')
				{
					stringBuilder.Append((char)array[offset]);
					offset++;
				}

				if (pos[i] != -1)
					palettes[pos[i]] = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", sName, stringBuilder);

				offset += 45;
			}
		}

		static string ConvertName(string sName)
		{
			if (sName == null)
				return null;

			// Only four-part names mentioning "DravoTec." have their assembly and resource parts
			// normalized; other names pass through unchanged.
			string[] array = sName.Split('|');
			if (array.Length == 4 && sName.IndexOf("DravoTec.") >= 0)
			{
				array[0] = NameEscaper.NormalizeTypeName(array[0]);
				array[1] = NameEscaper.NormalizeTypeName(array[1]);
				sName = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", array);
			}
			return sName;
		}

		internal static bool IsCustomName(string sName)
		{
			// Any name other than the default counts as custom, null included.
			return sName != DefaultPaletteName;
		}
	}
}
