/*
 * Whether the PowerShell runtime (System.Management.Automation) can be loaded in this process;
 * the designer offers the PowerShell data source only then.
 */
namespace ValnoVo.Commands
{
    using System;

    internal static class CommandSupport
    {
        private static int s_available = -1;

        internal static bool IsPowerShellAvailable()
        {
            if (s_available < 0)
            {
                Type type = null;
                try
                {
                    type = Type.GetType("System.Management.Automation.PSObject, System.Management.Automation", false);
                }
                catch
                {
                }
                s_available = type != null ? 1 : 0;
            }
            return s_available == 1;
        }
    }
}
