using System.Threading.Tasks;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// The home page's view model against the shop stand-in: the banner slides (the phone shows no
    /// images, so the home job's test cannot see them).
    /// </summary>
    public class CatalogueTests
    {
        [Fact]
        public async Task HomeViewModelLoadsTheBannerSlidesFromTheShopsBannerBlock()
        {
            using var shop = new ShopServer();

            var vm = new MainPageViewModel();
            for (int i = 0; i < 100 && vm.ImageNodeInfo.Count < 2; i++)
                await Task.Delay(100);

            Assert.Equal(2, vm.ImageNodeInfo.Count);
            Assert.Equal(AppConfiguration.MediaAddress + "wysiwyg/banner/fresh-grocery.jpg", vm.ImageNodeInfo[0].Source);
            Assert.Equal(AppConfiguration.MediaAddress + "wysiwyg/banner/tea-week.jpg", vm.ImageNodeInfo[1].Source);
            Assert.Equal(new[] { 1, 2 }, new[] { vm.ImageNodeInfo[0].CurrentIndex, vm.ImageNodeInfo[1].CurrentIndex });
        }
    }
}
