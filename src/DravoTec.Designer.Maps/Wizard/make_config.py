#!/usr/bin/env python3
"""Writes DravoTec.Maps.Wizard.xml, the maps extension's part of the wizard configuration. The
wizard merges "<prefix>.<extension>.Wizard.xml" from its folder into its configuration for a chart
that carries the extension (Wizard.LoadPages; the Maps extension's name is "Maps"):
- (the replacing nodes carry no attribute of the base node, which would make them not match)
- DravoTec.SelectGallery is replaced by the map gallery: the page node <MapTypes> lists the map
  presets of DravoTec.Wizard.MapPresets (one TYPE per map folder, one entry per map) and their
  code (the methods of its EldevexDynamicAssembly, verbatim), from which ChartCodeBuilder builds MapTypes.Maps.dll
  when the prebuilt one is missing or older than the wizard;
- DravoTec.DataWizard ("Adjust Data to Map") is replaced by the data pages with the maps pages of
  this assembly (Assembly="DravoTec.Designer.Maps"): numeric-only data, label links, the
  conditional attributes grid and equal-interval colour bands.
Run: python3 make_config.py
"""
import os, re, sys
from xml.sax.saxutils import quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.normpath(os.path.join(HERE, '..', '..'))
sys.path.insert(0, os.path.join(ROOT, 'DravoTec.Wizard', 'Wizard'))
from make_config import read_methods

MAPS_ASSEMBLY = 'DravoTec.Designer.Maps'

def map_source(body):
    m = re.search(r'MapSource = "([^"]*)"', body)
    return m.group(1).replace('\\\\', '\\') if m else None

def gallery_node(methods):
    out = ['    <MapTypes Type="DravoTec.Wizard.GalleryPage">',
           '      <WizardForm><Title>Select a Map</Title><ComboTitle>Maps:</ComboTitle><ShowComboIcons>True</ShowComboIcons></WizardForm>',
           '      <Types SelectedIndex="0">']
    groups = []
    for index, (name, body) in enumerate(methods):
        source = map_source(body)
        folder, _, file_name = source.rpartition('\\')
        text = folder.replace('\\', ' - ') if folder else 'World'
        if not groups or groups[-1][0] != text:
            groups.append((text, []))
        groups[-1][1].append((name, file_name[:-4] if file_name.endswith('.svg') else file_name, index))
    for t, (text, items) in enumerate(groups):
        out.append('        <TYPE TEXT=%s ComboBoxIcon="%d" ShowTextOnly="True">' % (quoteattr(text), t % 14))
        for name, label, index in items:
            out.append('          <ITEM FUNC="%s" Text=%s Icon="%d" ThreeD="0"/>' % (name, quoteattr(label), index % 121))
        out.append('        </TYPE>')
    out.append('      </Types>')
    out.append('      <References><Reference Value="System.Drawing.dll"/><Reference Value="System.Windows.Forms.dll"/><Reference Value="/../DravoTec.WinForms.dll"/><Reference Value="/../DravoTec.WinForms.Maps.dll"/></References>')
    out.append('      <NameSpaces><NameSpace Value="System"/><NameSpace Value="DravoTec.WinForms.Maps"/></NameSpaces>')
    out.append('      <Code>')
    for name, body in methods:
        out.append('        <%s><Language Value="C#"/><Code ObjectName="chart"><![CDATA[%s]]></Code></%s>' % (name, body, name))
    out.append('      </Code>')
    out.append('    </MapTypes>')
    return out

def page(cls, path=None, maps=False, attrs=''):
    full = ('DravoTec.Designer.Maps.' if maps else 'DravoTec.Wizard.') + cls
    a = ' Type="%s"' % full
    if maps:
        a += ' Assembly="%s"' % MAPS_ASSEMBLY
    if path:
        a += ' Path="%s"' % path
    return ['    <%s%s%s/>' % (cls, a, attrs)]

def main():
    methods = read_methods(os.path.join(ROOT, 'DravoTec.Wizard.MapPresets', 'EldevexDynamicAssembly.cs'))
    x = ['<DravoTec.Wizard>',
         '  <DravoTec.SelectGallery MergeMode="Replace">']
    x += gallery_node(methods)
    x += ['  </DravoTec.SelectGallery>',
          '  <DravoTec.DataWizard MergeMode="Replace">']
    x += ['    <DataSourceColumnsPage Type="DravoTec.Wizard.DataSourceColumnsPage"><WizardForm><Title>Adjust Data to Map</Title></WizardForm></DataSourceColumnsPage>']
    x += page('DataErrorPage')
    x += page('DataLoginPage', 'Login', attrs=' PromptUser="false"')
    x += page('DataParametersPage', 'Parameters')
    x += page('CrossTabPage', 'Crosstab', attrs=' UniqueValueAll="50" UniqueValueRow="50" RealDataRequired="false" NumRowsToRead="100"')
    x += page('DataErrorPage', 'CrosstabError')
    x += page('ShowSimplePage', 'Simple', maps=True)
    x += page('LabelLinkPage', 'Simple', maps=True)
    x += page('ConditionalAttributesPage', 'Simple', maps=True)
    x += page('MultiSeriesConditionalAttributesPage', 'Simple', maps=True)
    x += ['  </DravoTec.DataWizard>',
          '</DravoTec.Wizard>']
    with open(os.path.join(HERE, 'DravoTec.Maps.Wizard.xml'), 'w', encoding='utf-8') as f:
        f.write('\n'.join(x) + '\n')

if __name__ == '__main__':
    main()
