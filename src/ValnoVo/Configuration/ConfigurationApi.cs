/*
 * Defines the contract for a settings store, which loads from an object or a file path, saves,
 * reports unsaved changes and binds a dictionary of values onto a component, plus an enum naming
 * three kinds of object.
 */
namespace ValnoVo.Configuration
{
    using System.ComponentModel;
    using System.Management.Automation;
    using System.Collections.Generic;

    using ValnoVo;

    using SD = System.Diagnostics;

    using DravoTec.WinForms;
    using DravoTec.WinForms.Adornments;

    internal interface ISettingsStore
    {
        void Load(object source);
        void LoadFrom(string path);
        void Save();
        bool IsDirty();

        void Bind(IComponent component, System.Collections.IDictionary values);
    }

    internal enum ObjectType
    {
        Chart,
        Gauge,
        Map
    }
}
