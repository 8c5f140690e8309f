namespace PSAdmin.Core.Domain
{
    /// <summary>
    /// Base of the plug-ins; a plug-in is named after its class unless it says otherwise.
    /// </summary>
    public abstract class PluginBase
    {
        public virtual string Name
        {
            get { return GetType().Name; }
        }
    }
}
