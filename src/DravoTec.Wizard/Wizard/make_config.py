#!/usr/bin/env python3
"""Writes DravoTec.Wizard.Config.xml, the wizard's configuration (Wizard.LoadConfigFile reads it
from <BasePath>/Wizard). Each start node the designer opens (DravoTec.SelectGallery,
DravoTec.DataWizard, DravoTec.AutoFormat, DravoTec.AxisPanes, DravoTec.LegendTitlesLabels,
DravoTec.EditChart) lists its IWizardPage controls by Type, with the Path the pages' NextPath
values lead to. The gallery page node <GalleryTypes> lists the presets of DravoTec.Wizard.GalleryPresets (one
TYPE per chart type, one entry per preset FUNC) and their code (the methods of its
EldevexDynamicAssembly, verbatim), from which ChartCodeBuilder builds GalleryTypes.dll when the
prebuilt one is missing or older than the wizard. Also writes the gallery's placeholder icon
strips (one picture per preset and per chart type) through ../Resources/make_resources.py.
Run: python3 make_config.py
"""
import os, re, subprocess, sys
from xml.sax.saxutils import quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.normpath(os.path.join(HERE, '..', '..'))

def read_methods(path):
    """The public methods of a preset class in file order: name -> full method text."""
    text = open(path, encoding='utf-8').read()
    methods = []
    for m in re.finditer(r'public void (\w+)\(DravoTec\.WinForms\.Chart chart\)\s*\{', text):
        i = m.end()
        depth = 1
        while depth:
            c = text[i]
            if c == '{':
                depth += 1
            elif c == '}':
                depth -= 1
            i += 1
        body = text[m.start():i]
        # drop comment lines: the compiled code is the same without them
        lines = [l for l in body.split('\n') if not l.strip().startswith('//')]
        methods.append((m.group(1), '\n'.join(lines)))
    return methods

def label(name):
    name = name.replace('TwoD', '2D ').replace('ThreeD', '3D ')
    name = re.sub(r'(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9])(?=[A-Z][a-z])', ' ', name)
    return re.sub(r'\s+', ' ', name).strip()

GALLERY_TYPES = [
    ('Line', lambda n: n.startswith('Line')),
    ('Bar', lambda n: ('Bar' in n or n.startswith('Cube') or n == 'NegativePositiveBar') and 'Horizontal' not in n and 'Combo' not in n and 'Gantt' not in n),
    ('Horizontal Bar', lambda n: ('Horizontal' in n or n.startswith('Gantt')) and 'Combo' not in n),
    ('Cylinder', lambda n: 'Cylinder' in n),
    ('Cone', lambda n: 'Cones' in n),
    ('Area', lambda n: 'Area' in n and 'Combo' not in n),
    ('Bubble', lambda n: 'Bubble' in n),
    ('Pie', lambda n: 'Pie' in n or 'Slice' in n or 'Doughnut' in n),
    ('Pyramid', lambda n: n.startswith('Pyramid')),
    ('Scatter', lambda n: 'Scatter' in n and 'Combo' not in n),
    ('Financial', lambda n: n.endswith('Fin')),
    ('Surface and Contour', lambda n: n.startswith('Surface') or n.startswith('Contour')),
    ('Radar and Polar', lambda n: n.startswith('Radar') or n.startswith('Polar')),
    ('Combination', lambda n: n.endswith('Combo')),
]

def gallery_node(methods):
    out = []
    funcs = [n for n, _ in methods if n != 'ResetChart']
    taken = set()
    out.append('    <GalleryTypes Type="DravoTec.Wizard.GalleryPage">')
    out.append('      <WizardForm><Title>Select Chart Gallery</Title><ComboTitle>Chart Type:</ComboTitle><ShowComboIcons>True</ShowComboIcons></WizardForm>')
    out.append('      <Types SelectedIndex="0">')
    bodies = dict(methods)
    for t, (text, test) in enumerate(GALLERY_TYPES):
        out.append('        <TYPE TEXT=%s ComboBoxIcon="%d">' % (quoteattr(text), t))
        for n in funcs:
            if n in taken or not test(n):
                continue
            taken.add(n)
            three_d = '1' if 'View3D.Enabled = true' in bodies[n] else '0'
            out.append('          <ITEM FUNC="%s" Text=%s Icon="%d" ThreeD="%s"/>' % (n, quoteattr(label(n)), funcs.index(n), three_d))
        out.append('        </TYPE>')
    missing = [n for n in funcs if n not in taken]
    assert not missing, missing
    out.append('      </Types>')
    out.append('      <References><Reference Value="System.Drawing.dll"/><Reference Value="System.Windows.Forms.dll"/><Reference Value="/../DravoTec.WinForms.dll"/></References>')
    out.append('      <NameSpaces><NameSpace Value="System"/></NameSpaces>')
    out.append('      <Code>')
    for n, body in methods:
        out.append('        <%s><Language Value="C#"/><Code ObjectName="chart"><![CDATA[%s]]></Code></%s>' % (n, body, n))
    out.append('      </Code>')
    out.append('    </GalleryTypes>')
    return out, len(funcs), len(GALLERY_TYPES)

