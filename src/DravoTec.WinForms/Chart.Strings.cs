/*
 * Builds the tooltip-style information text for a chart point by expanding a mask of %-codes
 * against the displayed data, and looks up strings for the current culture. FormatInfoString picks
 * a mask when none is given, either from the gallery type or from a named mask read through
 * GetMaskText. It then walks the mask once, appending literal characters and the formatted values,
 * labels, totals or percentages that each code names. The license check turns the checker's flags
 * into a string key plus an optional hex code. The resource helpers read the "CfxStrings" table
 * for the current UI culture.
 */
using System;
using System.Data;
using System.Runtime.Serialization.Formatters;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms;
using System.Drawing.Printing;
using System.Management;
using System.Threading;
using System.Resources;
using System.ComponentModel.Design;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Chart component
    /// </summary>
    public partial class Chart
    {
        /// <summary>
        /// Builds the information text for a point from a mask
        /// </summary>
        private string FormatInfoString(string mask, HitType hitType, int seriesIndex, int pointIndex, GetInfoStringFlag flags, string newLineText)
        {
            // Negative indices, such as a hit that names no series or point, are clamped so the
            // lookups below read series 0 or point 0 rather than a negative slot.
            seriesIndex = Math.Max(seriesIndex, 0);
            pointIndex = Math.Max(pointIndex, 0);
            IData data = displayedData;
            SeriesAttributes series = GetSeriesAttributes(seriesIndex);
            Axis axisX = series.AxisX;
            Axis axisY = series.AxisY;
            Gallery gallery = series.Gallery;
            GalleryProp typeProp = series.TypeProp;
            CultureInfo culture = Culture;
            ValueFormat valueFormat = axisX.GetValueFormat();
            ValueFormat valueFormatY = axisY.GetValueFormat();
            // Percentages use the Y axis decimals: with Decimals 2 this gives "N2", so 12.5 is
            // shown as "12.50" in the chart culture.
            string percentFormat = "N" + valueFormatY.Decimals.ToString(CultureInfo.InvariantCulture);

            // Start ("ini") values count only when the YFrom data exists and the gallery says it
            // uses them; this flag both picks a mask and gates the %i code.
            bool useIni = data.YFrom.HasData && (typeProp & GalleryProp.UseIniValues) != 0;
            bool hasX = data.X.HasData;

            // A caller-supplied mask always wins; only a null mask triggers the default choice
            // below.
            if (mask == null)
            {
                if ((typeProp & GalleryProp.InfoString) != 0)
                {
                    // The hit type is reused as attribute flag bits, and the X and start-value
                    // bits are added, so the gallery can return a mask that fits the data actually
                    // present.
                    GalleryAttrFlag galleryAttrFlag = (GalleryAttrFlag)hitType;
                    if (hasX)
                    {
                        galleryAttrFlag |= GalleryAttrFlag.XData;
                    }
                    if (useIni)
                    {
                        galleryAttrFlag |= GalleryAttrFlag.IniData;
                    }
                    mask = (string)series.GalleryType.GetAttr((int)series.Gallery, GalleryAttribute.InfoString, (int)galleryAttrFlag, null);
                }
                else
                {
                    // The first matching case wins, so a percentage gallery with X data still gets
                    // "Mask.Percentage", and the between-points mask is used only when there is
                    // neither X nor start data.
                    string maskName;
                    if ((typeProp & GalleryProp.Percentage) != 0)
                    {
                        maskName = "Mask.Percentage";
                    }
                    else if (gallery == Gallery.OpenHighLowClose || gallery == Gallery.Candlestick)
                    {
                        maskName = "Mask.OHLC";
                    }
                    else if (gallery == Gallery.HighLowClose)
                    {
                        maskName = "Mask.HLC";
                    }
                    else if (useIni)
                    {
                        maskName = "Mask.Ini";
                    }
                    else if (hasX)
                    {
                        maskName = "Mask.XY";
                    }
                    else if (hitType == HitType.Between)
                    {
                        maskName = "Mask.Between";
                    }
                    else
                    {
                        maskName = "Mask.Default";
                    }
                    mask = GetMaskText(maskName);
                }
            }

            // The series-per-group count comes from the gallery's paint attribute, falling back to
            // the series' required count; it bounds the digit suffix of a code, as in %v2.
            object numSeries = series.GalleryType.GetAttr((int)series.Gallery, GalleryAttribute.NumSeriesPaint, null, null);
            int seriesPerGroup = numSeries != null ? (int)numSeries : series.RequiredSeries;

            // Hidden is the "not computed / nothing to print" marker: a value left Hidden after
            // the switch prints nothing, and the totals are filled in lazily.
            double seriesTotal = Hidden;
            double pointTotal = Hidden;
            double seriesMin, seriesMax, pointMin, pointMax;
            int yIndex = 0;
            int xIndex = 0;
            int iniIndex = 0;
            int legendIndex = 0;
            int valuesLegendIndex = 0;
            int position = 0;
            int length = mask.Length;
            bool multiGallery = globalAttributes.HasMultiFlag(MultiFlag.Gallery);
            int points = data.Points;
            int groupStart = -1;
            int originalSeries = seriesIndex;
            StringBuilder stringBuilder = new StringBuilder(128);
            ILabelCollection labels;

            // Each pass consumes one literal character, or one %-code together with its optional
            // series digit, advancing position past what was used.
            while (position < length)
            {
                bool skipSeparators = false;
                char c = mask[position];
                if (c == '%')
                {
                    position++;
                    char key = position < length ? mask[position] : '\0';
                    // Codes whose key is 0-9 or a-f are not value codes; they are echoed literally
                    // in the default case below.
                    bool isHexDigit = (key >= '0' && key <= '9') || (key >= 'a' && key <= 'f');
                    seriesIndex = originalSeries;

                    // A digit after the key picks a series inside the current group, for example
                    // %v2 is the value of the group's second series; the choice holds only for
                    // this one code because seriesIndex is restored at every '%'.
                    if (!isHexDigit && position + 1 < length && char.IsDigit(mask[position + 1]))
                    {
                        char digit = mask[position + 1];
                        if (groupStart == -1)
                        {
                            if (!multiGallery)
                            {
                                // Without multiple galleries, groups are fixed-size blocks:
                                // seriesIndex 5 with 2 series per group gives groupStart 4, so %v1
                                // reads series 4 and %v2 reads series 5.
                                groupStart = seriesIndex / seriesPerGroup * seriesPerGroup;
                            }
                            else
                            {
                                groupStart = seriesIndex;
                                // With mixed galleries, the group starts at the first series of
                                // the run of consecutive series that share this gallery.
                                while (groupStart > 0 && GetSeriesAttributes(groupStart - 1).Gallery == gallery)
                                {
                                    groupStart--;
                                }
                            }
                        }
                        int offset = digit - '1';
                        position++;
                        // A digit past the group size ends the expansion, and the text built so
                        // far is returned without the rest of the mask.
                        if (offset >= seriesPerGroup)
                        {
                            return stringBuilder.ToString();
                        }
                        seriesIndex = groupStart + offset;
                        // Switching series restarts the per-code advance counters and the series
                        // total, so repeated codes count again from the hit point of the new
                        // series.
                        yIndex = 0;
                        xIndex = 0;
                        iniIndex = 0;
                        legendIndex = 0;
                        valuesLegendIndex = 0;
                        seriesTotal = Hidden;
                    }

                    string labelText = null;
                    double value = Hidden;
                    ValueFormat format = valueFormatY;
                    bool isLabel = false;

                    switch (key)
                    {
                        case '%':
                            stringBuilder.Append('%');
                            break;
                        case 'L':
                            isLabel = true;
                            // Per-point label text for this series is tried first, then the entry
                            // stored for the point across all series (series -1).
                            if (pointAttributes != null)
                            {
                                PointAttributes attributes = pointAttributes.Find(seriesIndex, pointIndex);
                                if (attributes != null)
                                {
                                    labelText = attributes.Text;
                                }
                                if (labelText == null)
                                {
                                    attributes = pointAttributes.Find(-1, pointIndex);
                                    if (attributes != null)
                                    {
                                        labelText = attributes.Text;
                                    }
                                }
                            }
                            break;
                        case 'N':
                            stringBuilder.Append(pointIndex);
                            break;
                        case 'S':
                            stringBuilder.Append(seriesIndex);
                            break;
                        case 'P':
                        case 'T':
                            // The totals start as Hidden and are computed when first needed.
                            // The series total is reset when a digit switches the series, while
                            // the point total does not depend on the series and is kept.
                            if (DataValues.IsHiddenValue(pointTotal))
                            {
                                pointTotal = data.GetPointTotal(pointIndex, out pointMin, out pointMax);
                            }
                            if (key == 'T')
                            {
                                value = pointTotal;
                            }
                            else
                            {
                                // Percent of the point's total across series: Y 25 with a point
                                // total of 200 gives 12.5; a zero total prints 0 instead of
                                // dividing by zero.
                                double percent = pointTotal == 0.0 ? 0.0 : data.Y[seriesIndex, pointIndex] / pointTotal * 100.0;
                                stringBuilder.Append(percent.ToString(percentFormat, culture));
                            }
                            break;
                        case 'p':
                        case 't':
                            if (DataValues.IsHiddenValue(seriesTotal))
                            {
                                seriesTotal = data.GetSeriesTotal(seriesIndex, out seriesMin, out seriesMax);
                            }
                            if (key == 't')
                            {
                                value = seriesTotal;
                            }
                            else
                            {
                                double percent = seriesTotal == 0.0 ? 0.0 : data.Y[seriesIndex, pointIndex] / seriesTotal * 100.0;
                                stringBuilder.Append(percent.ToString(percentFormat, culture));
                            }
                            break;
                        case 'i':
                            if (useIni)
                            {
                                // Each %i reads the next point, wrapping with modulo: with 10
                                // points and pointIndex 9, a second %i reads point 0.
                                value = data.YFrom[seriesIndex, (pointIndex + iniIndex) % points] / axisY.ScaleUnit;
                                iniIndex++;
                            }
                            break;
                        case 'k':
                            isLabel = true;
                            labels = data.GetValuesLegend(true);
                            if (labels != null)
                            {
                                // The values legend is stepped and wrapped per use in the same way
                                // as %i and %x, so repeated codes name consecutive points.
                                labelText = labels[(pointIndex + valuesLegendIndex) % points];
                            }
                            valuesLegendIndex++;
                            break;
                        case 'l':
                            isLabel = true;
                            labels = data.GetValuesLegend(false);
                            if (labels != null)
                            {
                                labelText = labels[(pointIndex + legendIndex) % points];
                            }
                            legendIndex++;
                            break;
                        case 's':
                            isLabel = true;
                            labels = data.GetSeriesAttributes();
                            if (labels != null)
                            {
                                labelText = labels[seriesIndex];
                            }
                            break;
                        case 'v':
                            // Each %v reads the following point, which is how multi-value masks
                            // such as open/high/low/close take several values from one hit.
                            value = data.Y[seriesIndex, pointIndex + yIndex] / axisY.ScaleUnit;
                            yIndex++;
                            break;
                        case 'x':
                            if (hasX)
                            {
                                // X values are divided by the X axis scale unit and printed with
                                // the X axis format instead of the Y one.
                                value = data.X[seriesIndex, (pointIndex + xIndex) % points] / axisX.ScaleUnit;
                                format = valueFormat;
                                xIndex++;
                            }
                            break;
                        default:
                            // Stepping back makes the next pass treat the hex key as a literal, so
                            // "%5" comes out unchanged; any other unknown key drops both
                            // characters.
                            if (isHexDigit)
                            {
                                stringBuilder.Append('%');
                                position--;
                            }
                            break;
                    }

                    // Labels are added through ChartUtils.GetInfoText with the caller's flags;
                    // numbers are added only when a value was produced.
                    if (isLabel)
                    {
                        if (!string.IsNullOrEmpty(labelText))
                        {
                            stringBuilder.Append(ChartUtils.GetInfoText(culture, labelText, flags));
                        }
                        else
                        {
                            // An empty label sets up skipping of the separators after it, so no
                            // stray dash or blank line is left behind.
                            skipSeparators = true;
                        }
                    }
                    else if (!DataValues.IsHiddenValue(value))
                    {
                        stringBuilder.Append(format.FormatNumber(value));
                    }
                    position++;
                }
                else
                {
                    // Newlines in the mask can be replaced by caller text, while every other
                    // literal character is copied as is.
                    if (c == '\n' && newLineText != null)
                    {
                        stringBuilder.Append(newLineText);
                    }
                    else
                    {
                        stringBuilder.Append(c);
                    }
                    position++;
                }

                // With mask "%s - %v" and no series label, the " - " run is skipped and only the
                // value is printed.
                if (skipSeparators)
                {
                    while (position < length)
                    {
                        char next = mask[position];
                        if (next != '\n' && next != ' ' && next != '-')
                        {
                            break;
                        }
                        position++;
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the status of the Chart license
        /// </summary>
        internal string CheckLicense(out string code)
        {
            code = null;
            // The result is a key naming the license state; code receives the flag bits as hex
            // only for the invalid and error states.
            LicenseFlags licenseFlags = licenseChecker.GetLicenseFlags();
            int value = (int)licenseFlags;
            // Flag a is tested first, so when both a and x are set the result is "LicExpired" with
            // a null code.
            if ((licenseFlags & LicenseFlags.a) != 0)
            {
                return "LicExpired";
            }
            if ((licenseFlags & LicenseFlags.x) != 0)
            {
                code = value.ToString("X", Culture);
                return "LicInvalid";
            }
            code = value.ToString("X", Culture);
            return "LicError";
        }

        /// <summary>
        /// Retrieves a string from a string table depending on the current UI culture
        /// </summary>
        internal static string GetResourceString(string id)
        {
            // A new resource manager and set are made on each call; the set is created if needed,
            // falls back to parent cultures, and is closed once the string is read.
            var resourceManager = Chart.CreateResourceManager("CfxStrings", null);
            var resourceSet = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
            var result = resourceSet.GetString(id);
            resourceSet.Close();
            return result;
        }

        /// <summary>
        /// Retrieves a formatted string from a string table depending on the current UI culture
        /// </summary>
        internal static string FormatResource(string id, params object[] args)
        {
            var str = Chart.GetResourceString(id);
            // The text comes from the UI culture table, but the arguments are formatted with the
            // current culture, which can differ.
            return string.Format(Thread.CurrentThread.CurrentCulture, str, args);
        }

        private string GetMaskText(string name)
        {
            // A string stored in the property bag under the mask name overrides the built-in mask;
            // otherwise the local resources are loaded on first use and read.
            if (propertyBag != null)
            {
                string text = (string)propertyBag[name];
                if (text != null)
                {
                    return text;
                }
            }
            if (localResources == null)
            {
                EnsureLocalResources();
            }
            return localResources.GetString(name);
        }
    }
}
