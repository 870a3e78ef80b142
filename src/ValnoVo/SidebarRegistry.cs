/*
 * Tracks sidebar presenters in one list shared by registration, lookups and IPC callbacks.
 * Register sets each presenter's restoreGroup flag, which Unregister needs before it removes that
 * presenter. An IPC string either asks for the group names or carries a presenter spec, which goes
 * to the first matching presenter.
 */
using System.Collections.Generic;
using System.Text;
using ValnoVo.IPC;

namespace ValnoVo
{
    /// <summary>
    /// Keeps at most one presenter per group name, compared case-insensitively, and answers IPC
    /// requests sent to the "ValnoVo.SidebarPresenter" service.
    /// </summary>
    internal class SidebarRegistry : IIpcHandler
    {
        public SidebarRegistry()
        {
            m_registeredSidebars = new List<SidebarPresenter>();
            // The list is created before the service is registered, because callbacks iterate it.
            IpcChannel.RegisterService(this, "ValnoVo.SidebarPresenter");
        }

        /// <summary>
        /// Returns the first index whose group matches ignoring case, or -1 when none does.
        /// </summary>
        public int IndexOfGroup(string groupName)
        {
            for (int i = 0; i < m_registeredSidebars.Count; i++)
            {
                string cursidebargroupname;
                cursidebargroupname = m_registeredSidebars[i].globalInfo.Group;
                if (string.Compare(groupName, cursidebargroupname, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Register(SidebarPresenter presenter)
        {
            lock (this)
            {
                int index;
                // The lookup compares the presenter's group against each presenter's group, so a
                // later registration with the same group replaces the earlier entry.
                index = IndexOfGroup(presenter.globalInfo.Group);
                if (index != -1)
                {
                    m_registeredSidebars[index] = presenter;
                }
                else
                {
                    m_registeredSidebars.Add(presenter);
                }
                // Marks the presenter as registered; without this flag, Unregister returns at
                // once.
                presenter.restoreGroup = true;

            }
        }

        public void Unregister(SidebarPresenter presenter)
        {
            // Returns at once for a presenter never registered or already removed; the flag is
            // cleared first, so a repeated call does nothing.
            if (!presenter.restoreGroup) return;

            presenter.restoreGroup = false;

            lock (this)
            {
                int index;
                // Searches by presenter rather than by group, so removal happens only if this
                // presenter is still in the list.
                index = m_registeredSidebars.IndexOf(presenter);
                if (index != -1)
                {
                    m_registeredSidebars.RemoveAt(index);
                }
            }
        }

        public List<SidebarPresenter> GetPresenters()
        {
            // Returns the live list itself, so callers see later registrations and removals.
            return m_registeredSidebars;
        }


        string IIpcHandler.OnCallback(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            // The literal "*gadgets", in any letter case, asks for the group names with no prefix.
            if (string.Compare(str, "*gadgets", true) == 0)
            {
                //query for sidebar names
                return GetSidebarNames(null);
            }

            PresenterSpec startupInfo;
            startupInfo = PresenterSpec.Parse(str);
            foreach (SidebarPresenter presenter in m_registeredSidebars)
            {
                if (presenter.IsDisabled) continue;
                string presentergroupname;
                presentergroupname = presenter.globalInfo.Group;
                // Goes to the first enabled presenter whose group matches the spec's, ignoring
                // case, or is empty; with groups "" then "B", a spec for "B" reaches the first
                // presenter.
                if (string.Compare(presentergroupname, startupInfo.Group, true) == 0 || string.IsNullOrEmpty(presentergroupname))
                {
                    presenter.ApplyOnUiThread(startupInfo);
                    return string.Empty;
                }
            }
            // No presenter took the spec, so the caller gets the available group names prefixed
            // with "e-g:".
            return GetSidebarNames("e-g:");
        }

        void IIpcHandler.OnPeekMessage()
        {
        }

        private string GetSidebarNames(string prefix)
        {
            StringBuilder sb = new StringBuilder(128);
            if (prefix != null)
            {
                sb.Append(prefix);
            }
            bool first = true;
            foreach (SidebarPresenter presenter in m_registeredSidebars)
            {
                string sidebarname = presenter.globalInfo.Group;
                if (!string.IsNullOrEmpty(sidebarname) && !presenter.IsDisabled)
                {
                    // Separators go only between names, so enabled presenters with groups "A", ""
                    // and "B" give "A|B".
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append("|");
                    }
                    sb.Append(sidebarname);
                }
            }
            return sb.ToString();
        }

        private List<SidebarPresenter> m_registeredSidebars;
    }
}
