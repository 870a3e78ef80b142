using System;


namespace ValnoVo.Data
{
    //
    // Flags describing the purpose of the current IPersistWrapper.
    //
    [Flags]
    public enum PersWrapperFlags
    {
        /// <summary>
        /// Each member is a distinct bit, so a wrapper can carry several purposes at once, e.g.
        /// Data | Xml is 0x44.
        /// </summary>
        None                = 0x0000,
        Runtime             = 0x0001,
        DataHidden          = 0x0002,
        Data                = 0x0004,
        DataEncryptAll      = 0x0008,
        Personalization     = 0x0010,
        Server              = 0x0020,
        Xml                 = 0x0040
    }

    [Flags]
    public enum SecureFlags
    {
        /// <summary>
        /// None is zero, so an unset SecureFlags field means neither EncryptAll nor NoConfidential.
        /// </summary>
        None             = 0x0000,
        EncryptAll       = 0x0001,
        NoConfidential   = 0x0002
    }
    
    /// <summary>
    /// This interface provides the unified functionality of serializing data between spread form
    /// to runtime internal form.
    /// 
    /// For API convenience, IPersistWrapper is included to simplify the API.
    /// Almost all the APIs are versions of Serialize and overloaded for all kinds of possible types.
    /// 
    /// The Regular Serialize sets runtime object to/from HTML form elements, which is the simple 
    /// form where each object has only one value. It's equivalent to an Xml element with text only.
    /// Need this form to work with attributes.
    /// RegularSerialize can only handle simple types and doesn't require OpenElement.
    /// </summary>
    public interface IPersistWrapper
    {
        #region Common Serialize
        // Regular serialization.
        void Serialize(string name, ref int n,    int nDefault);
        /// <summary>
        /// Each overload takes the value by ref so one call both writes it when saving and fills it
        /// when loading; the default lets a writer skip values equal to it and a reader restore it
        /// when the name is absent.
        /// </summary>
        void Serialize(string name, ref double d,  double dDefault);
        void Serialize(string name, ref bool b,    bool bDefault);
        void Serialize(string name, ref short n, short nDefault);
        void Serialize(string name, ref long n, long nDefault);

        // Regular serialization.
        object Serialize(string name, Enum value, Enum defaultValue);

        // Regular serialization.
        void Serialize(string name, ref string s);
        #endregion

        /// <summary>
        /// Kept separate from Serialize(string, ref string) so the string can be routed through the
        /// SecureText property instead of being stored as given.
        /// </summary>
        void SerializeSecure(string name, ref string s);
        #region Serialization Enclosing With Elements
        //
        // Open & CloseElement is aila of HTML or XML element devided into two parts.
        // It's very heavy to use as a structural service in HTML because there are too many checking
        // but it's unavoisable.
        //

        /// <summary>
        /// Write the start tag of an element.
        /// If name is null/empty, a default name is written.
        /// In HTML, this should match OpenRuntimeElement
        /// </summary>
        /// <param name="name"></param>
        bool OpenElement(string name);

        
        /// <summary>
        /// Write the end tag of an element.
        /// </summary>
        void CloseElement();

        /// <summary>
        /// Provide complex object serialization and deserialization service.
        /// It's designed for utilities to allow object to serialize them from / to 
        /// persistent storage.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        /// <param name="isList"></param>
        Object Serialize(string name, object obj, bool isList);
        #endregion


        #region ApplyDefaultSimpleTypesOnWrite

        void Serialize(string name, ref byte b, byte bDefault);
        #endregion
        #region Synchrnization
        /// <summary>
        /// StartSyncPackage and EndSyncPackage are meant to be called in pairs around a group of
        /// values.
        /// </summary>
        void StartSyncPackage();
        void EndSyncPackage();
        #endregion


        PersWrapperFlags Flags {get; set;}
        ISecureText SecureText {get; set;}
    }
    
    public interface IPersistWrapperEx : IPersistWrapper
    {
        #region Byte[] API: This API has different
        /// <summary>
        /// Serialize with a byte array.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        void Serialize(string name, ref byte[] data);
        #endregion
    }

    public interface IPersistableWrapper
    {
        /// <summary>
        /// The saving flag picks the direction, so one method body covers both writing to and
        /// reading from pers.
        /// </summary>
        void Serialize(bool saving, IPersistWrapper pers);
    }

    

    
    
    public interface ISecureText : IDisposable
    {
        /// <summary>
        /// Encrypt and Decrypt are a pair: text produced by one is the input of the other.
        /// </summary>
        string Encrypt(string plainText);
        string Decrypt(string encryptedText);

        SecureTextInfo TextInfo {get;}
        /// <summary>
        /// Errors and TextInfo are read after an operation to learn whether it failed and what to
        /// report, instead of relying on exceptions.
        /// </summary>
        bool Errors {get;}
        SecureFlags Flags {get;}
    }

    public enum WarningLevel
    {
        Low,
        Middle,
        High
    }
	
	/// <summary>
	/// A struct, so copies taken from TextInfo are independent; changing fields on a copy does not
	/// affect the source.
	/// </summary>
	public  struct SecureTextInfo
	{
		public string Warning;
		public string Error;
		public WarningLevel WarningLevel;
	}


    /// <summary>
    /// Prompting style.
    /// </summary>
    public enum ParameterPrompt
    {
        /// <summary>
        /// Always prompt; this is the default value.
        /// </summary>
        Always = 0,

        /// <summary>
        /// Prompt after first time.
        /// </summary>
        FirstTime,

        /// <summary>
        /// Don't prompt; taking selections read-only
        /// </summary>
        ReadOnly,

        /// <summary>
        /// Never prompt; the default selection will be used, even if it's null.
        /// </summary>
        Never,

        /// <summary>
        /// Optional prompt.
        /// </summary>
        Optional
    }

    /// <summary>
    /// Range-value type.
    /// </summary>
    public enum RangeStyle
    {
        /// <summary>
        /// NoRange is 0, so a default value means a single value rather than either end of a range.
        /// </summary>
        NoRange,
        RangeStart,
        RangeFinish
    }


    public enum ParameterSource
    {
        /// <summary>
        /// Default value.
        /// </summary>
        DefaultValue,

        /// <summary>
        /// Using personalized value.
        /// </summary>
        Personalized,

        /// <summary>
        /// Using gadget default selection.
        /// </summary>
        DefaultSelection,

        /// <summary>
        /// Specified by drill-down parameter.
        /// </summary>
        DrillDown,

        /// <summary>
        /// Data provided by user input.
        /// </summary>
        UserInput
    }
}
