/*
 * The arguments of a command that belong to a chart extension (the map of Out-Map), taken out of
 * the command's argument list by ChartBinder.Bind(target, args). The command reads single values
 * from it (GetValue("MapSource")) and later binds all of them to the extension itself.
 */
namespace ValnoVo.Commands
{
	internal class AmbientBinding : NamedValueList
	{
		/// <summary>
		/// The value given for the argument name (case ignored), or null when it was not given.
		/// </summary>
		public object GetValue(string name)
		{
			return this[name];
		}
	}
}
