#!/usr/bin/env python3
"""Writes the wizard's placeholder resources (plain .resx string tables and PNG images) into this
folder. The wizard loads them by name (see the EmbeddedResource items of DravoTec.Wizard.csproj):
the string table CfxWizardStrings (Wizard.GetResourceString: the data and gallery pages' error
texts and hints), the EditChartPage form resources (label1.Text) and the images under
"DravoTec.Wizard.Res.<name>" (new Bitmap(type, "Res.<name>")). Image strips have the tile sizes
and counts their callers cut them into; the pictures are simple drawn placeholders.
Run: python3 make_resources.py
"""
import os, struct, zlib
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))

def png(w, h, pixel):
    rows = []
    for y in range(h):
        row = bytearray(b'\x00')
        for x in range(w):
            row += bytes(pixel(x, y))
        rows.append(bytes(row))
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(b''.join(rows))) + chunk(b'IEND', b''))

MAGENTA = (255, 0, 255, 255)
CLEAR = (0, 0, 0, 0)
PALETTE = [(49, 106, 197), (214, 84, 51), (76, 160, 72), (222, 170, 40), (128, 80, 170), (40, 150, 160)]

def tile_strip(tile_w, tile_h, count, background, shape):
    """A strip of count tiles; shape(i, x, y) gives a tile pixel or None for the background."""
    def pixel(x, y):
        i, tx = divmod(x, tile_w)
        p = shape(i, tx, y)
        return background if p is None else p
    return png(tile_w * count, tile_h, pixel)

