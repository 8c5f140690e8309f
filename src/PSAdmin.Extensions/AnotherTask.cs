namespace PSAdmin.Extensions
{
	using PSAdmin.Core.Domain;
	using PSAdmin.Core.Interfaces;

	/// <summary>
	/// Always reports enabled, so the host runs it at start-up, though Execute does nothing.
	/// </summary>
	public class AnotherTask : PluginBase, IStartUpTask
	{
		public bool IsEnabled
		{
			get
			{
				return true;
			}
		}

		public void Execute()
		{
		}
	}
}
