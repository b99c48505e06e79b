/*
 * Base for pages that need typed session access. At PreInit it wraps the request's session in a
 * SessionManager, which derived pages reach through the protected SessionManager property.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace MelroNia.Custom
{
    public abstract class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Set anew at each PreInit, so it always wraps the current request's session.
        /// </summary>
        public SessionManager _sessionManager;

        protected SessionManager SessionManager
        {
            get
            {
                return _sessionManager;
            }
            set { _sessionManager = value; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // PreInit comes before Init and Load, so the manager is ready before the handlers of
            // derived pages run.
            _sessionManager = new SessionManager(Session);

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The context session is null when session state is off, so the new-session check is
            // skipped.
            if (System.Web.HttpContext.Current.Session != null)
            {
                if (Session.IsNewSession)
                {
                    try
                    {
                        string cookieHeader = Request.Headers["Cookie"];
                        if ((null != cookieHeader) && (cookieHeader.IndexOf("ASP.NET_SessionId") >= 0))
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        Response.Write(ex.Message);
                    }
                }
            }
        }

    }
}
