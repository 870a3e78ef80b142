/*
 * The work each command does once every record is in: EndProcessing runs it on the pipeline
 * thread or on an STA thread of its own. Out-Chart builds, binds and outputs a chart, Out-Gauge a
 * gauge.
 */
namespace ValnoVo.Commands
{
	public abstract partial class BaseCommand
	{
		protected abstract void EndProcessingWork();
	}
}
