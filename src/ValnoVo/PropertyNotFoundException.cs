/*
 * Exception whose message is the Resources.RH_PropNotFound format string with the missing
 * property's name filled in.
 */
namespace ValnoVo
{
    using System;

    internal class PropertyNotFoundException : Exception
    {
        public PropertyNotFoundException(string propertyName) : base(string.Format(Resources.RH_PropNotFound, propertyName))
        {
        }
    }
}
