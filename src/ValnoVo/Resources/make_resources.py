#!/usr/bin/env python3
"""Writes ValnoVo's placeholder resources (Resources.resx and the images it names) into this folder.

The class ValnoVo.Resources (src/Resources.cs) reads the resource set "ValnoVo.Resources": the
strings of the cmdlets, the gadget windows, the host and the dialogs (worded from their keys and
callers) and plain placeholder images under the names the code asks for (Resources.X properties
and the keys built at run time: "Size" + PredefinedSize, the time units of ElapsedTime, the
IconSelectorItem keys "<name>_Icon", "<name>_Text", "<name>_Title").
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

def ico(size, pixel):
    """A one-image .ico with a 32-bit DIB (BGRA rows bottom-up) and an all-zero AND mask."""
    xor = bytearray()
    for y in reversed(range(size)):
        for x in range(size):
            r, g, b, a = pixel(x, y)
            xor += bytes((b, g, r, a))
    mask_row = ((size + 31) // 32) * 4
    andmask = bytes(mask_row * size)
    header = struct.pack('<IiiHHIIiiII', 40, size, size * 2, 1, 32, 0, len(xor) + len(andmask), 0, 0, 0, 0)
    data = header + bytes(xor) + andmask
    return (struct.pack('<HHH', 0, 1, 1)
            + struct.pack('<BBBBHHII', size, size, 0, 0, 1, 32, len(data), 6 + 16) + data)

def write(rel, data):
    path = os.path.join(HERE, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)

CLEAR = (0, 0, 0, 0)

def box(w, h, fill, border=None):
    def p(x, y):
        if border and (x in (0, w - 1) or y in (0, h - 1)):
            return border
        return fill
    return png(w, h, p)

def glyph(w, h, color, kind, back=CLEAR):
    """Simple drawn marks: 'x' (close), '<' / '>' (arrows), '!' (error), 'o' (circle)."""
    cx, cy = (w - 1) / 2.0, (h - 1) / 2.0
    def p(x, y):
        dx, dy = x - cx, y - cy
        if kind == 'x':
            on = abs(abs(dx) - abs(dy)) < 1.0 and abs(dx) <= w / 3.0
        elif kind == '<':
            on = abs(abs(dy) - (dx + w / 4.0)) < 1.0 and -w / 4.0 <= dx <= w / 4.0
        elif kind == '>':
            on = abs(abs(dy) - (w / 4.0 - dx)) < 1.0 and -w / 4.0 <= dx <= w / 4.0
        elif kind == '!':
            inside = dx * dx + dy * dy <= (min(w, h) / 2.0) ** 2
            mark = abs(dx) < max(1.0, w / 10.0) and (dy < h / 8.0 or dy > h / 4.0) and abs(dy) < h / 3.0
            return (255, 255, 255, 255) if inside and mark else ((200, 40, 40, 255) if inside else back)
        elif kind == 'o':
            on = dx * dx + dy * dy <= (min(w, h) / 2.0 - 1) ** 2
        else:
            on = False
        return color if on else back
    return png(w, h, p)

def gradient(w, h, top, bottom):
    def p(x, y):
        t = y / max(1, h - 1)
        return tuple(int(top[i] + (bottom[i] - top[i]) * t) for i in range(3)) + (255,)
    return png(w, h, p)

def strip(count, size, colors):
    """count icons of size x size side by side, each a filled circle of its colour."""
    def p(x, y):
        i = x // size
        cx, cy = x - i * size - (size - 1) / 2.0, y - (size - 1) / 2.0
        if cx * cx + cy * cy <= (size / 2.0 - 2) ** 2:
            return colors[i % len(colors)]
        return CLEAR
    return png(count * size, size, p)

BLUE = (40, 90, 170, 255)
BROWN = (130, 90, 50, 255)
GRAY = (128, 128, 128, 255)
DARK = (64, 64, 64, 255)
WHITE = (255, 255, 255, 255)
RED = (200, 40, 40, 255)
ICON_COLORS = [(60, 140, 60, 255), (200, 40, 40, 255), (40, 90, 170, 255), (200, 150, 40, 255),
               (120, 60, 160, 255), (40, 160, 170, 255), (90, 90, 90, 255), (220, 110, 40, 255)]

images = {
    # About box (AboutForm: 422 x 282 client area, close button at 305,250)
    'AboutBack': gradient(422, 282, (250, 250, 252), (214, 222, 236)),
    'AboutClose': box(105, 42, (225, 228, 235, 255), GRAY),
    'AboutCloseHover': box(105, 42, (200, 215, 240, 255), BLUE),
    # pagination tabs (PaginationControl)
    'ActiveTab_LeftMask': box(4, 22, WHITE),
    'ActiveTab_LeftEffect': box(4, 22, (255, 255, 255, 40)),
    'ActiveTab_RightMask': box(4, 22, WHITE),
    'ActiveTab_RightEffect': box(4, 22, (255, 255, 255, 40)),
    'ActiveTab_BottomMask': box(8, 3, WHITE),
    'ActiveTab_BottomEffect': box(8, 3, (255, 255, 255, 40)),
    'TabArea_ShadowTop': gradient(8, 4, (0, 0, 0), (255, 255, 255)),
    'TabArea_ShadowSides': box(3, 22, (0, 0, 0, 48)),
    'CloseTab': glyph(9, 9, DARK, 'x'),
    'CloseTabHover': glyph(9, 9, RED, 'x'),
    # gadget panel and errors
    'Border5': box(5, 5, (0, 0, 0, 64)),
    'PlaceHolder': box(48, 48, (230, 230, 230, 255), GRAY),
    'DataError': glyph(16, 16, RED, '!'),
    'DataErrorFlat': glyph(16, 16, RED, '!'),
    'ErrorSmallest': glyph(12, 12, RED, '!'),
    'ErrorSmall': glyph(16, 16, RED, '!'),
    'ErrorMedium': glyph(24, 24, RED, '!'),
    'ErrorLarge': glyph(32, 32, RED, '!'),
    'ShieldError': glyph(48, 48, RED, '!'),
    'MainBitmap': glyph(48, 48, BLUE, 'o'),
    # gadget navigation buttons (Color_Schemes)
    'GadgetPrev': glyph(16, 16, DARK, '<'),
    'GadgetPrevHover': glyph(16, 16, BLUE, '<'),
    'GadgetPrevDisabled': glyph(16, 16, (190, 190, 190, 255), '<'),
    'GadgetNext': glyph(16, 16, DARK, '>'),
    'GadgetNextHover': glyph(16, 16, BLUE, '>'),
    'GadgetNextDisabled': glyph(16, 16, (190, 190, 190, 255), '>'),
    # command strips: Icons (gadget menu: refresh, close, floating, back), ToolIcons (ToolIconKind)
    'Icons': strip(4, 16, ICON_COLORS),
    'ToolIcons': strip(8, 16, ICON_COLORS),
    # configuration UI
    'Pattern': box(8, 8, (236, 240, 246, 255)),
    'ThumbnailShadow': box(12, 12, (0, 0, 0, 40)),
    'TopLeftHostControl': box(16, 16, (220, 226, 236, 255)),
}
for scheme, c1, c2 in (('Blue', (40, 90, 170), (190, 210, 240)), ('Brown', (130, 90, 50), (235, 220, 200))):
    images[scheme + '_Wizard'] = gradient(164, 312, c1, c2)
    images[scheme + '_Settings'] = gradient(164, 312, c2, c1)
    images[scheme + '_WizardGradientBottom'] = gradient(8, 64, c2, (255, 255, 255))
    images[scheme + '_GadgetArea'] = gradient(8, 96, (255, 255, 255), c2)
    images[scheme + '_ConnectionArea'] = gradient(8, 96, c2, (255, 255, 255))
    images[scheme + '_ConnectionTop'] = gradient(8, 24, c1, c2)
# IconSelectorItem images: GadgetTypeControl ("New..._Icon") and GaugeTypeSelector ("Gauge..._Icon")
for i, name in enumerate(('NewChart', 'NewRadial', 'NewVertical', 'NewHorizontal', 'NewDigitalPanel', 'NewMap',
                          'GaugeRadial', 'GaugeVertical', 'GaugeHorizontal', 'GaugeDigital')):
    images[name + '_Icon'] = glyph(32, 32, ICON_COLORS[i % len(ICON_COLORS)], 'o')
    images[name + '_IconDisabled'] = glyph(32, 32, (190, 190, 190, 255), 'o')

strings = [
    # Out-Chart / Out-Gauge / Out-Map / Send-Mail
    ('Viewer_Message', 'This ValnoVo licence is a viewer licence: templates cannot be configured.'),
    ('InvalidOutputExtension', 'The output file must have one of the extensions .png, .bmp or .wmf (.png or .bmp when the image is piped).'),
    ('InvalidHashValue', 'A hash table value must hold a Name and an Expression script block.'),
    ('InvalidChartValue', "'{0}' is not a valid field: give a field name, a script block or a hash table."),
    ('MailAddressError', "'{0}' is not a valid mail address: {1}"),
    ('PropertyNotFound', "Property '{0}' not found."),
    ('RH_PropNotFound', "Property '{0}' not found."),
    ('GaugeInvalidTemplate', 'The gauge template cannot be read; it is ignored.'),
    ('MapNotFound', "Map '{0}' not found."),
    ('FileNotFound', "File '{0}' not found."),
    ('LabelLinkGenerated', "Label link file '{0}' created."),
    ('OverwriteFile', "File '{0}' already exists. Overwrite it?"),
    ('NoPrompt', '&No'),
    ('YesPrompt', '&Yes'),
    # presenter and sidebar hand-off
    ('GadgetNotFound', 'Sidebar gadget not found'),
    ('SelectTargetGadget', 'Choose the sidebar gadget that shows this chart:'),
    ('SidebarGadgetNotRunning', 'No ValnoVo sidebar gadget is running; the chart is shown on the desktop.'),
    ('Abort', '&Abort'),
    ('AbortDescription', 'Stop without showing the chart.'),
    ('Desktop', '&Desktop'),
    ('DesktopDescription', 'Show the chart as a desktop gadget.'),
    # host (PowerShellHost user interface)
    ('HostPromptDefault', '(default is "{0}")'),
    ('HostDebug', 'DEBUG: {0}'),
    ('HostVerbose', 'VERBOSE: {0}'),
    ('HostWarning', 'WARNING: {0}'),
    ('PowerShellNotInstalled', 'Windows PowerShell is not installed.'),
    # gadget windows and menus
    ('Back', 'Back'),
    ('Close', 'Close'),
    ('Floating', 'Floating'),
    ('Refresh', 'Refresh'),
    ('Size', 'Size'),
    ('SizeIcon', 'Icon'),
    ('SizeSmaller', 'Smaller'),
    ('SizeSmall', 'Small'),
    ('SizeMedium', 'Medium'),
    ('SizeLarge', 'Large'),
    ('SizeLarger', 'Larger'),
    ('SizeCustom', 'Custom'),
    ('ItemNo', 'Item {0}'),
    ('ItemOf', '{0} of {1}'),
    ('GadgetFilter', 'ValnoVo gadgets (*{0})|*{0}|All files (*.*)|*.*'),
    ('TemplateNotFound', "Template '{0}' not found."),
    ('CannotConvertToNumber', "'{0}' cannot be converted to a number."),
    ('ErrorReadingData', 'Error reading data'),
    ('ErrorDrillDown', 'Drill-down error'),
    ('ErrorDrillParameter', "Drill-down parameter '{0}' not found."),
    ('ErrorImportingGauge', 'The file is not a gauge template.'),
    ('Win32Error', 'Windows error {0}.'),
    ('DoNotRefresh', 'Do not refresh'),
    ('Hour', 'hour'), ('Hours', 'hours'), ('Minute', 'minute'), ('Minutes', 'minutes'),
    ('Second', 'second'), ('Seconds', 'seconds'),
    # About box
    ('AboutName', 'Name:'),
    ('AboutCompany', 'Company:'),
    ('AboutVersion', 'Version:'),
    ('AboutSerial', 'Serial:'),
    ('AboutTrial', '{0} days left in the trial'),
    # certificates and signed gadgets
    ('DigitalSignature_Warning', 'The password is encrypted with your certificate; only holders of its private key can read it.'),
    ('DigitalSignature_Error', 'No certificate with a private key was found to encrypt the password.'),
    ('UnknownPublisher', 'Unknown publisher'),
    ('TrustError_NoSignature', 'This gadget is not signed.'),
    ('TrustError_NoSignatureExtra', 'Its publisher cannot be verified. Open it only if you trust where it came from.'),
    ('TrustError_UnknownPublisher', 'The publisher of this gadget is not trusted.'),
    ('TrustError_UnknownPublisherExtra', 'The certificate that signed it is not in your trusted publishers. Open it only if you trust its publisher.'),
    ('TrustError_Tampered', 'This gadget has been changed since it was signed.'),
    ('TrustError_TamperedExtra', 'Its signature does not match its contents; it may have been tampered with.'),
    # IconSelectorItem texts (GadgetTypeControl, GaugeTypeSelector)
    ('Chart_Title', 'Chart'), ('Chart_Text', 'Bar, line, area, pie and other charts of the data.'),
    ('Map_Title', 'Map'), ('Map_Text', 'A geographic map coloured by the data.'),
    ('GaugeRadial_Title', 'Radial gauge'), ('GaugeRadial_Text', 'A dial with a needle showing one value.'),
    ('GaugeVertical_Title', 'Vertical gauge'), ('GaugeVertical_Text', 'A vertical scale showing one value.'),
    ('GaugeHorizontal_Title', 'Horizontal gauge'), ('GaugeHorizontal_Text', 'A horizontal scale showing one value.'),
    ('GaugeDigital_Title', 'Digital panel'), ('GaugeDigital_Text', 'The value as digits.'),
]

HEADER = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
'''
BITMAP = 'System.Drawing.Bitmap, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'
ICON = 'System.Drawing.Icon, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'

def main():
    out = [HEADER]
    for name, text in strings:
        out.append('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (name, escape(text)))
    for name in sorted(images):
        write('Images/%s.png' % name, images[name])
        out.append('  <data name="%s" type="System.Resources.ResXFileRef, System.Windows.Forms"><value>Images/%s.png;%s</value></data>\n'
                   % (name, name, BITMAP))
    write('Images/MainIcon.ico', ico(32, lambda x, y: BLUE if (x - 15.5) ** 2 + (y - 15.5) ** 2 <= 225 else CLEAR))
    out.append('  <data name="MainIcon" type="System.Resources.ResXFileRef, System.Windows.Forms"><value>Images/MainIcon.ico;%s</value></data>\n' % ICON)
    out.append('</root>\n')
    write('Resources.resx', ''.join(out).encode('utf-8'))

if __name__ == '__main__':
    main()
