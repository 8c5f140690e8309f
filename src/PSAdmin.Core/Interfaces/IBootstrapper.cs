/*
 * Sets up the StructureMap container that the site's services come from.
 */
namespace PSAdmin.Core.Interfaces
{
    public interface IBootstrapper
    {
        void BootstrapStructureMap();
    }
}
