/*
 * Offers a static trace hook whose body does nothing when it is called.
 */
using System.Diagnostics;

namespace DravoTec.WinForms 
{
    internal static class Tracer {
    	private const string ProductName = "DravoTec ";

        /// <summary>
        /// Call sites, including their argument evaluation, compile away unless SERVER is defined
        /// there.
        /// </summary>
        [Conditional("SERVER")]
        public static void Trace(object anorak, string path, params object[] args) {
        }
    }
}
