/*
 * Enums for a style's border-effect context and its rendering speed level, each using zero for
 * NotDefined.
 */
namespace DravoTec.Designer.Gauge.StylePerformances
{
    public enum StylePerformanceContextType
    {
        NotDefined = 0,
        SimpleBorder = 1,
        BorderWithGlare = 2,
        BorderWithInsideEffects = 3,
        BorderWithGlareAndInsideEffects = 4,
    }

    public enum StylePerformanceType
    {
        NotDefined = 0,
        Normal = 1,
        Fast = 2,
        Faster = 3,
    }
}
