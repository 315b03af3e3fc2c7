/*
 * Supplies the current Windows account's login name, with any domain prefix removed, so
 * "DOMAIN\name" becomes "name".
 */
using System;
using System.Security.Principal;

namespace Calvitro.Gamma.ControlCenter
{
    internal class UserDummy : IUser
    {
        private string m_loginName;

        public string LoginName
        {
            get { return m_loginName; }
        }

        public UserDummy()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            m_loginName = identity.Name;

            // Cutting after the last backslash also works for names without one, which stay
            // unchanged.
            int pos = identity.Name.LastIndexOf("\\");
            if (pos > -1)
                m_loginName = identity.Name.Substring(pos + 1);
        }
    }
}
