/*
 * Wraps an HttpSessionState with typed properties for two keys, "UserSessionId" and
 * "UserSessionCliente". Writes go straight into the wrapped session.
 */
using Modelos;
using System.Web;
using System.Web.SessionState;

namespace MelroNia.Custom
{
    public class SessionManager
    {
        private HttpSessionState _currentSession;

        public SessionManager(HttpSessionState session)
        {
            _currentSession = session;
        }

        private HttpSessionState CurrentSession
        {
            get
            {
                return _currentSession;
            }
        }

        public string UserSessionId
        {
            get
            {
                // A missing key yields null, so the getter returns null instead of throwing; a
                // value of another type would fail the cast.
                return (string)CurrentSession["UserSessionId"];
            }
            set
            {
                CurrentSession["UserSessionId"] = value;
            }
        }

        public Cliente UserSessionCliente
        {
            get
            {
                return (Cliente)CurrentSession["UserSessionCliente"];
            }
            set
            {
                CurrentSession["UserSessionCliente"] = value;
            }
        }
    }
}
