#!/usr/bin/env python3
"""Writes the chart core's placeholder resources (plain .resx files and images) into this folder.

The core loads these resource sets by name (see the EmbeddedResource items of
DravoTec.WinForms.csproj): the invariant set Res.DravoTec.WinForms (palettes, images), the
string table CfxStrings, the command table Tools.Commands, the dialog layouts UI.PropertyFrame
and UI.DevStudioPrompt, the menu check mark Res/Check.png and, for the image borders, one set
per border folder (Adornments/Res.<Folder>). Images are simple placeholders drawn here; binary
tables are laid out exactly as the readers in the code expect (Palette.Load,
CommandCollection.Init/Command, AdornmentPainter.Deserialize/BorderTileSet.LoadRects).
Run: python3 make_resources.py
"""
import base64, os, struct, zlib
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))

# ---------------------------------------------------------------- images (PNG, RGBA)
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

def write(rel, data):
    path = os.path.join(HERE, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)

CLEAR = (0, 0, 0, 0)

# ---------------------------------------------------------------- resx writer
HEADER = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
'''
BITMAP = 'System.Drawing.Bitmap, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'
BYTES = 'System.Byte[], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089'

POINT = 'System.Drawing.Point, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'
SIZE = 'System.Drawing.Size, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'

def resx(rel, strings=(), files=(), typed=()):
    """strings: (name, text); files: (name, relative file path, type); typed: (name, text, type)."""
    out = [HEADER]
    for name, text in strings:
        out.append('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (escape(name, {'"': '&quot;'}), escape(text)))
    for name, text, typ in typed:
        out.append('  <data name="%s" type="%s"><value>%s</value></data>\n' % (escape(name, {'"': '&quot;'}), typ, escape(text)))
    for name, path, typ in files:
        out.append('  <data name="%s" type="System.Resources.ResXFileRef, System.Windows.Forms"><value>%s;%s</value></data>\n'
                   % (escape(name, {'"': '&quot;'}), path, typ))
    out.append('</root>\n')
    write(rel, ''.join(out).encode('utf-8'))

# ---------------------------------------------------------------- palette (Palette.Load)
# 49 RGB colours, a separator byte, "<name>." then 16 series colour indexes and 28 element
# colour indexes (one per ElementColor slot; values 242..255 name system colours).
SERIES = [(0x1f, 0x77, 0xb4), (0xff, 0x7f, 0x0e), (0x2c, 0xa0, 0x2c), (0xd6, 0x27, 0x28),
          (0x94, 0x67, 0xbd), (0x8c, 0x56, 0x4b), (0xe3, 0x77, 0xc2), (0x7f, 0x7f, 0x7f),
          (0xbc, 0xbd, 0x22), (0x17, 0xbe, 0xcf), (0x39, 0x3b, 0x79), (0x63, 0x79, 0x39),
          (0x8c, 0x6d, 0x31), (0x84, 0x3c, 0x39), (0x7b, 0x41, 0x73), (0x5f, 0x9e, 0xa0)]
WHITE, BLACK, GRAY, LIGHT, PALE, DARK, SOFT = 16, 17, 18, 19, 20, 21, 22
EXTRA = [(255, 255, 255), (0, 0, 0), (128, 128, 128), (192, 192, 192), (240, 240, 240),
         (64, 64, 64), (224, 224, 224)]
ELEMENTS = [WHITE, PALE, WHITE, GRAY, GRAY, PALE, DARK, SOFT, BLACK, BLACK, DARK, BLACK,
            255, BLACK, WHITE, WHITE, BLACK, PALE, BLACK, SOFT, BLACK, LIGHT, WHITE,
            244, 243, 242, WHITE, SOFT]

def palette(name, subs=None, shift=0):
    # A file holds one colour table and one or more named sub-palettes (series and element
    # indexes into it); Palette.Load finds a sub-palette by name, GetSubPalettes lists them.
    # Each file starts its series colours at its own place (shift), so palettes differ.
    colors = SERIES + EXTRA
    colors += [(255, 255, 255)] * (49 - len(colors))
    data = bytearray()
    for c in colors:
        data += bytes(c)
    for k, sub in enumerate(subs or [name]):
        order = [(i + shift + 3 * k) % 16 for i in range(16)]
        data += b' ' + sub.encode('ascii') + b'.'
        data += bytes(order) + bytes(ELEMENTS)
    return bytes(data)

# The palette files the chart lists (Chart.InitializePalettes reads the sub-palettes of Default,
# Schemes, Schemes2, DravoTec6, Schemes3 and HighContrast by position) and the names the
# designer's scheme editor offers.
PALETTES = {
    'Default': ['Default'],
    'Schemes': ['Colorful', 'Classic', 'Professional', 'Vivid'],
    'Schemes2': ['Autumn', 'Oceanica', 'Brown Sugar', 'Slate'],
    'Schemes3': ['Rainy Day', 'Snowy Pine', 'Lilacs in Mist'],
    'Schemes4': ['Mocha'],
    'DravoTec6': ['DravoTec6', 'EarthTones', 'ModernBusiness', 'Alternate'],
    'DravoTec5': ['DravoTec5'],
    'HighContrast': ['HighContrast'],
    'Nature': ['Sky', 'Adventure'],
    'Mesa': ['Mesa'],
    'DarkPastels': ['Pastels', 'AltPastels'],
}

# ---------------------------------------------------------------- command table (CommandCollection)
# Index i is command id 29440 + i (CommandId). Styles are CommandStyles bits; the code walks
# them: radio groups (Group on every member, GroupHead on the first) are read back as offsets
# from the head (ProcessPushCommand, CommandComboBox.PopulateItems), TwoState commands toggle,
# a command with a sub-command list opens a menu (toolbar, menu bar, context menus), and a
# VirtualList holds as many items as the negated count (palette colours, palettes).
COMMAND_COUNT = 128
TWO, GROUP, HEAD, SELECTOR, CHILD, CHILDIMAGE, VIRTUAL, OWNERDRAW = 1, 2, 4, 8, 16, 32, 64, 128
GALLERIES = ['Lines', 'Bar', 'Area', 'Scatter', 'Pie', 'Curve', 'Pareto', 'Step', 'High-Low-Close',
             'Surface', 'Radar', 'Cube', 'Doughnut', 'Pyramid', 'Bubble', 'Open-High-Low-Close',
             'Candlestick', 'Contour', 'Curve Area', 'Gantt']
COMMANDS = {
    0: ('Open...',), 1: ('Save As...',), 2: ('Print',), 3: ('Print Preview',), 4: ('Page Setup...',),
    5: ('3D View', TWO), 6: ('3D Settings...',), 7: ('Cluster', TWO), 8: ('Zoom', TWO),
    9: ('Properties...',), 10: ('Edit Title',), 11: ('Toolbar', TWO), 12: ('Menu Bar', TWO),
    13: ('Legend Box', TWO), 14: ('Series Legend',), 15: ('Values Legend',), 16: ('Data Editor', TWO),
    17: ('Copy', SELECTOR, [23, 24, 20]),
    18: ('Chart', 0, [27, 78, -1, 61, 62, 63, -1, 26, 25, 10, -1, 9]),
    19: ('Color', SELECTOR | VIRTUAL | OWNERDRAW, -16),
    20: ('Copy Data',), 21: ('Bring to Front',), 22: ('Send to Back',),
    23: ('Copy Bitmap',), 24: ('Copy Metafile',), 25: ('Fonts...',), 26: ('Point Labels', TWO),
    27: ('Gallery', SELECTOR | CHILDIMAGE, list(range(41, 61))),
    28: ('Color', SELECTOR | VIRTUAL | OWNERDRAW, -16),
    29: ('Text Color', SELECTOR | VIRTUAL | OWNERDRAW, -16),
    30: ('File', 0, [0, 1, -1, 4, 3, 2]),
    31: ('View', 0, [11, 12, 13, 16, -1, 5, 7, 8, 77]),
    32: ('Tools', 0, [82, 6, -1, 75, 74, 76]),
    33: ('Point', 0, [27, 28, -1, 26, 29, 25, -1, 21, 22, -1, 9]),
    34: ('Chart', 0, [27, 28, 78, -1, 11, 13, 16, -1, 5, 8, -1, 17, -1, 9]),
    35: ('Axis', 0, [83, 84, 85, 86, 87, 88, -1, 10, 25, -1, 82]),
    36: ('Title', 0, [10, 25, 29]),
    37: ('Show Text', TWO), 38: ('Color', SELECTOR | VIRTUAL | OWNERDRAW, -16),
    39: ('Custom Grid Line', 0, [37, 29, 28]),
    61: ('Not Stacked', GROUP | HEAD), 62: ('Stacked', GROUP), 63: ('Stacked 100%', GROUP),
    64: ('No Axes', GROUP | HEAD), 65: ('3D Frame', GROUP), 66: ('Flat Frame', GROUP), 67: ('Math Axes', GROUP),
    68: ('Solid', GROUP | HEAD), 69: ('Monochrome', GROUP), 70: ('Pattern', GROUP), 71: ('Gradient', GROUP),
    73: ('File', SELECTOR, [0, 1]),
    74: ('Load Personalized Settings',), 75: ('Save Personalized Settings',), 76: ('Restore Defaults',),
    77: ('Antialiasing', TWO), 78: ('Palette', SELECTOR | VIRTUAL | OWNERDRAW, -1),
    79: ('Rotate Horizontally',), 80: ('Rotate Vertically',), 81: ('Rotate',), 82: ('Axes Settings...',),
    83: ('Grid Lines', TWO), 84: ('Interlaced', TWO), 85: ('Visible', TWO), 86: ('Show Labels', TWO),
    87: ('Vertical Labels', TWO), 88: ('Two Levels', TWO),
    89: ('Grid Lines', TWO), 90: ('Interlaced', TWO), 91: ('Visible', TWO), 92: ('Show Labels', TWO),
    93: ('Vertical Labels', TWO), 94: ('Two Levels', TWO),
    95: ('Axes', 0, [35, 82]), 97: ('Separator',), 98: ('Separator',),
    99: ('Dock', 0, [100, 101, 102, 103, -1, 25]),
    100: ('Left', GROUP | HEAD), 101: ('Top', GROUP), 102: ('Right', GROUP), 103: ('Bottom', GROUP),
    104: ('Print...',), 113: ('Options', 0, [9, 82, 6]),
    114: ('Zoom 100%', GROUP | HEAD), 115: ('Zoom 150%', GROUP), 116: ('Zoom 200%', GROUP), 117: ('Zoom 400%', GROUP),
    118: ('Compact', SELECTOR, list(range(119, 125))),
    119: ('No Compaction', GROUP | HEAD | CHILD, 118), 120: ('Compact by Day', GROUP | CHILD, 118),
    121: ('Compact by Week', GROUP | CHILD, 118), 122: ('Compact by Month', GROUP | CHILD, 118),
    123: ('Compact by Quarter', GROUP | CHILD, 118), 124: ('Compact by Year', GROUP | CHILD, 118),
}
for i, name in enumerate(GALLERIES):
    COMMANDS[41 + i] = (name, GROUP | CHILD | (HEAD if i == 0 else 0), 27)
COMMAND_TEXT = dict((i, c[0]) for i, c in COMMANDS.items())

def command_table():
    # Int32 count, then a 16-byte record per command at 4 + i*16: image index, style,
    # sub-command list position, sub-command count (negative: virtual list size; for a
    # SelectorChild: the parent index). The sub-command lists follow the records; their ids are
    # stored relative to the first command id, so they are command indexes.
    records, lists = [], bytearray()
    base = 4 + COMMAND_COUNT * 16
    for i in range(COMMAND_COUNT):
        c = COMMANDS.get(i, ('Command %d' % i,))
        style = c[1] if len(c) > 1 else 0
        extra = c[2] if len(c) > 2 else 0
        pos = count = 0
        if isinstance(extra, list):
            pos, count = base + len(lists), len(extra)
            for sub in extra:
                lists += struct.pack('<i', sub)
        else:
            count = extra
        records.append(struct.pack('<iiii', i, style, pos, count))
    return struct.pack('<i', COMMAND_COUNT) + b''.join(records) + bytes(lists)

def command_strip():
    # One 16x16 glyph per command: a coloured square with a darker outline.
    def pixel(x, y):
        i, cx = divmod(x, 16)
        c = SERIES[i % 16]
        if cx in (2, 13) or y in (2, 13):
            return tuple(v // 2 for v in c) + (255,)
        if 2 < cx < 13 and 2 < y < 13:
            return c + (255,)
        return CLEAR
    return png(16 * COMMAND_COUNT, 16, pixel)

# ---------------------------------------------------------------- image border (AdornmentPainter)
def s7(text):
    raw = text.encode('utf-8')
    n, out = len(raw), bytearray()
    while True:
        b = n & 0x7f
        n >>= 7
        out.append(b | (0x80 if n else 0))
        if not n:
            break
    return bytes(out) + raw

TILE = 8
# Slots 1..8 of the tile table: top-left, top, top-right, left, right, bottom-left, bottom,
# bottom-right corners and sides of a 24x24 bitmap cut in 8x8 tiles.
SLOTS = {1: (0, 0), 2: (8, 0), 3: (16, 0), 4: (0, 8), 5: (16, 8), 6: (0, 16), 7: (8, 16), 8: (16, 16)}
# Slots 9..26 (docked bar edges, inner rectangle pieces, outer corners) are one transparent
# pixel from the middle of the bitmap: they exist but draw nothing.
EMPTY_SLOTS = range(9, 27)
# Rounded kinds paint the outside of their corners in the page colour (ExternalCorners): slots
# 23..26 of the mask table are 3x3 tiles, white outside the rounding (the painter tints them with
# the external colour), black (transparent) elsewhere. The mask is drawn tinted through
# ImageAttributes with WrapMode.Tile, and Mono's libgdiplus then paints the whole rest of the
# bitmap right of and below a tile's origin, not the tile alone: so the corner tiles stand in a
# staircase (none right of and below another's origin) and every other slot of the mask table is
# the black square MASK_TILE right of and below them all.
EXTERNAL_CORNERS = 0x80
CORNER_SLOTS = {23: (9, 0), 24: (6, 3), 25: (3, 6), 26: (0, 9)}
MASK_TILE = (12, 12)

def rects(r):
    return struct.pack('<iiii', *r)

def border_file(name, rounded):
    d = bytearray()
    d += s7(str(EXTERNAL_CORNERS) if rounded else '0')  # PainterFlags
    d += s7(name) + s7(name)           # Name, Caption
    d += rects((0, 0, 0, 0))           # OuterRect: no margin fill
    d += rects((TILE, TILE, TILE, TILE))  # InnerRect: client inset by the frame
    d += rects((1, 1, 1, 1))           # BoundsRect: background inside the outline
    d += rects((1, 1, 1, 1))           # ContentRect: sides are tiled in 1-pixel steps (no trimming)
    d += rects((0, 0, 0, 0))           # ShadowRect
    d += struct.pack('<i', 0)          # Thickness
    d += rects((0, 0, 0, 0))           # TextRect
    d += struct.pack('<i', 0)          # Spacing
    d += rects((0, 0, 0, 0))           # PaddingRect
    d += rects((0, 0, 0, 0))           # ClientRect
    d += struct.pack('<i', 0)          # Segments: none
    d += rects((0, 0, 0, 0))           # MarginRect
    d += struct.pack('<i', 0)          # Items: none
    for mask in (False, True):         # tile tables of ImgBorder.bmp and ImgMask.bmp
        d += struct.pack('<ii', 27, len(SLOTS) + len(EMPTY_SLOTS))
        for slot in sorted(SLOTS):
            x, y = MASK_TILE if mask else SLOTS[slot]
            d += struct.pack('<i', slot) + rects((x, y, TILE, TILE))
        for slot in EMPTY_SLOTS:
            if mask and rounded and slot in CORNER_SLOTS:
                d += struct.pack('<i', slot) + rects(CORNER_SLOTS[slot] + (3, 3))
            else:
                d += struct.pack('<i', slot) + rects(MASK_TILE + (1, 1) if mask else (12, 12, 1, 1))
    return base64.b64encode(bytes(d)).decode('ascii')

def border_image(rounded):
    # A one-pixel grey outline on transparency; rounded kinds cut the corners.
    line = (150, 150, 150, 255)
    def pixel(x, y):
        edge = x == 0 or y == 0 or x == 23 or y == 23
        if rounded:
            cx, cy = min(x, 23 - x), min(y, 23 - y)
            if cx + cy < 3:
                return line if cx + cy == 2 else CLEAR
        return line if edge else CLEAR
    return png(24, 24, pixel)

def mask_image():
    # Black: ImgMask is made transparent on black, so no tinted layer shows under the frame.
    # The four outer corner tiles (CORNER_SLOTS, in slot order 23..26) are white outside the
    # rounding the border image cuts (cx + cy < 2, as in border_image).
    def pixel(x, y):
        for i, slot in enumerate(sorted(CORNER_SLOTS)):
            left, top = CORNER_SLOTS[slot]
            if left <= x < left + 3 and top <= y < top + 3:
                cx, cy = x - left, y - top
                if i in (1, 3):
                    cx = 2 - cx
                if i in (2, 3):
                    cy = 2 - cy
                if cx + cy < 2:
                    return (255, 255, 255, 255)
        return (0, 0, 0, 255)
    return png(MASK_TILE[0] + TILE, MASK_TILE[1] + TILE, pixel)

BORDER_FOLDERS = {
    'Embed': ['Embed'], 'Emboss': ['Emboss'],
    'Arch': ['Arch', 'ArchThick', 'ArchStroke', 'ArchStrokeThick'],
    'Solid': ['Solid', 'SolidRivet', 'SolidLines', 'SolidLinesRivet', 'Open', 'OpenRivet',
              'OpenLines', 'OpenLinesRivet'],
    'Colonial': ['Colonial'], 'Slide': ['Slide'],
    'Rounded': ['Rounded', 'RoundedCaption', 'RoundedShadow', 'RoundedCaptionShadow'],
    'Aqua': ['Aqua'], 'Butterfly': ['Butterfly'], 'Gel': ['Gel'], 'Museum': ['Museum'],
    'Pulsar': ['Pulsar'], 'CroppedImage': ['CroppedImage'],
}

# ---------------------------------------------------------------- strings
CFX_STRINGS = [
    ('Title', 'Chart Title'),
    ('NoData', 'No data to display'),
    ('GalleryInconsistency', 'The chart types of the series cannot be shown together'),
    ('LegMask.Series', 'Series {0}'),
    ('LegMask.Values', '{0}'),
    # info strings (tooltips) by gallery and data: %s series, %l point label, %v value, %x X value,
    # %i start value, %p percent of the series total, %vN the N-th series of a group
    ('Mask.Default', '%s\n%l\n%v'), ('Mask.XY', '%s\nX: %x\nY: %v'), ('Mask.Between', '%s\n%l'),
    ('Mask.Ini', '%s\n%l\n%i - %v'), ('Mask.Percentage', '%l\n%v (%p%%)'),
    ('Mask.OHLC', '%l\n%v1\n%v2\n%v3\n%v4'), ('Mask.HLC', '%l\n%v1\n%v2\n%v3'),
    ('XAxis', 'X Axis'), ('YAxis', 'Y Axis'),
    ('ImportFilter', 'Chart Files (*.chart)|*.chart|Text Files (*.txt)|*.txt|XML Files (*.xml)|*.xml'),
    ('ExportFilter', 'Chart Files (*.chart)|*.chart|Text Files (*.txt)|*.txt|XML Files (*.xml)|*.xml|Bitmap Files (*.bmp)|*.bmp|Metafiles (*.emf)|*.emf'),
    ('ErrRead', 'The file could not be read.'),
    ('ErrWrite', 'The file could not be written.'),
    ('NoPermission', 'This change is not allowed.'),
    ('Serial', 'Serial: {0}'),
    ('General', 'General'), ('Series', 'Series'), ('AllSeries', 'All Series'),
    ('Border', 'Border'), ('Line', 'Line'), ('Chart', 'Chart'), ('Warning', 'Warning'),
    ('ChangeGlobalProp', 'This change applies to all series. Do you want to continue?'),
    ('None', 'None'), ('Dark', 'Dark'), ('Opposite', 'Opposite'), ('Raised', 'Raised'), ('Sunken', 'Sunken'),
    # the axis page of the properties dialog: label angles (index 0 = 0, 1 = 90, 2 = 45 degrees), formats,
    # tick marks (TickMark names; None is above)
    ('Outside', 'Outside'), ('Inside', 'Inside'), ('Cross', 'Cross'),
    ('Label0', 'Horizontal'), ('Label1', 'Vertical'), ('Label2', 'Slanted'), ('Auto', 'Auto'),
    ('Number', 'Number'), ('Currency', 'Currency'), ('Scientific', 'Scientific'), ('Percentage', 'Percentage'),
    ('Date', 'Date'), ('LongDate', 'Long date'), ('Time', 'Time'), ('DateTime', 'Date and time'),
    ('DevStudioLink', 'Please visit {0}'),
    ('DevStudioMsg', 'This chart was created with {0}.'),
    ('DevStudioUse', 'Click here for more information.'),
    ('LicExpired', 'The evaluation period has expired.'),
    ('LicInvalid', 'The license is not valid (code {0}).'),
    ('LicError', 'The license could not be verified (code {0}).'),
    ('InvalidFileFormat', 'The file is not a chart file.'),
    ('InvalidFileVersion', 'The file was written by a newer version.'),
    ('ErrAttrCode', 'Unknown attribute code.'),
    ('ErrSteps', 'The number of steps must be greater than zero.'),
    ('ErrNoDataSource', 'No data source has been set.'),
    ('ErrSerializeClass', 'An object of type {0} cannot be created.'),
]

PROPERTY_FRAME = [
    ('$this.Text', 'Properties'),
    ('btnOk.Text', 'OK'), ('btnCancel.Text', 'Cancel'), ('btnApply.Text', 'Apply'),
    ('group3D.Text', '3D'), ('groupColors.Text', 'Colors'), ('groupEffects.Text', 'Effects'),
    ('check3D.Text', '3D view'), ('checkCluster.Text', 'Cluster'), ('checkRotated.Text', 'Rotated'),
    ('checkSmooth.Text', 'Smoothing'), ('lbAxes.Text', 'Axes:'), ('lbStacked.Text', 'Stacked:'),
    ('lbBackColor.Text', 'Background:'), ('lbInsideColor.Text', 'Plot area:'),
    ('lbPalette.Text', 'Palette:'), ('lbXAngle.Text', 'X angle:'), ('lbYAngle.Text', 'Y angle:'),
    ('groupBar.Text', 'Bar'), ('groupBorder.Text', 'Border'), ('groupFill.Text', 'Fill'),
    ('groupMarker.Text', 'Marker'), ('radioCone.Text', 'Cone'), ('radioCylinder.Text', 'Cylinder'),
    ('radioSquare.Text', 'Square'), ('checkBorder.Text', 'Border'),
    ('checkPointLabels.Text', 'Point labels'),
    ('checkUseBorderForLines.Text', 'Use border for lines'),
    ('lbAlternateColor.Text', 'Alternate color:'), ('lbBorderColor.Text', 'Color:'),
    ('lbBorderEffect.Text', 'Effect:'), ('lbBorderStyle.Text', 'Style:'),
    ('lbBorderWeight.Text', 'Weight:'), ('lbFillColor.Text', 'Color:'),
    ('lbGallery.Text', 'Chart type:'), ('lbGapWidth.Text', 'Gap width:'),
    ('lbMarkerShape.Text', 'Shape:'), ('lbMarkerSize.Text', 'Size:'), ('lbPattern.Text', 'Pattern:'),
    ('lbScheme.Text', 'Scheme:'), ('lbSeries.Text', 'Series:'),
    # the axis page (AxisEditorPage)
    ('groupGridlines.Text', 'Grid lines'), ('groupScale.Text', 'Scale'), ('groupLabels.Text', 'Labels'),
    ('checkGridlines.Text', 'Grid lines'), ('checkInterlaced.Text', 'Interlaced'), ('checkLog.Text', 'Logarithmic'),
    ('check2Levels.Text', 'Two levels'), ('lbTickmark.Text', 'Tick marks:'), ('lbGridColor.Text', 'Color:'),
    ('lbGridStyle.Text', 'Style:'), ('lbGridWeight.Text', 'Weight:'), ('lbInterlacedColor.Text', 'Interlaced:'),
    ('lbStep.Text', 'Step:'), ('lbMin.Text', 'Minimum:'), ('lbMax.Text', 'Maximum:'),
    ('lbDecimals.Text', 'Decimals:'), ('lbFormat.Text', 'Format:'), ('lbLabelAngle.Text', 'Angle:'),
]

def layout(entries):
    """(control, x, y, width, height) -> Location and Size entries ("$this" gets ClientSize)."""
    out = []
    for name, x, y, w, h in entries:
        if name == '$this':
            out.append(('$this.ClientSize', '%d, %d' % (w, h), SIZE))
            continue
        out.append((name + '.Location', '%d, %d' % (x, y), POINT))
        out.append((name + '.Size', '%d, %d' % (w, h), SIZE))
    return out

def rows(x, y, pairs, label=70, field=95, step=26, fieldHeight=21):
    """Label/field pairs one under the other inside a group box."""
    out = []
    for i, (lb, cb) in enumerate(pairs):
        out.append((lb, x, y + i * step + 3, label, 16))
        if cb:
            out.append((cb, x + label + 6, y + i * step, field, fieldHeight))
    return out

# The properties dialog (ControlFactory) and its pages (View3DOptionsPanel, SeriesEditorPanel);
# controls inside a group are placed relative to the group.
PROPERTY_LAYOUT = layout([
    ('$this', 0, 0, 410, 380), ('tabPages', 8, 8, 394, 330),
    ('btnOk', 165, 348, 75, 23), ('btnCancel', 246, 348, 75, 23), ('btnApply', 327, 348, 75, 23),
    ('groupEffects', 8, 8, 185, 110), ('checkSmooth', 8, 80, 160, 20),
    ('groupColors', 8, 124, 185, 110), ('group3D', 200, 8, 185, 226),
    ('check3D', 8, 20, 160, 20), ('checkCluster', 8, 44, 160, 20), ('checkRotated', 8, 68, 160, 20),
    ('pictureRotate', 60, 150, 64, 64),
    ('lbSeries', 8, 8, 200, 16), ('checkPointLabels', 220, 30, 160, 20),
    ('groupFill', 8, 60, 185, 125), ('groupBorder', 200, 60, 185, 155),
    ('groupMarker', 8, 190, 185, 100), ('groupBar', 200, 220, 185, 75),
    ('checkBorder', 8, 18, 150, 20), ('checkUseBorderForLines', 8, 72, 170, 20),
    ('radioSquare', 8, 46, 58, 20), ('radioCylinder', 66, 46, 64, 20), ('radioCone', 130, 46, 52, 20),
] + rows(8, 20, [('lbAxes', 'cbAxes'), ('lbStacked', 'cbStacked')])
  + rows(8, 20, [('lbBackColor', 'cbBackColor'), ('lbInsideColor', 'cbInsideColor'), ('lbPalette', 'cbPalette')])
  + rows(8, 96, [('lbXAngle', 'udXAngle'), ('lbYAngle', 'udYAngle')], field=60, fieldHeight=20)
  + rows(8, 30, [('lbGallery', 'cbGallery')], field=120)
  + rows(8, 18, [('lbFillColor', 'cbFillColor'), ('lbScheme', 'cbScheme'), ('lbPattern', 'cbPattern'), ('lbAlternateColor', 'cbAlternateColor')])
  + rows(8, 44, [('lbBorderColor', 'cbBorderColor'), ('lbBorderStyle', 'cbBorderStyle'), ('lbBorderWeight', 'cbBorderWeight'), ('lbBorderEffect', 'cbBorderEffect')])
  + rows(8, 18, [('lbMarkerShape', 'cbMarkerShape')]) + rows(8, 44, [('lbMarkerSize', 'udMarkerSize')], field=60, fieldHeight=20)
  + rows(8, 18, [('lbGapWidth', 'udGapWidth')], field=60, fieldHeight=20)
  # the axis page: grid lines on the left, scale on the right, labels under the scale
  + [('groupGridlines', 8, 8, 185, 200), ('groupScale', 200, 8, 185, 200), ('groupLabels', 200, 212, 185, 80),
     ('checkGridlines', 8, 18, 160, 20), ('checkInterlaced', 8, 148, 160, 20), ('checkLog', 8, 174, 160, 20),
     ('check2Levels', 8, 18, 160, 20)]
  + rows(8, 42, [('lbTickmark', 'cbTickmark'), ('lbGridColor', 'cbGridColor'), ('lbGridStyle', 'cbGridStyle'), ('lbGridWeight', 'cbGridWeight')])
  + rows(8, 170, [('lbInterlacedColor', 'cbInterlacedColor')])
  + rows(8, 18, [('lbStep', 'textStep'), ('lbMin', 'textMin'), ('lbMax', 'textMax'), ('lbDecimals', 'udDecimals'), ('lbFormat', 'cbFormat')], fieldHeight=20)
  + rows(8, 44, [('lbLabelAngle', 'cbLabelAngle')]))

DEVSTUDIO_LAYOUT = layout([
    ('$this', 0, 0, 292, 200),
    ('lbMsg1', 12, 12, 268, 16), ('lbMsg2', 12, 32, 268, 16), ('lbMsg3', 12, 52, 268, 16), ('lbMsg4', 12, 72, 268, 16),
    ('rbShowChart', 24, 100, 250, 20), ('rbMoreInfo', 24, 124, 250, 20), ('', 205, 164, 75, 23),
])

DEVSTUDIO_PROMPT = [
    ('$this.Text', 'Chart'),
    ('lbMsg1.Text', 'This chart was added to your project.'),
    ('lbMsg2.Text', 'What would you like to do next?'),
    ('lbMsg3.Text', ''), ('lbMsg4.Text', ''),
    ('rbShowChart.Text', 'Show the chart'),
    ('rbMoreInfo.Text', 'Show more information'),
    ('.Text', 'OK'),
]

def main():
    write('Images/Watermark.png', png(96, 24, lambda x, y: (128, 128, 128, 64) if (x + y) % 8 < 4 else CLEAR))
    write('Images/Rotate.png', png(32, 32, lambda x, y: (90, 90, 90, 255) if 10 <= ((x - 16) ** 2 + (y - 16) ** 2) ** 0.5 <= 13 else CLEAR))
    write('Images/RotateBalls.png', png(48, 16, lambda x, y: SERIES[x // 16] + (255,) if ((x % 16 - 8) ** 2 + (y - 8) ** 2) <= 36 else CLEAR))
    write('Images/Check.png', png(16, 16, lambda x, y: (0, 0, 0, 255) if (y == x + 4 and 3 <= x <= 6) or (y == 14 - x and 6 <= x <= 12) else CLEAR))
    write('Images/Commands.png', command_strip())
    for f, (name, subs) in enumerate(PALETTES.items()):
        write('Palettes/%s.pal' % name, palette(name, subs, 5 * f))
    resx('Res.DravoTec.WinForms.resx', files=[
        ('%s.pal' % name, 'Palettes/%s.pal' % name, BYTES) for name in PALETTES] + [
        ('Watermark.png', 'Images/Watermark.png', BITMAP),
        ('Rotate.png', 'Images/Rotate.png', BITMAP),
        ('RotateBalls.png', 'Images/RotateBalls.png', BITMAP),
    ])
    resx('CfxStrings.resx', strings=CFX_STRINGS)
    texts = [(str(i), COMMAND_TEXT.get(i, 'Command %d' % i)) for i in range(COMMAND_COUNT)]
    resx('Tools.Commands.resx', strings=[('Commands', base64.b64encode(command_table()).decode('ascii'))] + texts,
         files=[('Image', 'Images/Commands.png', BITMAP)])
    resx('UI.PropertyFrame.resx', strings=PROPERTY_FRAME, typed=PROPERTY_LAYOUT)
    resx('UI.DevStudioPrompt.resx', strings=DEVSTUDIO_PROMPT, typed=DEVSTUDIO_LAYOUT)
    write('Adornments/Images/ImgBorder.png', border_image(False))
    write('Adornments/Images/ImgBorderRounded.png', border_image(True))
    write('Adornments/Images/ImgMask.png', mask_image())
    for folder, kinds in BORDER_FOLDERS.items():
        rounded = folder in ('Rounded', 'Aqua', 'Gel', 'Pulsar')
        # File references are relative to the .resx file.
        image = 'Images/ImgBorderRounded.png' if rounded else 'Images/ImgBorder.png'
        resx('Adornments/Res.%s.resx' % folder,
             strings=[(k + '.txt', border_file(k, rounded)) for k in kinds],
             files=[('ImgBorder.bmp', image, BITMAP), ('ImgMask.bmp', 'Images/ImgMask.png', BITMAP)])

if __name__ == '__main__':
    main()