BORDERS = [('-none-', 'None'), ('-simple-', 'Simple'), ('Embed', 'Embed'), ('Emboss', 'Emboss'),
           ('Solid', 'Solid'), ('SolidRivet', 'Solid with rivets'), ('Open', 'Open'),
           ('Colonial', 'Colonial'), ('Rounded', 'Rounded'), ('RoundedShadow', 'Rounded with shadow'),
           ('Aqua', 'Aqua'), ('Gel', 'Gel'), ('Museum', 'Museum'), ('Pulsar', 'Pulsar')]

PALETTES = [('Default', 'Default'), ('DravoTec6.DravoTec6', 'DravoTec'), ('DravoTec6.EarthTones', 'Earth Tones'),
            ('DravoTec6.ModernBusiness', 'Modern Business'), ('Nature.Sky', 'Sky'), ('Nature.Adventure', 'Adventure'),
            ('Mesa.Mesa', 'Mesa'), ('DarkPastels.Pastels', 'Pastels')]

SCHEMES = [('Schemes.Colorful', 'Colorful'), ('Schemes.Classic', 'Classic'), ('Schemes.Professional', 'Professional'),
           ('Schemes2.Autumn', 'Autumn'), ('Schemes2.Oceanica', 'Oceanica'), ('Schemes2.Slate', 'Slate'),
           ('Schemes3.Rainy Day', 'Rainy Day'), ('HighContrast.HighContrast', 'High Contrast')]

def page(cls, path=None, attrs='', inner=None):
    a = ' Type="DravoTec.Wizard.%s"' % cls
    if path:
        a += ' Path="%s"' % path
    a += attrs
    if inner:
        return ['    <%s%s>' % (cls, a)] + ['      ' + l for l in inner] + ['    </%s>' % cls]
    return ['    <%s%s/>' % (cls, a)]

def main():
    methods = read_methods(os.path.join(ROOT, 'DravoTec.Wizard.GalleryPresets', 'EldevexDynamicAssembly.cs'))
    gallery, n_funcs, n_types = gallery_node(methods)
    x = ['<DravoTec.Wizard>',
         '  <!-- The pages of each start node, in order. A page moves on to the next page with the same',
         '       Path, or to the first later page whose Path is the NextPath it sets. -->',
         '  <DravoTec.SelectGallery Title="Select Chart Gallery">']
    x += gallery
    x += ['  </DravoTec.SelectGallery>',
          '  <DravoTec.DataWizard Title="Choose Data Source">']
    x += page('DataSourceColumnsPage', inner=['<WizardForm><Title>Choose Data Source</Title></WizardForm>'])
    x += page('DataErrorPage')
    x += page('DataLoginPage', 'Login', ' PromptUser="false"')
    x += page('DataParametersPage', 'Parameters')
    x += page('CrossTabPage', 'Crosstab', ' UniqueValueAll="50" UniqueValueRow="50" RealDataRequired="false" NumRowsToRead="100"')
    x += page('DataErrorPage', 'CrosstabError')
    x += page('DataSimplePage', 'Simple')
    x += page('DataBubblePage', 'Bubble')
    x += page('DataFinPage', 'Financial')
    x += page('DataIniPage', 'FromValues')
    x += page('DataCombinationPage', 'Combination')
    x += ['  </DravoTec.DataWizard>',
          '  <DravoTec.AutoFormat Title="Auto Format">']
    x += page('ColorPage', inner=['<Palettes>'] +
              ['  <PALETTE NAME=%s TEXT=%s/>' % (quoteattr(n), quoteattr(t)) for n, t in PALETTES] + ['</Palettes>', '<Schemes>'] +
              ['  <PALETTE NAME=%s TEXT=%s/>' % (quoteattr(n), quoteattr(t)) for n, t in SCHEMES] + ['</Schemes>'])
    x += page('BackgroundPage')
    x += page('BordersPage', inner=['<Types>'] +
              ['  <BORDER TYPE=%s TEXT=%s/>' % (quoteattr(n), quoteattr(t)) for n, t in BORDERS] + ['</Types>'])
    x += ['  </DravoTec.AutoFormat>',
          '  <DravoTec.AxisPanes Title="Axes and Panes">']
    x += page('AxesPanesSelectorPage')
    x += page('SeriesToPanesPage', 'MultiplePanes')
    x += page('PaneSettingsPage', 'MultiplePanes')
    x += page('SeriesToYAxisPage', 'TwoYAxes')
    x += page('XAxisPage', 'TwoYAxes')
    x += page('YAxisPage', 'TwoYAxes')
    x += page('XAxisPage', 'OneYAxis')
    x += page('YAxisPage', 'OneYAxis')
    x += ['  </DravoTec.AxisPanes>',
          '  <DravoTec.LegendTitlesLabels Title="Legend, Titles and Labels">']
    x += page('LegendsPage')
    x += page('TitlePage')
    x += page('PointLabelsPage')
    x += ['  </DravoTec.LegendTitlesLabels>',
          '  <DravoTec.EditChart Title="Edit Chart">']
    x += page('EditChartPage')
    x += ['  </DravoTec.EditChart>',
          '</DravoTec.Wizard>']
    with open(os.path.join(HERE, 'DravoTec.Wizard.Config.xml'), 'w', encoding='utf-8') as f:
        f.write('\n'.join(x) + '\n')
    subprocess.check_call([sys.executable, os.path.join(HERE, '..', 'Resources', 'make_resources.py'), str(n_funcs), str(n_types)])

if __name__ == '__main__':
    main()