def framed(color, w, h, inset=1):
    def shape(i, x, y):
        c = color(i) if callable(color) else color
        if x < inset or y < inset or x >= w - inset or y >= h - inset:
            return None
        if x == inset or y == inset or x == w - inset - 1 or y == h - inset - 1:
            return (c[0] // 2, c[1] // 2, c[2] // 2, 255)
        return c + (255,)
    return shape

def bars(i, x, y, w, h):
    """Gallery-like picture: a few bars whose heights change with the tile index."""
    c = PALETTE[i % len(PALETTE)]
    if x < 2 or y < 2 or x >= w - 2 or y >= h - 2:
        return None
    n = 4
    bw = (w - 4) // n
    k = (x - 2) // bw
    height = (h - 4) * (((i * 7 + k * 3) % 5) + 2) // 7
    if y >= h - 2 - height and (x - 2) % bw < bw - 2:
        return PALETTE[(i + k) % len(PALETTE)] + (255,)
    if y == h - 3 or x == 2:
        return (90, 90, 90, 255)
    return (250, 250, 250, 255) if k >= 0 else None

IMAGES = {
    # ImageListIcons: 16x16 cells (warning, error, information bubble, ...), six used.
    'iconstrip.png': tile_strip(16, 16, 6, CLEAR, framed(lambda i: PALETTE[i], 16, 16, 2)),
    # ListBoxEx: 25x20 cells, magenta transparent.
    'ListBoxIcons.png': tile_strip(25, 20, 8, MAGENTA, framed(lambda i: PALETTE[i % 6], 25, 20, 3)),
    # DockedSelector: the gallery icon drawn in the docking selector.
    'galleryicon.png': tile_strip(32, 32, 1, CLEAR, lambda i, x, y: bars(3, x, y, 32, 32)),
    # AxesPanesSelectorPage: 64x64 cells: one Y axis, two Y axes, panes.
    'AxesPanesSelector.png': tile_strip(64, 64, 3, MAGENTA, lambda i, x, y: bars(i, x, y, 64, 64)),
    # FontStyleSelector: 15x15 cells: bold, italic, underline.
    'fontstyle.png': tile_strip(15, 15, 3, MAGENTA, framed(lambda i: PALETTE[i], 15, 15, 3)),
    # EmbeddedScrollBar: the thumb (its width is the thumb's length).
    'ScrollThumb.png': png(24, 8, lambda x, y: (120, 140, 170, 255) if 0 < y < 7 else CLEAR),
    'ScrollThumbDown.png': png(24, 8, lambda x, y: (70, 90, 130, 255) if 0 < y < 7 else CLEAR),
    # LoadingDataForm: the product icon and the busy picture.
    'DravotecIconBig.png': tile_strip(48, 48, 1, CLEAR, framed((49, 106, 197), 48, 48, 4)),
    'processing.gif': tile_strip(32, 32, 1, CLEAR, lambda i, x, y: (49, 106, 197, 255) if (x - 16) ** 2 + (y - 16) ** 2 in range(100, 196) else None),
    # DataSourceSeriesBasePage: up/down buttons, 17-pixel frames (up 0..3, down 4..7).
    'ScrollStrip.png': tile_strip(17, 17, 8, CLEAR, lambda i, x, y: (80, 80, 80, 255) if 4 <= y <= 12 and abs(x - 8) <= ((y - 4) if i < 4 else (12 - y)) // 2 else None),
    # GridLinePanel: 20x20 cells: no gridlines, normal, interlaced.
    'GridLinesListBoxIcons.png': tile_strip(20, 20, 3, MAGENTA, lambda i, x, y: None if i == 0 or (y % 5) else (96, 96, 96, 255) if i == 1 or (y // 5) % 2 else (180, 180, 180, 255)),
    # EditChartPage: the in-place editing picture.
    'EditChartInPlace.gif': tile_strip(160, 100, 1, (255, 255, 255, 255), lambda i, x, y: bars(2, x, y, 160, 100)),
    # CrossTabPage: the blank crosstab mockup the page writes its captions on (axis boxes at
    # x 20..118, y 4..86).
    'CrosstabMockup.png': png(130, 100, lambda x, y: (90, 90, 90, 255) if (x == 28 and 4 <= y <= 78) or (y == 78 and 28 <= x <= 124) else (255, 255, 255, 255)),
    # AdvancedTools (label layout): 20x20 cells.
    'LabelLayoutIcons.PNG': tile_strip(20, 20, 6, MAGENTA, framed(lambda i: PALETTE[i], 20, 20, 3)),
}

def gallery_images(gallery_count, type_count):
    # GalleryPage: ChartTypesCombo holds one 16x16 icon per chart type (ComboBoxIcon), and
    # GalleryStrip one 48x48 picture per gallery entry (Icon).
    IMAGES['ChartTypesCombo.png'] = tile_strip(16, 16, type_count, CLEAR, lambda i, x, y: bars(i, x, y, 16, 16))
    IMAGES['GalleryStrip.png'] = tile_strip(48, 48, gallery_count, CLEAR, lambda i, x, y: bars(i, x, y, 48, 48))

STRINGS = {
    'CfxWizardStrings': {
        'BadComboGallery': 'The chart type of one of the series cannot be combined with the others.',
        'HintBadComboGallery': 'Choose chart types for the series that can be shown together.',
        'ErrCrossTabNoRepeat': 'The crosstab columns have no repeated values.',
        'HintCrossTabNoRepeat': 'Choose other row and column headings for the crosstab.',
        'ErrDateTimeXChart': 'This chart type cannot use a date column for the X axis.',
        'HintDateTimeXChart': 'Remove the date column or choose another chart type.',
        'ErrEvenNumericXChart': 'This chart type needs an odd number of numeric columns when one of them gives the X values.',
        'HintRemoveAddNumeric2': 'Add or remove one numeric column.',
        'ErrNoNumericSelected': 'No numeric column is selected.',
        'HintNoNumericSelected': 'Select at least one numeric column for the values.',
        'ErrNotEnoughNumericsXChart': 'There are not enough numeric columns: one of them gives the X values.',
        'HintNotEnoughXChart': 'Select another numeric column.',
        'ErrOddNumerics': 'This chart type needs an even number of numeric columns (pairs of from and to values).',
        'HintRemoveAddNumeric': 'Add or remove one numeric column.',
        'ErrStringXChart': 'This chart type cannot use a text column for the X axis.',
        'HintStringXChart': 'Remove the text column or choose another chart type.',
        'ErrTooFewFinancial': 'There are too few numeric columns for a financial chart.',
        'HintTooFewFinancial': 'A financial chart needs {0} numeric columns; select {1} more.',
        'ErrTooManyFinancial': 'There are too many numeric columns for a financial chart.',
        'HintTooManyFinancial': 'Remove the numeric columns the chart does not need.',
        'HintTooManyFinancialStringDate': 'With a text or date column for the labels, a financial chart takes at most {0} columns.',
        'ErrTooManyNonNumerics': 'There are too many text or date columns.',
        'HintPleaseAlterFieldChoices': 'Please change the columns you selected.',
        'ErrTwoNumericsRequired': 'This chart type needs at least two numeric columns.',
        'GalleryErrCrossTabBadGallery': 'The {0} chart type cannot show crosstab data.',
        'GalleryErrCrosstabXChart': 'A chart with X values cannot show crosstab data.',
        'GalleryErrMultiple2NumericsFromValues': 'This chart type needs the numeric columns in pairs; there are {0}.',
        'GalleryErrNoDateTimeXChart': 'This chart type needs a date column for the X axis.',
        'GalleryErrNoNumericsFound': 'The data has no numeric columns.',
        'GalleryErrNoStringXChart': 'This chart type cannot use a text column for the X axis.',
        'GalleryErrNotEnoughNumericsFromValues': 'This chart type needs at least two numeric columns (from and to values).',
        'GalleryErrRequiredSeriesProb': 'The {0} chart type needs {1} series; the data gives {2}.',
        'GalleryErrRequiredSeriesProbXChart': 'The {0} chart type needs {1} numeric columns including the X values.',
    },
    'EditChartPage': {
        'label1.Text': 'Click an element of the chart in the preview to edit it: series, axes, titles, the legend and the data grid. Right-click for its menu.',
    },
}

RESX_HEAD = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
'''

def write_resx(name, table):
    with open(os.path.join(HERE, name + '.resx'), 'w', encoding='utf-8') as f:
        f.write(RESX_HEAD)
        for key in sorted(table):
            f.write('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (escape(key), escape(table[key])))
        f.write('</root>\n')

if __name__ == '__main__':
    import sys
    gallery_count = int(sys.argv[1]) if len(sys.argv) > 1 else 122
    type_count = int(sys.argv[2]) if len(sys.argv) > 2 else 16
    gallery_images(gallery_count, type_count)
    os.makedirs(os.path.join(HERE, 'Res'), exist_ok=True)
    for name, data in IMAGES.items():
        with open(os.path.join(HERE, 'Res', name), 'wb') as f:
            f.write(data)
    for name, table in STRINGS.items():
        write_resx(name, table)
