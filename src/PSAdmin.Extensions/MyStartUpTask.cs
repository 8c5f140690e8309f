namespace PSAdmin.Extensions
{
	using System.Diagnostics;

	using PSAdmin.Core.Domain;
	using PSAdmin.Core.Interfaces;

	public class MyStartUpTask : PluginBase, IStartUpTask
	{
		/// <summary>
		/// This overrides the name PluginBase gives, and Execute prints it.
		/// </summary>
		public override string Name
		{
			get
			{
				return "My Start Up Task Plugin";
			}
		}

		public bool IsEnabled
		{
			get
			{
				return true;
			}
		}

		public void Execute()
		{
			// Debug.WriteLine is dropped from builds without DEBUG, so release builds print
			// nothing.
			Debug.WriteLine(this.Name + " initialized");
		}
	}
}
