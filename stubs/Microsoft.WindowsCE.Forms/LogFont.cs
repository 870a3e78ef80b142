// Stands in for Microsoft.WindowsCE.Forms.LogFont, LogFontQuality and LogFontWeight of the
// .NET Compact Framework (Windows Mobile), with the members the mobile client (ValnoVo.MobileClient) calls.
namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The fields of a GDI LOGFONT that the client fills before it asks for a font.
    /// </summary>
    public class LogFont
    {
        /// <summary>Character height in pixels; negative values give the em height.</summary>
        public int Height;
        /// <summary>Angle of the text baseline in tenths of a degree.</summary>
        public int Escapement;
        /// <summary>Angle of each character in tenths of a degree.</summary>
        public int Orientation;
        public LogFontWeight Weight;
        public LogFontQuality Quality;
        public string FaceName;
    }

    public enum LogFontQuality
    {
        ClearType = 5
    }

    public enum LogFontWeight
    {
        Normal = 400,
        Bold = 700
    }
}
