using Xunit;
using ZENREVEX.Application.Views;

namespace Backend.Tests.Views
{
    public class CameraResolutionTests
    {
        // The camera screen reads a resolution before one is chosen: it must set no capture size.
        [Fact]
        public void UnchosenResolutionIsNone()
        {
            var res = default(AvailRes);

            Assert.True(res.IsNone(res));
        }
    }
}
