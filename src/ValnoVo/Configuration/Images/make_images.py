#!/usr/bin/env python3
"""Writes the plain placeholder images of the designer's resource set "ValnoVo.Configuration.Resources"
(Resources.resx beside this folder): the data-source icons of the wizard's chooser and SQL provider
strip, the security dialog's choices, their disabled forms, and the pictures of the SQL Server page. Run: python3 make_images.py"""
import os, struct, zlib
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

def disc(size, color):
    r = size / 2.0
    def p(x, y):
        d = ((x + 0.5 - r) ** 2 + (y + 0.5 - r) ** 2) ** 0.5
        return color if d <= r - 1 else (0, 0, 0, 0)
    return png(size, size, p)

GRAY = (160, 160, 160, 255)
ICONS = {  # name: colour
    'PowerShell': (1, 36, 86, 255), 'Database': (40, 90, 170, 255), 'WebService': (60, 140, 60, 255),
    'SQLServer': (170, 40, 40, 255), 'Access': (150, 30, 60, 255), 'OleDB': (200, 150, 40, 255),
    'ODBC': (90, 90, 160, 255),
}
def main():
    for name in ('PowerShell', 'Database', 'WebService'):
        open(os.path.join(HERE, name + '_Icon.png'), 'wb').write(disc(32, ICONS[name]))
        open(os.path.join(HERE, name + '_IconDisabled.png'), 'wb').write(disc(32, GRAY))
    for name in ('SQLServer', 'Access', 'OleDB', 'ODBC'):
        open(os.path.join(HERE, name + '.png'), 'wb').write(disc(32, ICONS[name]))
    for name in ('sqlPage_serverName', 'sqlPage_userAuthentication', 'sqlPage_Databasename'):
        open(os.path.join(HERE, name + '.png'), 'wb').write(disc(24, (40, 90, 170, 255)))
    for name, color in (('ClearText', (200, 150, 40, 255)), ('Dpapi', (60, 140, 60, 255)), ('DigitalSignature', (40, 90, 170, 255))):
        open(os.path.join(HERE, name + '_Icon.png'), 'wb').write(disc(32, color))
        open(os.path.join(HERE, name + '_IconDisabled.png'), 'wb').write(disc(32, GRAY))
    open(os.path.join(HERE, 'SidebarImage.png'), 'wb').write(png(130, 130, lambda x, y: (230, 236, 245, 255)))

if __name__ == '__main__':
    main()
