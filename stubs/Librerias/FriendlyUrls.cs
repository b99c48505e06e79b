// Stand-in for Microsoft.AspNet.FriendlyUrls (not served here): only WebFormsFriendlyUrlResolver.IsMobileView, which
// MelroNia/ViewSwitcher.ascx calls. A request is in the mobile view when its browser is a mobile device.
using System.Web;

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public class WebFormsFriendlyUrlResolver
    {
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            return httpContext.Request.Browser != null && httpContext.Request.Browser.IsMobileDevice;
        }
    }
}
