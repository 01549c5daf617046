// Stand-in for Prism's Prism.Regions.IRegionManager: Prism is not served by the package registry.
// The program only declares a property of this type (TabControlViewModel.regionManager); no member is used.
namespace Prism.Regions
{
    public interface IRegionManager
    {
    }
}
