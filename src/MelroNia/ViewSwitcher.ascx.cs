/*
 * Lets a user switch between mobile and desktop rendering. It detects the current view, hides
 * itself when the FriendlyUrls switch route is not registered, and otherwise builds a link to the
 * opposite view.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls.Resolvers;

namespace MelroNia
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var isMobilePage = WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));
            CurrentView = isMobilePage ? "Mobile" : "Desktop";
            AlternateView = isMobilePage ? "Desktop" : "Mobile";

            const string switchViewRouteName = "AspNet.FriendlyUrls.SwitchView";
            var switchViewRoute = RouteTable.Routes[switchViewRouteName];
            if (switchViewRoute == null)
            {
                // Without the route there is no URL to build, so the control is hidden.
                Visible = false;
                return;
            }

            var switchUrl = GetRouteUrl(switchViewRouteName, new {view = AlternateView, forceCanonical = true });
            // The encoded raw URL brings the user back afterwards; for example, "/Home?a=1"
            // becomes "%2fHome%3fa%3d1".
            switchUrl += "?ReturnUrl=" + System.Web.HttpUtility.UrlEncode(Request.RawUrl);
            SwitchUrl = switchUrl;
        }
    }
}
