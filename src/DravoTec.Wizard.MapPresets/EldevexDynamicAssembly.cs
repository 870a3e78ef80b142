/*
 * Every public method here does the same two steps: it finds the chart's Map extension with
 * chart.Extensions.Find(typeof(Map)), then assigns a fixed relative SVG path to its MapSource
 * property. Only the string literal differs between methods, and the method name is built from the
 * same parts as that literal. The class has no fields, so no method reads state left by another,
 * and they can be called in any order, on any chart, from a single instance. The one precondition
 * is order across objects: the chart must already carry a Map extension when a method runs.
 */
using DravoTec.WinForms.Maps;

/// <summary>
/// The class has no access modifier and no namespace, so it is internal to its assembly and sits in
/// the global namespace. Its public methods can only be reached from code in that same assembly. It
/// declares no constructor, so the default parameterless one from the language is the only way to
/// create it. Every instance is the same, because no instance carries any data.
/// </summary>
class EldevexDynamicAssembly
{
    /// <summary>
    /// This is the first of four whole-country US presets. Their paths differ on two points:
    /// whether there is a Continental- prefix, and whether there is a Regions- segment. That gives
    /// four combinations. Chart is written with its full namespace because only
    /// DravoTec.WinForms.Maps is imported at the top; Map resolves through that import.
    /// </summary>
    public void ContinentalUSARegionsStatesAbrev(DravoTec.WinForms.Chart chart)
    {
        // The lookup is keyed on the Map Type object, and the result goes through a direct (Map)
        // cast rather than as. If Find returns null, the cast passes null through and the next
        // line throws NullReferenceException. If Find returns an object of another type, the cast
        // itself throws InvalidCastException. In both cases the throw happens before anything is
        // assigned.
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The literal doubles each backslash because backslash is the escape character in a C#
        // string. At run time the value is US\Continental-USA-Regions-StatesAbrev.svg: one folder
        // and one file. The path is relative. This method does not resolve it against a base
        // folder or check that the file exists; how a relative path is read is decided inside the
        // Map extension.
        map.MapSource = "US\\Continental-USA-Regions-StatesAbrev.svg";
    }
    /// <summary>
    /// The body matches the preset above; only the literal changes, here without the Regions-
    /// segment. Calling this after ContinentalUSARegionsStatesAbrev on the same chart just makes a
    /// second MapSource assignment. This class neither undoes nor merges anything between the two
    /// calls.
    /// </summary>
    public void ContinentalUSAStatesAbrev(DravoTec.WinForms.Chart chart) 
    {
        // The extension is looked up on every call rather than held in a field. As a result, if a
        // different Map extension is put into chart.Extensions between two preset calls, the newer
        // one receives the path.
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Continental-USA-StatesAbrev.svg";
    }
    /// <summary>
    /// The USA- files drop the Continental- prefix but keep the same naming scheme: words joined by
    /// hyphens, ending in -StatesAbrev.svg. Keep that spelling exact when adding a sibling. The
    /// name is carried verbatim in the string and nothing here normalizes case or punctuation.
    /// </summary>
    public void USARegionsStatesAbrev(DravoTec.WinForms.Chart chart)
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\USA-Regions-StatesAbrev.svg. Compared with the first preset, only
        // the leading Continental- is gone, and the folder is still US.
        map.MapSource = "US\\USA-Regions-StatesAbrev.svg";
    }
    /// <summary>
    /// This is the last of the four whole-country presets. The per-code groups that follow go one
    /// folder deeper, under US\Counties, US\Zips and US\5-digit Zips.
    /// </summary>
    public void USAStatesAbrev(DravoTec.WinForms.Chart chart)
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The method returns void, so a caller learns of a problem only from an exception thrown
        // by the lookup, the cast or the MapSource setter. A normal return means only that the
        // assignment statement finished.
        map.MapSource = "US\\USA-StatesAbrev.svg";
    }
    /// <summary>
    /// The county group starts here. Each method name is a two-letter code followed by Counties,
    /// and the path uses the same code: US\Counties\, then the code, a space, and Counties.svg. For
    /// example, ALCounties gives US\Counties\AL Counties.svg at run time. The space is part of the
    /// literal, so the file name must carry it too.
    /// </summary>
    public void ALCounties(DravoTec.WinForms.Chart chart)
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The literal is typed by hand, not derived from the method name. Renaming the method
        // leaves the path unchanged, and editing the path leaves the name unchanged; the two stay
        // in step only through care when copying.
        map.MapSource = "US\\Counties\\AL Counties.svg";
    }
    /// <summary>
    /// The position of a method in the class has no effect on what it does. Nothing here looks
    /// methods up by index, and each body is self-contained.
    /// </summary>
    public void AKCounties(DravoTec.WinForms.Chart chart)
    {
        // A null chart argument fails one step earlier than a missing extension: reading
        // chart.Extensions throws NullReferenceException before Find is ever called.
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\AK Counties.svg";
    }
    public void ARCounties(DravoTec.WinForms.Chart chart) 
    {
        // For AR the run-time value is US\Counties\AR Counties.svg. The code appears twice, once
        // in the method name and once in the file name, always upper case with nothing added.
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\AR Counties.svg";
    }
    public void AZCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\AZ Counties.svg";
    }
    /// <summary>
    /// The county set has one file per code, CA included. The 5-digit ZIP groups further down split
    /// CA into numbered parts, but nothing here does.
    /// </summary>
    public void CACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The local variable map exists only during the call. This class keeps no reference to the
        // extension after the method returns.
        map.MapSource = "US\\Counties\\CA Counties.svg";
    }
    public void COCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\CO Counties.svg";
    }
    public void CTCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // C# interns string literals, so repeated calls to the same preset assign the same string
        // object each time. Assigning the same preset twice hands the setter an identical value.
        map.MapSource = "US\\Counties\\CT Counties.svg";
    }
    public void DECounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\DE Counties.svg";
    }
    public void FLCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // Calling FLCounties does not depend on having called any other method first. No method
        // here reads a value that another writes.
        map.MapSource = "US\\Counties\\FL Counties.svg";
    }
    public void GACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\GA Counties.svg";
    }
    public void HICounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\HI Counties.svg";
    }
    public void IACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // IACounties and IDCounties differ only in the second letter of the code, in both the name
        // and the path. A mismatch between the two would quietly load another code's file, because
        // nothing ties the name to the string.
        map.MapSource = "US\\Counties\\IA Counties.svg";
    }
    public void IDCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\ID Counties.svg";
    }
    public void ILCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\IL Counties.svg";
    }
    public void INCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\IN Counties.svg";
    }
    public void KSCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\KS Counties.svg";
    }
    public void KYCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\KY Counties.svg";
    }
    public void LACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The only separators in the path are escaped backslashes. No county literal contains a
        // forward slash, so every entry in this group has the same form.
        map.MapSource = "US\\Counties\\LA Counties.svg";
    }
    public void MACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MA Counties.svg";
    }
    public void MDCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MD Counties.svg";
    }
    public void MECounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\ME Counties.svg";
    }
    public void MICounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MI Counties.svg";
    }
    public void MNCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MN Counties.svg";
    }
    public void MOCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // One instance of the class can serve many charts. Each call acts only on the chart it is
        // passed and on that chart's own extension.
        map.MapSource = "US\\Counties\\MO Counties.svg";
    }
    public void MSCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MS Counties.svg";
    }
    public void MTCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\MT Counties.svg";
    }
    public void NCCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NC Counties.svg";
    }
    public void NDCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\ND Counties.svg";
    }
    public void NECounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NE Counties.svg";
    }
    public void NHCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NH Counties.svg";
    }
    public void NJCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NJ Counties.svg";
    }
    public void NMCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NM Counties.svg";
    }
    public void NVCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\NV Counties.svg";
    }
    public void NYCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\Counties\NY Counties.svg. The county group has no numbered NY
        // files, unlike the 5-digit groups, where NY is spread over five.
        map.MapSource = "US\\Counties\\NY Counties.svg";
    }
    public void OHCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\OH Counties.svg";
    }
    public void OKCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\OK Counties.svg";
    }
    public void ORCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\OR Counties.svg";
    }
    public void PACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\PA Counties.svg";
    }
    public void RICounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\RI Counties.svg";
    }
    public void SCCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\SC Counties.svg";
    }
    public void SDCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\SD Counties.svg";
    }
    public void TNCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\TN Counties.svg";
    }
    public void TXCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // For TX the path follows the same form, with the code and a space before Counties.svg.
        map.MapSource = "US\\Counties\\TX Counties.svg";
    }
    public void UTCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\UT Counties.svg";
    }
    public void VACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\VA Counties.svg";
    }
    public void VTCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\VT Counties.svg";
    }
    public void WACounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\WA Counties.svg";
    }
    public void WICounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\WI Counties.svg";
    }
    public void WVCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Counties\\WV Counties.svg";
    }
    public void WYCounties(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // This is the last county entry; the group has fifty methods, one per code, in the same
        // form. The plain ZIP group below follows the same shape in a different folder.
        map.MapSource = "US\\Counties\\WY Counties.svg";
    }
    /// <summary>
    /// The plain Zips group starts here. The path is US\Zips\, then the code, a space, and
    /// Zips.svg; for example, ALZips gives US\Zips\AL Zips.svg. The folder is Zips with no digit
    /// prefix, which keeps it apart from the 5-digit Zips folder used later.
    /// </summary>
    public void ALZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // Like the county group, this group has exactly one method per code and no numbered
        // splits.
        map.MapSource = "US\\Zips\\AL Zips.svg";
    }
    public void AKZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\AK Zips.svg";
    }
    public void ARZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\AR Zips.svg";
    }
    public void AZZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\AZ Zips.svg";
    }
    public void CAZips(DravoTec.WinForms.Chart chart) 
    {
        // CAZips loads one file for CA here. The Grouped and Ungrouped 5-digit sets spread CA over
        // seven files instead.
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\CA Zips.svg";
    }
    public void COZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\CO Zips.svg";
    }
    public void CTZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\CT Zips.svg";
    }
    public void DEZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\DE Zips.svg";
    }
    public void FLZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\FL Zips.svg";
    }
    public void GAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\GA Zips.svg";
    }
    public void HIZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\HI Zips.svg";
    }
    public void IAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\IA Zips.svg";
    }
    public void IDZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // Only the folder and the word before .svg change between a code's county entry and its
        // Zips entry. IDCounties and IDZips share the US root and the ID code.
        map.MapSource = "US\\Zips\\ID Zips.svg";
    }
    public void ILZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\IL Zips.svg";
    }
    public void INZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\IN Zips.svg";
    }
    public void KSZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\KS Zips.svg";
    }
    public void KYZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\KY Zips.svg";
    }
    public void LAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\LA Zips.svg";
    }
    public void MAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // MAZips is a single file, while the 5-digit groups split MA into two files suffixed 01
        // and 02.
        map.MapSource = "US\\Zips\\MA Zips.svg";
    }
    public void MDZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MD Zips.svg";
    }
    public void MEZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\ME Zips.svg";
    }
    public void MIZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MI Zips.svg";
    }
    public void MNZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MN Zips.svg";
    }
    public void MOZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MO Zips.svg";
    }
    public void MSZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MS Zips.svg";
    }
    public void MTZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\MT Zips.svg";
    }
    public void NCZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NC Zips.svg";
    }
    public void NDZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\ND Zips.svg";
    }
    public void NEZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NE Zips.svg";
    }
    public void NHZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NH Zips.svg";
    }
    public void NJZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NJ Zips.svg";
    }
    public void NMZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NM Zips.svg";
    }
    public void NVZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\NV Zips.svg";
    }
    public void NYZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // NYZips loads US\Zips\NY Zips.svg as one file. The 5-digit groups split NY into five
        // files suffixed 10 to 14.
        map.MapSource = "US\\Zips\\NY Zips.svg";
    }
    public void OHZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\OH Zips.svg";
    }
    public void OKZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\OK Zips.svg";
    }
    public void ORZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\OR Zips.svg";
    }
    public void PAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\PA Zips.svg";
    }
    public void RIZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\RI Zips.svg";
    }
    public void SCZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\SC Zips.svg";
    }
    public void SDZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\SD Zips.svg";
    }
    public void TNZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\TN Zips.svg";
    }
    public void TXZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // If the Map extension is missing, the failure comes from the cast-through-null on the
        // next line, not from a problem with the path.
        map.MapSource = "US\\Zips\\TX Zips.svg";
    }
    public void UTZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\UT Zips.svg";
    }
    public void VAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\VA Zips.svg";
    }
    public void VTZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\VT Zips.svg";
    }
    public void WAZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\WA Zips.svg";
    }
    public void WIZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\WI Zips.svg";
    }
    public void WVZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\Zips\\WV Zips.svg";
    }
    public void WYZips(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // This is the last plain Zips entry; the group holds fifty methods in the same form as the
        // counties.
        map.MapSource = "US\\Zips\\WY Zips.svg";
    }
    /// <summary>
    /// The grouped 5-digit set starts here. The method name is the code plus Zips5G, and the path
    /// is US\5-digit Zips\Grouped\, then the code, a hyphen, and 5 Digit Grouped.svg. For example,
    /// ALZips5G gives US\5-digit Zips\Grouped\AL-5 Digit Grouped.svg. The G in the name matches the
    /// Grouped folder and file word.
    /// </summary>
    public void ALZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The folder is spelled 5-digit in lower case with a hyphen, while the file name uses 5
        // Digit with a capital letter and a space. Both spellings are copied exactly, so a new
        // entry must repeat them character for character.
        map.MapSource = "US\\5-digit Zips\\Grouped\\AL-5 Digit Grouped.svg";
    }
    public void AKZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\AK-5 Digit Grouped.svg";
    }
    public void ARZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\AR-5 Digit Grouped.svg";
    }
    /// <summary>
    /// In this group a hyphen joins the code to the rest of the file name, whereas the county and
    /// plain Zips groups use a space. AZ-5 Digit Grouped.svg and AZ Zips.svg follow different
    /// separators.
    /// </summary>
    public void AZZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\AZ-5 Digit Grouped.svg";
    }
    /// <summary>
    /// CA is split into seven grouped files, suffixed 90 to 96. In the method name the suffix comes
    /// after 5G (CAZips5G90). In the file name it sits right after the code with no separator
    /// (CA90-5 Digit Grouped.svg). The suffix is therefore in a different place in each.
    /// </summary>
    public void CAZips5G90(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\5-digit Zips\Grouped\CA90-5 Digit Grouped.svg. The suffix is text
        // in both the identifier and the literal; nothing parses it as a number.
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA90-5 Digit Grouped.svg";
    }
    public void CAZips5G91(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA91-5 Digit Grouped.svg";
    }
    public void CAZips5G92(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA92-5 Digit Grouped.svg";
    }
    public void CAZips5G93(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA93-5 Digit Grouped.svg";
    }
    public void CAZips5G94(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA94-5 Digit Grouped.svg";
    }
    public void CAZips5G95(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA95-5 Digit Grouped.svg";
    }
    /// <summary>
    /// CA96 closes the CA run: seven consecutive suffixes, 90 through 96, one method each. No plain
    /// CAZips5G method exists in this group, so a caller has to choose one of the seven.
    /// </summary>
    public void CAZips5G96(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CA96-5 Digit Grouped.svg";
    }
    public void COZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CO-5 Digit Grouped.svg";
    }
    public void CTZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\CT-5 Digit Grouped.svg";
    }
    public void DEZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\DE-5 Digit Grouped.svg";
    }
    public void FLZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\FL-5 Digit Grouped.svg";
    }
    public void GAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\GA-5 Digit Grouped.svg";
    }
    public void HIZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\HI-5 Digit Grouped.svg";
    }
    public void IAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\IA-5 Digit Grouped.svg";
    }
    public void IDZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\ID-5 Digit Grouped.svg";
    }
    public void ILZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\IL-5 Digit Grouped.svg";
    }
    public void INZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\IN-5 Digit Grouped.svg";
    }
    public void KSZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\KS-5 Digit Grouped.svg";
    }
    public void KYZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\KY-5 Digit Grouped.svg";
    }
    public void LAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\LA-5 Digit Grouped.svg";
    }
    /// <summary>
    /// MA is split into two files, suffixed 01 and 02. The leading zero is kept in both the method
    /// name and the path, because both are plain text. Writing MA1 in the literal would name a
    /// different file.
    /// </summary>
    public void MAZips5G01(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MA01-5 Digit Grouped.svg";
    }
    public void MAZips5G02(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\5-digit Zips\Grouped\MA02-5 Digit Grouped.svg, the second and
        // last MA part.
        map.MapSource = "US\\5-digit Zips\\Grouped\\MA02-5 Digit Grouped.svg";
    }
    public void MDZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MD-5 Digit Grouped.svg";
    }
    public void MEZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\ME-5 Digit Grouped.svg";
    }
    public void MIZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MI-5 Digit Grouped.svg";
    }
    public void MNZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MN-5 Digit Grouped.svg";
    }
    public void MOZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MO-5 Digit Grouped.svg";
    }
    public void MSZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MS-5 Digit Grouped.svg";
    }
    public void MTZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\MT-5 Digit Grouped.svg";
    }
    public void NCZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NC-5 Digit Grouped.svg";
    }
    public void NDZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\ND-5 Digit Grouped.svg";
    }
    public void NEZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NE-5 Digit Grouped.svg";
    }
    public void NHZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NH-5 Digit Grouped.svg";
    }
    public void NJZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NJ-5 Digit Grouped.svg";
    }
    public void NMZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NM-5 Digit Grouped.svg";
    }
    public void NVZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NV-5 Digit Grouped.svg";
    }
    /// <summary>
    /// NY is split into five grouped files, suffixed 10 to 14. They follow the same placement as
    /// CA: after 5G in the method name, and right after the code in the file name.
    /// </summary>
    public void NYZips5G10(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NY10-5 Digit Grouped.svg";
    }
    public void NYZips5G11(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NY11-5 Digit Grouped.svg";
    }
    public void NYZips5G12(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NY12-5 Digit Grouped.svg";
    }
    public void NYZips5G13(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\NY13-5 Digit Grouped.svg";
    }
    public void NYZips5G14(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // NY14 closes the NY run of five. Like CA and MA, NY has no unsuffixed grouped entry.
        map.MapSource = "US\\5-digit Zips\\Grouped\\NY14-5 Digit Grouped.svg";
    }
    public void OHZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\OH-5 Digit Grouped.svg";
    }
    public void OKZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\OK-5 Digit Grouped.svg";
    }
    public void ORZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\OR-5 Digit Grouped.svg";
    }
    public void PAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\PA-5 Digit Grouped.svg";
    }
    public void RIZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\RI-5 Digit Grouped.svg";
    }
    public void SCZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\SC-5 Digit Grouped.svg";
    }
    public void SDZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\SD-5 Digit Grouped.svg";
    }
    public void TNZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\TN-5 Digit Grouped.svg";
    }
    public void TXZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // TX has a single grouped file, US\5-digit Zips\Grouped\TX-5 Digit Grouped.svg. Only CA,
        // MA and NY carry suffixes in this group.
        map.MapSource = "US\\5-digit Zips\\Grouped\\TX-5 Digit Grouped.svg";
    }
    public void UTZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\UT-5 Digit Grouped.svg";
    }
    public void VAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\VA-5 Digit Grouped.svg";
    }
    public void VTZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\VT-5 Digit Grouped.svg";
    }
    public void WAZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\WA-5 Digit Grouped.svg";
    }
    public void WIZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\WI-5 Digit Grouped.svg";
    }
    public void WVZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\WV-5 Digit Grouped.svg";
    }
    /// <summary>
    /// This is the last grouped entry. The group holds 61 methods: 47 unsplit codes plus 7 CA
    /// parts, 2 MA parts and 5 NY parts.
    /// </summary>
    public void WYZips5G(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Grouped\\WY-5 Digit Grouped.svg";
    }
    /// <summary>
    /// A Region folder sits beside Grouped and Ungrouped. It holds one file each for CA, MA and NY,
    /// the same three codes split into parts in the other two folders. Here the method name puts
    /// Region before the 5 (CAZipsRegion5).
    /// </summary>
    public void CAZipsRegion5(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\5-digit Zips\Region\CA-5 Digit Region.svg. The word Region
        // appears in the folder and again in the file name, both singular.
        map.MapSource = "US\\5-digit Zips\\Region\\CA-5 Digit Region.svg";
    }
    public void MAZipsRegion5(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // MA gets a single Region file, MA-5 Digit Region.svg. It carries no 01 or 02 suffix.
        map.MapSource = "US\\5-digit Zips\\Region\\MA-5 Digit Region.svg";
    }
    public void NYZipsRegion5(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is US\5-digit Zips\Region\NY-5 Digit Region.svg. No Region entries
        // exist for the other codes.
        map.MapSource = "US\\5-digit Zips\\Region\\NY-5 Digit Region.svg";
    }
    /// <summary>
    /// The ungrouped 5-digit set starts here and mirrors the grouped set entry for entry. The U in
    /// the name replaces G, and Ungrouped replaces Grouped in both the folder and the file name.
    /// For example, ALZips5U gives US\5-digit Zips\Ungrouped\AL-5 Digit Ungrouped.svg.
    /// </summary>
    public void ALZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The Grouped and Ungrouped literals for the same code differ only in those two words.
        // Changing one without the other makes a pair point at different folders.
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\AL-5 Digit Ungrouped.svg";
    }
    public void AKZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\AK-5 Digit Ungrouped.svg";
    }
    public void ARZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\AR-5 Digit Ungrouped.svg";
    }
    public void AZZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\AZ-5 Digit Ungrouped.svg";
    }
    /// <summary>
    /// CA is again split into seven parts, 90 to 96, with the suffix placed as in the grouped set.
    /// For example, CAZips5U90 gives US\5-digit Zips\Ungrouped\CA90-5 Digit Ungrouped.svg.
    /// </summary>
    public void CAZips5U90(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA90-5 Digit Ungrouped.svg";
    }
    public void CAZips5U91(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA91-5 Digit Ungrouped.svg";
    }
    public void CAZips5U92(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA92-5 Digit Ungrouped.svg";
    }
    public void CAZips5U93(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA93-5 Digit Ungrouped.svg";
    }
    public void CAZips5U94(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA94-5 Digit Ungrouped.svg";
    }
    public void CAZips5U95(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA95-5 Digit Ungrouped.svg";
    }
    public void CAZips5U96(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // CA96 closes the ungrouped CA run. The seven suffixes match the grouped run exactly.
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CA96-5 Digit Ungrouped.svg";
    }
    public void COZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CO-5 Digit Ungrouped.svg";
    }
    public void CTZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\CT-5 Digit Ungrouped.svg";
    }
    public void DEZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\DE-5 Digit Ungrouped.svg";
    }
    public void FLZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\FL-5 Digit Ungrouped.svg";
    }
    public void GAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\GA-5 Digit Ungrouped.svg";
    }
    public void HIZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\HI-5 Digit Ungrouped.svg";
    }
    public void IAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\IA-5 Digit Ungrouped.svg";
    }
    public void IDZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\ID-5 Digit Ungrouped.svg";
    }
    public void ILZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\IL-5 Digit Ungrouped.svg";
    }
    public void INZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\IN-5 Digit Ungrouped.svg";
    }
    public void KSZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\KS-5 Digit Ungrouped.svg";
    }
    public void KYZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\KY-5 Digit Ungrouped.svg";
    }
    public void LAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\LA-5 Digit Ungrouped.svg";
    }
    /// <summary>
    /// The MA parts keep their leading zero here too. MAZips5U01 gives US\5-digit
    /// Zips\Ungrouped\MA01-5 Digit Ungrouped.svg.
    /// </summary>
    public void MAZips5U01(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MA01-5 Digit Ungrouped.svg";
    }
    public void MAZips5U02(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MA02-5 Digit Ungrouped.svg";
    }
    public void MDZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MD-5 Digit Ungrouped.svg";
    }
    public void MEZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\ME-5 Digit Ungrouped.svg";
    }
    public void MIZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MI-5 Digit Ungrouped.svg";
    }
    public void MNZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MN-5 Digit Ungrouped.svg";
    }
    public void MOZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MO-5 Digit Ungrouped.svg";
    }
    public void MSZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MS-5 Digit Ungrouped.svg";
    }
    public void MTZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\MT-5 Digit Ungrouped.svg";
    }
    public void NCZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NC-5 Digit Ungrouped.svg";
    }
    public void NDZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\ND-5 Digit Ungrouped.svg";
    }
    public void NEZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NE-5 Digit Ungrouped.svg";
    }
    public void NHZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NH-5 Digit Ungrouped.svg";
    }
    public void NJZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NJ-5 Digit Ungrouped.svg";
    }
    public void NMZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NM-5 Digit Ungrouped.svg";
    }
    public void NVZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NV-5 Digit Ungrouped.svg";
    }
    /// <summary>
    /// The NY parts 10 to 14 repeat the grouped layout with Ungrouped in place of Grouped.
    /// </summary>
    public void NYZips5U10(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NY10-5 Digit Ungrouped.svg";
    }
    public void NYZips5U11(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NY11-5 Digit Ungrouped.svg";
    }
    public void NYZips5U12(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NY12-5 Digit Ungrouped.svg";
    }
    public void NYZips5U13(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NY13-5 Digit Ungrouped.svg";
    }
    public void NYZips5U14(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // NY14 closes the ungrouped NY run of five.
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\NY14-5 Digit Ungrouped.svg";
    }
    public void OHZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\OH-5 Digit Ungrouped.svg";
    }
    public void OKZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\OK-5 Digit Ungrouped.svg";
    }
    public void ORZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\OR-5 Digit Ungrouped.svg";
    }
    public void PAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\PA-5 Digit Ungrouped.svg";
    }
    public void RIZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\RI-5 Digit Ungrouped.svg";
    }
    public void SCZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\SC-5 Digit Ungrouped.svg";
    }
    public void SDZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\SD-5 Digit Ungrouped.svg";
    }
    public void TNZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\TN-5 Digit Ungrouped.svg";
    }
    public void TXZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The TX literal here differs from TXZips5G only in Ungrouped versus Grouped. That is the
        // pattern every unsplit code follows.
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\TX-5 Digit Ungrouped.svg";
    }
    public void UTZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\UT-5 Digit Ungrouped.svg";
    }
    public void VAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\VA-5 Digit Ungrouped.svg";
    }
    public void VTZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\VT-5 Digit Ungrouped.svg";
    }
    public void WAZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\WA-5 Digit Ungrouped.svg";
    }
    public void WIZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\WI-5 Digit Ungrouped.svg";
    }
    public void WVZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\WV-5 Digit Ungrouped.svg";
    }
    /// <summary>
    /// This is the last ungrouped entry. Like the grouped set, this group has 61 methods.
    /// </summary>
    public void WYZips5U(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "US\\5-digit Zips\\Ungrouped\\WY-5 Digit Ungrouped.svg";
    }
    /// <summary>
    /// The world presets start here. Their files sit directly in a World folder, with no nested
    /// subfolder and no hyphens. At run time this one is World\WorldCountries.svg.
    /// </summary>
    public void WorldCountriesWorldMap(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "World\\WorldCountries.svg";
    }
    /// <summary>
    /// ContinentalOutline.svg and ContinentalOutlineFull.svg are two separate files. Picking one
    /// never loads the other.
    /// </summary>
    public void ContinentalOutlineWorldMap(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "World\\ContinentalOutline.svg";
    }
    /// <summary>
    /// This is the last World entry; the World folder is used by three methods in all.
    /// </summary>
    public void ContinentalOutlineFullWorldMap(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "World\\ContinentalOutlineFull.svg";
    }
    /// <summary>
    /// The Regions folder starts here. Single-word files such as Africa.svg sit beside hyphenated
    /// ones such as Africa-Regions-Countries.svg. The method name drops the hyphens:
    /// AfricaRegionsCountries maps to Regions\Africa-Regions-Countries.svg.
    /// </summary>
    public void Africa(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Africa.svg";
    }
    /// <summary>
    /// Africa and AfricaRegionsCountries load different files. Setting one replaces whatever
    /// MapSource value the other assigned earlier on the same extension.
    /// </summary>
    public void AfricaRegionsCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Africa-Regions-Countries.svg";
    }
    public void AmericasRegionsCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // The Americas pair follows the Africa pattern, except that the -Regions-Countries method
        // comes before the single-word one.
        map.MapSource = "Regions\\Americas-Regions-Countries.svg";
    }
    public void Americas(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Americas.svg";
    }
    public void AsiaRegionsCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Asia-Regions-Countries.svg";
    }
    public void Asia(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Asia.svg";
    }
    /// <summary>
    /// AustraliaStates maps to Regions\Australia-States.svg, the only Regions file here that ends
    /// in -States rather than -Countries.
    /// </summary>
    public void AustraliaStates(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Australia-States.svg";
    }
    public void CentralAmericaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\CentralAmerica-Countries.svg";
    }
    /// <summary>
    /// The file name runs the words together, with a lower-case and in the middle:
    /// CentralAmericaandCaribbean-Countries.svg. The method name keeps that exact casing. A
    /// corrected spelling in the literal would name a different file.
    /// </summary>
    public void CentralAmericaandCaribbeanCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\CentralAmericaandCaribbean-Countries.svg";
    }
    public void CentralAsiaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\CentralAsia-Countries.svg";
    }
    /// <summary>
    /// At run time this is Regions\ChinaRegion-Countries.svg. The word Region is joined to China
    /// without a hyphen, and only one hyphen appears before Countries.
    /// </summary>
    public void ChinaRegionCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\ChinaRegion-Countries.svg";
    }
    public void EasternAfricaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\EasternAfrica-Countries.svg";
    }
    public void EasternEuropeCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\EasternEurope-Countries.svg";
    }
    public void EuropeRegionsCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Europe-Regions-Countries.svg";
    }
    public void Europe(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Europe.svg";
    }
    /// <summary>
    /// The Reduced variant adds a second hyphenated suffix, giving
    /// Regions\NorthAmerica-Countries-Reduced.svg. The method name moves Reduced to the end without
    /// hyphens.
    /// </summary>
    public void NorthAmericaCountriesReduced(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\NorthAmerica-Countries-Reduced.svg";
    }
    public void NorthAmericaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\NorthAmerica-Countries.svg";
    }
    /// <summary>
    /// Oceania maps to the single-word file Regions\Oceania.svg.
    /// </summary>
    public void Oceania(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\Oceania.svg";
    }
    public void SouthAmericaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\SouthAmerica-Countries.svg";
    }
    /// <summary>
    /// SouthEastAsia keeps a capital E in both the method name and the file name,
    /// Regions\SouthEastAsia-Countries.svg.
    /// </summary>
    public void SouthEastAsiaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\SouthEastAsia-Countries.svg";
    }
    public void SouthernAfricaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\SouthernAfrica-Countries.svg";
    }
    public void WesternAfricaCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        map.MapSource = "Regions\\WesternAfrica-Countries.svg";
    }
    public void WesternEuropeCountries(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // This is the last Regions entry; every hyphenated Regions file here ends in -Countries
        // except Australia-States.
        map.MapSource = "Regions\\WesternEurope-Countries.svg";
    }
    /// <summary>
    /// This is the one preset outside the US, World and Regions folders. It reads from a fourth
    /// top-level folder whose name contains a space.
    /// </summary>
    public void AirplaneCustomMap(DravoTec.WinForms.Chart chart) 
    {
        Map map = (Map)chart.Extensions.Find(typeof(Map));
        // At run time this is Custom Maps\Airplane.svg. As in every other method, the string is
        // assigned as it stands, and any trouble with the file surfaces only from the MapSource
        // setter or later.
        map.MapSource = "Custom Maps\\Airplane.svg";
    }
}
