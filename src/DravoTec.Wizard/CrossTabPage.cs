/*
 * Lets the user pick a cross-tabulated layout for the chosen data by sampling it, rating each
 * column by its share of distinct values, and drawing a thumbnail for each workable pairing of
 * row-heading and column-heading fields. LoadState drives the work: it clears earlier thumbnails
 * and may add a plain one-dimensional layout first. It then calls Analyze to fill uniqueRatios and
 * lets GenerateMappings and GenerateMapping build field maps for AddMockup. AddMockup paints a
 * copy of the template bitmap, and AppendPreview joins it onto one wide strip shown by the item
 * view, while the matching FieldMapSelection is stored in mappings at the same index. Selecting a
 * thumbnail reads that index back, loads its field maps into the chart and switches the chart to
 * the cross-tab provider or to the wizard's plain data provider.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

using DravoTec.Designer;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class CrossTabPage : UserControl, IWizardPage
	{
		#region Structs

		internal struct ConnectionStringKeys
		{
			public const string DataSourceKey = "Data Source=";
			public const string DatabaseKey = "Database=";
			public const string UserIdKey = "User ID=";
			public const string PasswordKey = "Password=";
			public const string IntegratedSecurityKey = "Integrated Security=True";
			public const char Separator = ';';
		}

		#endregion

		#region Constants

		private const int CrossTabColumnCount = 3;
		public const string DataSetName = "Fields";

		#endregion

		#region Fields

		/// <summary>
		/// Both thresholds are fractions of distinct values per sampled row; Init replaces these
		/// defaults with XML percentages divided by 100, so "50" becomes 0.5.
		/// </summary>
		private double uniqueValueAll = 0.5;
		private double uniqueValueRow = 0.2;
		private int rowsToRead = 100;
		private Label captionLabel;
		private Label titleLabel;
		private PictureBox infoPicture;
		/// <summary>
		/// Pixel areas on the template bitmap where AddMockup writes the axis captions, the two
		/// legend swatches and the two legend captions.
		/// </summary>
		private System.Drawing.Rectangle xAxisCaptionBounds = new System.Drawing.Rectangle(20,75,98,11);
		private System.Drawing.Rectangle yAxisCaptionBounds = new System.Drawing.Rectangle(16,4,10,77);
		private System.Drawing.Rectangle firstSeriesBounds = new System.Drawing.Rectangle(147,12,65,13);
		private System.Drawing.Rectangle secondSeriesBounds = new System.Drawing.Rectangle(147,29,65,13);		
		private System.Drawing.Rectangle firstColorBounds = new System.Drawing.Rectangle(132,15,9,9);
		private System.Drawing.Rectangle secondColorBounds = new System.Drawing.Rectangle(132,32,9,9);
		private Chart chart;
		private Wizard wizard;
		private CrosstabDataProvider crosstabProvider;
		/// <summary>
		/// One table per data column, mapping each sampled value to how often it occurred; filled
		/// by Analyze.
		/// </summary>
		private Hashtable[] uniqueValues;
		/// <summary>
		/// Distinct-value count divided by sampled row count for each column, in the same order as
		/// the wizard's DataColumns.
		/// </summary>
		private double[] uniqueRatios;
		/// <summary>
		/// Holds one FieldMapSelection per thumbnail, in the same order, so a selected item index
		/// also indexes this list.
		/// </summary>
		private ArrayList mappings;
		private string nextPath;
		private bool realDataRequired;
		private PageInfo pageInfo;
		private PagedItemView mockupImages;
		private Bitmap mockupBitmap;
		/// <summary>
		/// Owned by this page: AppendPreview replaces and disposes it on each append, and LoadState
		/// and Dispose release it.
		/// </summary>
		private Image previewImage; // the complete image
		#endregion
		private IContainer components;

		#region Constructors

		public CrossTabPage()
		{
			InitializeComponent();
			nextPath = String.Empty;
			mappings = new ArrayList();
			mockupBitmap = new Bitmap(this.GetType(), "Res.CrosstabMockup.png");
			infoPicture.Image = ImageListIcons.InformationBubbleIcon;
			titleLabel.Font = new Font(Font, FontStyle.Bold);
		}

		#endregion

		#region Destructors

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (previewImage != null)
				{
					previewImage.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Functions

		private void AddMockup(string seriesCaption, string axisCaption, FieldMapSelection selection)
		{
			bool attributesOn = false;
			// Draws on a copy so the template in mockupBitmap stays blank for the next thumbnail.
			Bitmap b = new Bitmap(mockupBitmap);
			Graphics graphics = Graphics.FromImage(b);

			// A series column index above -1 (set only by GenerateMapping) means the layout splits
			// values into series by a column heading.
			if (selection != null && selection.MapPosition > -1)
			{
				attributesOn = selection.MapOrder > -1;
			}

			string twelveRow = axisCaption;
			SizeF tenRow = graphics.MeasureString(twelveRow, Font);
			StringFormat sf = new StringFormat();
			sf.Trimming = StringTrimming.EllipsisCharacter;
			// Centres the axis text under its box and nudges it 5 pixels left; with a 98-pixel box
			// and 40-pixel text, X is 20 + 29 - 5 = 44.
			graphics.DrawString(twelveRow, Font, SystemBrushes.ControlText,
				new Rectangle(xAxisCaptionBounds.X + (xAxisCaptionBounds.Width - (int)tenRow.Width) / 2 - 5, xAxisCaptionBounds.Bottom - 1, xAxisCaptionBounds.Width, xAxisCaptionBounds.Height), sf);
			sf.Dispose();

			string valueCaption = seriesCaption;

			if (attributesOn)
			{
				// In a split layout the vertical caption names the first value field instead of
				// the passed series caption.
				foreach (FieldMap a in selection.FieldMaps)
				{
					if (a.Usage == FieldUsage.Value)
					{
						valueCaption = a.DisplayName;
						break;
					}
				}
			}

			GraphicsEx yValue = new GraphicsEx(graphics);
			SizeF topTextSize = graphics.MeasureString(valueCaption, Font);
			// Places the start point left of the y box by one text height and half the text width
			// below the box's middle; for 30-pixel text, Y is 4 + 38 + 15 = 57.
			Point captionOrigin = new Point(yAxisCaptionBounds.X - (int)topTextSize.Height, yAxisCaptionBounds.Y + yAxisCaptionBounds.Height / 2 + (int)Math.Round(topTextSize.Width) / 2);
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Near;
			format.Alignment = StringAlignment.Near;
			format.Trimming = StringTrimming.EllipsisCharacter;
			Rectangle captionBounds = new Rectangle(captionOrigin.X, captionOrigin.Y, yAxisCaptionBounds.Height, (int)topTextSize.Height);
			yValue.DrawStringAngle(valueCaption, Font, SystemBrushes.ControlText, captionBounds, format, -90);
			format.Dispose();

			Palette mockupPalette = new Palette(chart.Palette);
			
			DrawSeriesColor(graphics, mockupPalette, 0, firstColorBounds);
			DrawSeriesColor(graphics, mockupPalette, 1, secondColorBounds);

			// Split layouts label the legend "caption 1" and "caption 2"; plain layouts list the
			// first two value fields by name.
			if (attributesOn)
			{
				DrawCaption(seriesCaption, graphics, 1, firstSeriesBounds);
				DrawCaption(seriesCaption, graphics, 2, secondSeriesBounds);
			}
			else
			{
				int i = 0;

				foreach (FieldMap a in selection.FieldMaps)
				{
					if (a.Usage == FieldUsage.Value)
					{
						if (i == 0)
						{
							DrawCaption(a.DisplayName, graphics, -1, firstSeriesBounds);
						}
						else
						{
							DrawCaption(a.DisplayName, graphics, -1, secondSeriesBounds);
						}
						i++;
					}

					if (i >= 2)
						break;
				}
			}

			// The returned index is the thumbnail's position in the strip, and the item and its
			// selection are added together so both lists keep the same order.
			graphics.Dispose();
			int index = AppendPreview(b);
			b.Dispose();

			mockupImages.AddItem(new ItemComparer(null, null, null, false, "no tip", index));
			
			mappings.Add(selection); // store mapping
		}

		private void DrawSeriesColor(Graphics graphics, Palette palette, int series, Rectangle bounds)
		{
			SolidBrush brush;
			
			// Uses the chart's own series colour when that series exists, otherwise the palette
			// colour for that position, so the thumbnail matches the chart.
			if (chart.Series.Count <= series)
				brush = new SolidBrush(palette.GetSeriesColor(series));
			else
				brush = new SolidBrush(chart.Series[series].Color);

			graphics.FillRectangle(brush, bounds);
			brush.Dispose();
		}

		private void DrawCaption(string caption, Graphics graphics, int number, Rectangle bounds)
		{
			string q;

			// A number of -1 or less means no number suffix is appended.
			if (number > -1)
				q = String.Format("{0} {1}", caption, number);
			else
				q = caption;
			
			SizeF a = graphics.MeasureString(q, Font);
			StringFormat sf;

			// When the text overflows, only the caption is trimmed with an ellipsis and the number
			// is drawn in its own slot at the right, so "Region 2" stays tellable from "Region 1".
			if (a.Width > bounds.Width)
			{
				sf = new StringFormat();
				sf.Trimming = StringTrimming.EllipsisCharacter;
				
				if (number <= -1)
				{
					graphics.DrawString(caption, Font, SystemBrushes.ControlText, bounds, sf);
				}
				else
				{
					string numberText = number.ToString();
					
					SizeF numberSize = graphics.MeasureString(numberText, Font);

					Rectangle captionBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - (int)numberSize.Width, bounds.Height);
					graphics.DrawString(caption, Font, SystemBrushes.ControlText, captionBounds, sf);
					graphics.DrawString(numberText, Font, SystemBrushes.ControlText, new Rectangle(captionBounds.X + captionBounds.Width, captionBounds.Y, (int)numberSize.Width, bounds.Height));
				}

				sf.Dispose();
			}
			else
			{
				graphics.DrawString(q, Font, SystemBrushes.ControlText, bounds);
			}
		}

		// Appends the image to the right of the previews and returns its index.
		private int AppendPreview(Image image)
		{
			int width = 0;
			int height = 0;
			int step = 0;

			if (previewImage != null)
			{
				width = previewImage.Width;
				height = previewImage.Height;
				// Counts how many item-width columns the strip already holds, which is the index
				// of the image about to be appended; a 446-pixel strip with 223-pixel items gives
				// 2.
				step = width / this.mockupImages.ItemSize.Width;
			}

			width += image.Width;
			height += image.Height;

			// The strip is rebuilt each time: the old strip is copied at the left, the new image
			// to its right, and the old bitmap is disposed.
			Bitmap newImage = new Bitmap(width, height);
			Graphics graphics = Graphics.FromImage(newImage);
			int offset = 0;

			if (previewImage != null)
			{
				graphics.DrawImageUnscaled(previewImage,0,0);
				offset = previewImage.Width;
				previewImage.Dispose();	// free memory
			}

			graphics.DrawImageUnscaled(image, offset, 0);
			graphics.Dispose();
			previewImage = newImage;

			// The item view gets the new strip, since the previous bitmap it was given was just
			// disposed.
			mockupImages.ItemImage = newImage;

			return step;
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush b = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
				e.Graphics.FillRectangle(b, e.ClipRectangle);
		}
		#endregion

		#region Methods

		void IWizardPage.Init(Wizard owner, PageInfo info)
		{
			wizard = owner;
			chart = wizard.ComponentPreview.Chart;
			pageInfo = info;

			XmlElement element = info.XmlElement;

			// All four settings come from attributes of the page's XML element; thresholds are
			// given there as percentages.
			uniqueValueAll = Double.Parse(element.Attributes.GetNamedItem("UniqueValueAll").Value) / 100.0;
			uniqueValueRow = Double.Parse(element.Attributes.GetNamedItem("UniqueValueRow").Value) / 100.0;
			realDataRequired = Boolean.Parse(element.Attributes.GetNamedItem("RealDataRequired").Value);
			rowsToRead = Int32.Parse(element.Attributes.GetNamedItem("NumRowsToRead").Value);
		}

		bool IWizardPage.LoadState(object state, PageInfo info)
		{
			bool result = false;
			IDataWizard dataWizard = wizard;
			WizardState sqlDataWizard = state as WizardState;

			nextPath = sqlDataWizard.SourceName;
			// Next stays off until a thumbnail is picked in OnMockupSelectionChanged.
			pageInfo.NextEnabled = PageInfo.Next.No;

			if (dataWizard != null)
			{
				// Clears thumbnails, strip, selections and the cross-tab flag left from an earlier
				// visit so indexes start again at zero.
				if (previewImage != null)
				{
					previewImage.Dispose();
					previewImage = null;
				}

				mockupImages.Clear();
				mockupImages.ItemImage = null;
				dataWizard.UsingCrossTab = false;

				crosstabProvider = new CrosstabDataProvider();
				mappings.Clear();

				bool generated = false;

				// With at most one text or date column, a plain layout is offered first at index
				// 0, with text columns as labels and numeric columns as values.
				if ((dataWizard.DataColumns.Strings + dataWizard.DataColumns.Dates) <= 1)
				{
					FieldMapCollection fields = new FieldMapCollection();

					foreach (WizardColumnData data in dataWizard.DataColumns)
					{
						FieldMap map = new FieldMap();
						map.Name = data.ColumnName;
						map.DisplayName = data.DisplayName;

						if (data.IsNumeric)
						{
							map.Usage = FieldUsage.Value;
						}
						else
						{
							map.Usage = FieldUsage.Label;
						}
						fields.Add(map);
					}

					AddMockup("Y-Axis", "X-Axis", new FieldMapSelection(fields, -1, -1));
					generated = true;
				}

				Analyze(dataWizard, sqlDataWizard.Data);
				// Saves the legend setting so OnVisibleChanged can restore it after this page
				// forces the legend on.
				dataWizard.LeaveSeriesLegendOn = chart.LegendBox.Visible;
				int columnIndex = 0;
				
				for (columnIndex = 0; columnIndex < uniqueRatios.Length; columnIndex++)
				{
					// Each column with few enough distinct values is tried as the row heading
					// against every other qualifying column.
					if (uniqueRatios[columnIndex] <= uniqueValueAll)
					{
						GenerateMappings(columnIndex, dataWizard);
					}
				}

				// The plain layout alone counts as no choice, so this page only reports success
				// when at least one cross-tab thumbnail exists besides it.
				if (generated && mockupImages.Count > 1)
				{
					result = true;
				}
				else if (generated)
				{
					result = false;
				}
				else
				{
					result = mockupImages.Count > 0;
				}

				mockupImages.SelectedIndex = -1;
				crosstabProvider.DataSource = dataWizard.DesignTimeDataTable;
			}

			if (result)
			{
				chart.LegendBox.Visible = true;
			}
			else if ((dataWizard.DataColumns.Dates + dataWizard.DataColumns.Strings) <= 1)
			{
				// treat as one-dimensional chart
				info.NextPath = nextPath;
			}
			else
			{
				sqlDataWizard.Modified = true;
				info.NextPath = "CrosstabError";
				return false;
			}

			pageInfo.AcceptEnabled = false;
			wizard.UpdateNavigationButtons();
			return result;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state, PageInfo info)
		{
			state = null;
			IDataWizard dataWizard = wizard;

			if (dataWizard != null)
			{
				// The cross-tab choice ends the data steps; otherwise the wizard continues to the
				// source page saved in LoadState.
				if (dataWizard.UsingCrossTab)
				{
					return null; // no next page
				}
				else
				{
					info.NextPath = nextPath;
				}
			}

			return null;
		}

		#endregion

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible)
			{
				IDataWizard dataWizard = wizard;
				// Puts back the legend visibility saved in LoadState once the page is hidden.
				chart.LegendBox.Visible = dataWizard.LeaveSeriesLegendOn;
			}
		}

		#region Static Methods

		internal static bool IsCrossTabSupported(Wizard owner, string dataMode, Chart previewChart)
		{
			IDataWizard dataWizard = owner;

			// Cross-tab needs exactly three columns, at most one non-integral numeric column, not
			// all three text or date, and a data mode other than "FromValues".
			if (dataWizard.DataColumns == null
				|| dataWizard.DataColumns.Count != CrossTabColumnCount
				|| dataWizard.DataColumns.NumericNonIntegrals > 1
				|| ((dataWizard.DataColumns.Strings + dataWizard.DataColumns.Dates) == 3)
				|| dataMode.Equals("FromValues")
				|| ComponentPreview.ForceXValues(previewChart))
			{
				return false;
			}

			return SupportsGallery(dataWizard, previewChart.GalleryAttributes as IGalleryType, (int)previewChart.Gallery);
		}


		internal static bool SupportsGallery(IDataWizard dataWizard, IGalleryType galleryType, int gallery)
		{
			// Rejects galleries whose property flags share any bit with this mask, and galleries
			// that draw more than one series.
			if ((((long)galleryType.GetProperties(gallery)) & 0x80000001L) != 0L)
			{
				return false;
			}
			else if (galleryType.GetNumSeries(gallery) > 1)
			{
				return false;
			}

			return true;
		}


		private void Analyze(IDataWizard dataWizard, DataTable table)
		{
			WizardColumnData.Collection columns;
			int index;

			if (dataWizard == null)
			{
				return;
			}

			index = 0;
			columns = dataWizard.DataColumns;
			this.uniqueRatios = new double[columns.Count];

			// Without data every column gets the series threshold, so it passes the <= checks
			// against uniqueValueRow in GenerateMapping.
			if (table == null)
			{
				for (index = 0; index < this.uniqueRatios.Length; index++)
				{
					this.uniqueRatios[index] = this.uniqueValueRow;
				}

				return;
			}

			this.uniqueValues = new Hashtable[columns.Count];
			// The sample size is the smaller of the row count and rowsToRead, and it is also the
			// divisor for every ratio.
			double sampleSize = Math.Min(table.Rows.Count, rowsToRead);
			
			for (index = 0; index < columns.Count; index++)
			{
				this.uniqueValues[index] = new Hashtable((int)sampleSize);
			}

			int sampledRows = 0;

			foreach (DataRow row in table.Rows)
			{
				if (sampledRows >= rowsToRead)
				{
					break;
				}

				object value;

				for (index = 0; index < columns.Count; index++)
				{
					value = row[columns[index].ColumnName];

					// Dates are cut to the day so differing times of the same day count as one
					// value.
					if (value is DateTime)
					{
						DateTime time = (DateTime)value;
						value = new DateTime(time.Year, time.Month, time.Day);
					}

					if (uniqueValues[index][value] != null)
					{
						uniqueValues[index][value] = ((int)uniqueValues[index][value]) + 1;
						
						continue;
					}
					else
					{
						uniqueValues[index].Add(value, 1);
					}
				}
				
				sampledRows++;
			}

			for (int i = 0; i < columns.Count; i++)
			{
				Hashtable counts = uniqueValues[i];
				// For example, 12 distinct values over 100 sampled rows give 0.12.
				this.uniqueRatios[i] = counts.Count / sampleSize;
			}
		}

		private void GenerateMappings(int labelColumn, IDataWizard dataWizard)
		{
			for (int index = 0; index < this.uniqueRatios.Length; index++)
			{
				if (index == labelColumn)
					continue;

				if (this.uniqueRatios[index] <= uniqueValueAll)
				{
					GenerateMapping(labelColumn, index, dataWizard);
				}
			}
		}

		private void GenerateMapping(int labelColumn, int seriesColumn, IDataWizard dataWizard)
		{
			WizardColumnData.Collection columns = dataWizard.DataColumns;

			string numericalChaptionText = String.Empty;
			string numericalDescriptionText = String.Empty;

			FieldMapCollection newFields = new FieldMapCollection();
			int i;
			
			for (i = 0; i < this.uniqueRatios.Length; i++)
			{
				WizardColumnData data = columns[i];
				FieldMap map = new FieldMap();
				map.Name = data.ColumnName;
				map.DisplayName = data.DisplayName;

				if (i == labelColumn)
				{
					// A non-integral numeric column cannot be a heading, so the pair is dropped
					// without a thumbnail.
					if (data.IsNumericNonIntegral)
						return;

					numericalDescriptionText = map.DisplayName;
					map.Usage = FieldUsage.RowHeading;
				}
				else if (i == seriesColumn)
				{
					// The series column must stay under the stricter row threshold; with 0.2, a
					// column with 30 distinct values in 100 rows is rejected.
					if ((this.uniqueRatios[i] > uniqueValueRow) || data.IsNumericNonIntegral)
						return;

					numericalChaptionText = map.DisplayName;
					map.Usage = FieldUsage.ColumnHeading;
				}
				else
				{
					map.Usage = FieldUsage.Value;

					// The third column becomes the value field and must be numeric, or no
					// thumbnail is made.
					if (!data.IsNumeric)
						return;
				}

				newFields.Add(map);
			}

			// Need to clear the fields first
			FieldMapCollection fields = chart.DataSourceSettings.Fields;
			fields.Clear();
			foreach (FieldMap newMap in newFields)
			{
				fields.Add(newMap);
			}

			// The series column's name becomes the legend caption and the label column's name
			// becomes the x-axis caption.
			AddMockup(numericalChaptionText, numericalDescriptionText, new FieldMapSelection(newFields, labelColumn, seriesColumn));
		}
		#endregion
		#region EventHandlers

		private void OnMockupSelectionChanged(object sender, EventArgs e)
		{
			IDataWizard dataWizard = wizard;
			
			FieldMapCollection fields = chart.DataSourceSettings.Fields;
			fields.Clear();

			if ((dataWizard.DataColumns.Strings + dataWizard.DataColumns.Dates) > 1)
			{
				dataWizard.UsingCrossTab = true;
			}
			else
			{
				// With one text or date column, index 0 is the plain layout added first in
				// LoadState, so only later items switch to cross-tab.
				dataWizard.UsingCrossTab = mockupImages.SelectedIndex > 0;
			}

			chart.RandomData.Reset();

			// Loads the field maps stored for the selected thumbnail, since mappings and
			// thumbnails share indexes.
			foreach (FieldMap map in ((FieldMapSelection)mappings[mockupImages.SelectedIndex]).FieldMaps)
			{
				fields.Add(map);
			}

			if (dataWizard.UsingCrossTab)
			{
				// Cross-tab layouts feed the chart through the provider built in LoadState over
				// the design-time table; plain ones go back to the wizard's provider.
				chart.DataSource = crosstabProvider;
				pageInfo.NextEnabled = PageInfo.Next.Yes;
				pageInfo.AcceptEnabled = true;
				wizard.UpdateNavigationButtons();
			}
			else
			{
				wizard.UpdateDataProvider();
				pageInfo.NextEnabled = PageInfo.Next.No;
				pageInfo.AcceptEnabled = true;
				wizard.UpdateNavigationButtons();
			}
		}

		#endregion


		private void InitializeComponent()
		{
			this.captionLabel = new System.Windows.Forms.Label();
			this.titleLabel = new System.Windows.Forms.Label();
			this.infoPicture = new System.Windows.Forms.PictureBox();
			this.mockupImages = new DravoTec.Wizard.PagedItemView();
			System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.infoPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// separator1
			// 
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(5, 66);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(266, 1);
			separator1.TabIndex = 12;
			// 
			// captionLabel
			// 
			this.captionLabel.BackColor = System.Drawing.Color.Transparent;
			this.captionLabel.Location = new System.Drawing.Point(27, 24);
			this.captionLabel.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			this.captionLabel.Name = "label1";
			this.captionLabel.Size = new System.Drawing.Size(239, 43);
			this.captionLabel.TabIndex = 14;
			this.captionLabel.Text = "There are several options available to plot the data you have provided. Please select a layout from the options below:";
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.BackColor = System.Drawing.Color.Transparent;
			this.titleLabel.ForeColor = System.Drawing.SystemColors.Desktop;
			this.titleLabel.Location = new System.Drawing.Point(27, 9);
			this.titleLabel.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.titleLabel.Name = "m_lblMultiple";
			this.titleLabel.Size = new System.Drawing.Size(168, 13);
			this.titleLabel.TabIndex = 15;
			this.titleLabel.Text = "Multiple Charting Layouts Detected";
			// 
			// pictureBox1
			// 
			this.infoPicture.BackColor = System.Drawing.Color.Transparent;
			this.infoPicture.Location = new System.Drawing.Point(10, 10);
			this.infoPicture.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			this.infoPicture.Name = "pictureBox1";
			this.infoPicture.Size = new System.Drawing.Size(16, 16);
			this.infoPicture.TabIndex = 16;
			this.infoPicture.TabStop = false;
			// 
			// m_mockupImages
			// 
			this.mockupImages.BackColor = System.Drawing.Color.Transparent;
			this.mockupImages.ItemSize = new System.Drawing.Size(223, 101);
			this.mockupImages.ItemsPerPage = 2;
			this.mockupImages.Location = new System.Drawing.Point(6, 70);
			this.mockupImages.ContentOffset = new System.Drawing.Point(5, 5);
			this.mockupImages.Name = "m_mockupImages";
			this.mockupImages.BinarySearchEnabled = true;
			this.mockupImages.Size = new System.Drawing.Size(263, 235);
			this.mockupImages.TabIndex = 13;
			this.mockupImages.Text = "imageListControl1";
			this.mockupImages.ThinBorder = true;
			this.mockupImages.SelectionChanged += new System.EventHandler(this.OnMockupSelectionChanged);
			// 
			// CrossTabPage
			// 
			this.Controls.Add(separator1);
			this.Controls.Add(this.mockupImages);
			this.Controls.Add(this.infoPicture);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.captionLabel);
			this.Name = "CrossTabPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.infoPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
