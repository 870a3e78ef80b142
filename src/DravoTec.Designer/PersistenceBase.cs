/*
 * Holds the settings shared by persistence readers and writers: flags, file contents and version
 * numbers, a culture and a create-object delegate. Each is exposed through a plain property with
 * no validation or side effects, so the properties can be set in any order. OpenElement and
 * CloseElement are hooks that do nothing here. A static helper maps a TypeCode to its CLR type for
 * derived classes.
 */
using System;
using System.Globalization;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
    /// <summary>
    /// Shared state and element hooks for persistence readers and writers. The Culture setter
    /// ignores assignments, so Culture always stays invariant.
    /// </summary>
    internal class PersistenceBase
    {
        protected const long DefaultLongValue = 0L;

        protected const byte TokenOne = 1;

        protected const byte TokenZero = 0;

        protected const byte MarkerZero = 0;

        protected const byte MarkerOne = 1;

        protected const byte MarkerTwo = 2;

        protected const byte MarkerThree = 3;

        protected const byte StateZero = 0;

        protected const byte StateOne = 1;

        protected const byte StateTwo = 2;

        protected const byte StateThree = 3;

        protected const byte StateFour = 4;

        protected const byte StateFive = 5;

        protected const byte LevelZero = 0;

        protected const byte LevelOne = 1;

        protected const byte LevelFour = 4;

        /// <summary>
        /// The setter replaces the whole value, so a caller adding one flag must combine it with
        /// the current Flags first.
        /// </summary>
        protected PersFlags flags;

        protected int fileContents;

        protected int fileVersion;

        /// <summary>
        /// The field is protected, so a derived class can still assign it directly even though the
        /// Culture setter does nothing.
        /// </summary>
        protected CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// This is null until assigned, and nothing in this class invokes it.
        /// </summary>
        protected EventHandler createObjectDelegate;

        public PersFlags Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        public int FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        public int FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                this.fileVersion = value;
            }
        }

        public CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
            }
        }

        public EventHandler CreateObjectDelegate
        {
            get
            {
                return this.createObjectDelegate;
            }
            set
            {
                this.createObjectDelegate = value;
            }
        }

        /// <summary>
        /// OpenElement ignores name and always returns true, so callers always proceed into the
        /// element. CloseElement has no state to undo.
        /// </summary>
        public bool OpenElement(string name)
        {
            return true;
        }

        public void CloseElement()
        {
        }

        /// <summary>
        /// Maps only the listed type codes to their types. Any other code, including String and
        /// Single, returns null.
        /// </summary>
        protected static Type GetTypeFromCode(TypeCode typeCode)
        {
            // For example, TypeCode.Int64 yields typeof(long), while TypeCode.UInt32 matches no
            // case and reaches the null return.
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return typeof(bool);

                case TypeCode.Int16:
                    return typeof(short);

                case TypeCode.Int32:
                    return typeof(int);

                case TypeCode.Double:
                    return typeof(double);

                case TypeCode.DateTime:
                    return typeof(DateTime);

                case TypeCode.Char:
                    return typeof(char);

                case TypeCode.Byte:
                    return typeof(byte);

                case TypeCode.Decimal:
                    return typeof(decimal);

                case TypeCode.Int64:
                    return typeof(long);
            }
            return null;
        }
    }
}
