using System;

using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Describes presenter data as a '|'-separated key. BuildKey writes five fields: group, drill
    /// type name, identifier, drill values, action.
    /// </summary>
    internal class PersistKey
    {
        public const string KeyFormat = "{0}|{1}|{2}|{3}|{4}";

        public string Group;
        public string Location;
        public string Identifier;
        public string Name;
        public PresenterActions Action;
        
        public System.IO.Stream InputStream;
        public object Payload;
        public StorageMode Mode;
        public System.IO.Stream OutputStream;

        public PersistKey()
        {
            InputStream = null;
            Payload = null;
            Mode = StorageMode.None;
            OutputStream = null;
        }

        /// <summary>
        /// Parsing depends on field count. 1 field: identifier derived from the template, location
        /// is the whole text. 2 fields: identifier and location. 3 or more: the five-field layout.
        /// </summary>
        private PersistKey(string tableName)
        {
            // A null name gives a key with all fields unset.
            if (tableName == null)
                return;

            // Drill values that contain '|' shift later fields, so the action field would hold the
            // wrong text.
            var instanceGuidAndDrillTable = tableName.Split('|');

            switch (instanceGuidAndDrillTable.Length)
            {
                case 1:
                    this.Identifier = BaseInfo.GetTypeFromTemplate(tableName, null);
                    this.Location = tableName;
                    break;
                case 2:
                    this.Identifier = instanceGuidAndDrillTable[0];
                    this.Location = instanceGuidAndDrillTable[1];
                    break;
                // Exactly 3 or 4 fields throw IndexOutOfRangeException; an unknown action name
                // makes Enum.Parse throw.
                default:
                    this.Group = instanceGuidAndDrillTable[0];
                    this.Name = instanceGuidAndDrillTable[1];
                    this.Identifier = instanceGuidAndDrillTable[2];
                    this.Location = instanceGuidAndDrillTable[3];
                    this.Action = (PresenterActions)Enum.Parse(typeof(PresenterActions), instanceGuidAndDrillTable[4]);
                    break;
            }
        }

        public static PersistKey Parse(string tableName)
        {
            return new PersistKey(tableName);
        }

        public static string BuildKey(GlobalInfo global, BaseInfo info, string drillValues, PresenterActions nPresenterAction)
        {
            string drillType, identifier;
            if (info != null)
            {
                drillType = info.Name;
                identifier = info.Identifier;
            }
            else
            {
                drillType = string.Empty;
                identifier = "File";
            }
            // Example: group "G", name "Sales", identifier "42", drill values "2010", action
            // stored by name, gives "G|Sales|42|2010|" followed by the action name; Parse reads it
            // back into Group, Name, Identifier, Location and Action.
            return string.Format(KeyFormat, global.Group, drillType, identifier, drillValues, nPresenterAction);
        }

    }

}
