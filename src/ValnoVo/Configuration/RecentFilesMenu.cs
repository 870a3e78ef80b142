using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// This class is able to load and save a list of recent files from and to the registry.
    /// The class is instantiated with the registry key to use, a list size and a recent file menu item.
    /// The class writes it's entries into the recent file menu item and listens for clicks on this menu items.
    /// The class uses hard coded entry names. These names are File+Number like File0, File1 ...
    /// The class always adds new items to the top of the list. Adding a file twice will not be possible.
    /// </summary>
    internal class RecentFilesMenu : System.Collections.IEnumerable
    {
        #region Internal Classes

        // this class is the menu item for recent file opening. It simply adds a file label which stores a path
        public class FileToolStripMenuItem : ToolStripMenuItem
        {
            /// <summary>
            /// Path as given to AddFile or read from the registry; the menu text adds the number
            /// prefix, so the click handler must use FileName, not Text.
            /// </summary>
            private string _file;
            public FileToolStripMenuItem(string @file, int index)
            {
                _file = @file;
                // The leading ampersand makes the index digit the menu mnemonic, e.g. "&1
                // c:\a.xml" is opened with Alt+1.
                this.Text = string.Format("&{0} {1}", index, @file);
            }

            public string FileName
            {
                get { return _file; }
            }
        }
        #endregion

        #region Private Fields

        private string _registryKey;
        private RingBuffer<string> _files;

        private ToolStripMenuItem _recentMenu;
        private bool _dirty;

        private EventHandler _itemClick;

        #endregion

        #region Construction and Initialisation

        // no menu: only keep the list
        public RecentFilesMenu(int listSize, string registry)
            : this(listSize, registry, null, null)
        {
        }

        /// <summary>
        /// listSize is also the ring buffer capacity and the highest number of registry values read
        /// or written.
        /// </summary>
        public RecentFilesMenu(int listSize, string registry, ToolStripMenuItem recentMenu, EventHandler itemClick)
        {
            _files = new RingBuffer<string>(listSize);

            _recentMenu = recentMenu;
            _itemClick = itemClick;

            if (_recentMenu != null)
            {
                // the menu is enabled as soon as there are entries
                _recentMenu.Enabled = false;
                _recentMenu.DropDownOpening += OnOpenMenu;
            }

            _registryKey = registry;

            // load
            RegistryKey key = Registry.CurrentUser.OpenSubKey(registry);
            // A missing key just leaves the list empty and the menu disabled.
            if (key == null) return;

            // walk all possible values and store existing ones
            // use a temporary list in order to reverse the list order
            List<string> list = new List<string>(listSize);
            // Registry values are stored newest first as File0, File1, ...; reading stops at the
            // first gap, so later values after a hole are ignored.
            for (int index = 0; index < listSize; ++index)
            {
                string value = (string)key.GetValue(KeyName(index));
                if (value == null) break;
                list.Add(value);
            }
            key.Close();

            // store the values, oldest first
            for (int index = list.Count - 1; index >= 0; index--)
            {
                // Adding oldest first makes File0 the newest entry again, because each Add becomes
                // the newest.
                _files.Add(list[index]);
            }

            // show the files
            if (_files.GetCount() > 0)
                UpdateMenu();
        }

        private void UpdateMenu()
        {
            // always need the menu
            if (_recentMenu == null)
                return;

            // fill the menu items only, when it is open
            _dirty = true;

            // A disabled menu has no items, so one placeholder is added to give it a dropdown
            // arrow; OnOpenMenu replaces it on the first opening.
            if (!_recentMenu.Enabled)
            {
                _recentMenu.Enabled = true;
                _recentMenu.DropDownItems.Add(new ToolStripMenuItem()); // follow up in OnOpenMenu
            }
        }

        #endregion

        #region Events Observer

        private void OnOpenMenu(object sender, EventArgs e)
        {
            // nothing changed since the last opening
            if (!_dirty)
                return;

            ToolStripItemCollection menus = _recentMenu.DropDownItems;

            // clean up all old entries
            menus.Clear();

            // order with one based index
            int index = 1;
            foreach (string @file in _files)
            {
                // the click  event
                FileToolStripMenuItem item = new FileToolStripMenuItem(@file, index);
                // Every item shares the same handler, which tells files apart by the sender's
                // FileName.
                item.Click += _itemClick;
                menus.Add(item);
                index++;
            }

            _dirty = false;
        }

        #endregion

        #region Internal Methods

        private static string KeyName(int index)
        {
            return "File" + index.ToString();
        }

        #endregion

        #region Public Interface

        // save all entries to the registry item-wise, then remove the stale entries behind them
        public void SaveToRegistry()
        {
            // open or create the registry
            RegistryKey key = Registry.CurrentUser.CreateSubKey(_registryKey);
            // CreateSubKey gives null when the key cannot be opened or created; nothing is saved
            // then.
            if (key == null)
                return;

            // all entries
            int index = 0;
            foreach (string @file in _files)
            {
                // Enumeration goes newest to oldest, so File0 is always the newest, matching the
                // read order in the constructor.
                key.SetValue(KeyName(index), @file);
                index++;
            }

            // invalidate all entries in the registry behind the valid entries (i.e. index)
            for (; index < _files.GetCapacity(); index++)
            {
                try
                {
                    string name = KeyName(index);
                    // Stale values are contiguous from the old save, so the first absent name ends
                    // the cleanup.
                    if (key.GetValue(name) == null) break;
                    key.DeleteValue(KeyName(index));
                }
                catch
                {
                    // no registry keys: ignore
                    break;
                }
            }
            key.Close();
        }

        public int GetCount()
        {
            return _files.GetCount();
        }

        public string GetFileAt(int index)
        {
            // 0 is the newest file; an index at or past GetCount throws
            // ArgumentOutOfRangeException.
            return _files.GetFromNewest(index);
        }

        // open a recent file menu: store it and create a menu item, when necessary
        public void AddFile(string file)
        {
            int index = _files.IndexOf(file);

            // The file is already the newest, so nothing changes and the menu stays clean.
            if (index == 0)
                return;

            // no success
            if (index == -1)
            {
                _files.Add(file);
                UpdateMenu();
                return;
            }

            // move to the begin of the list
            _files.Remove(file);
            _files.Add(file);
            UpdateMenu();
        }

        public void RemoveFile(string file)
        {
            _files.Remove(file);
            UpdateMenu();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (_files as System.Collections.IEnumerable).GetEnumerator();
        }
        #endregion
    }
}
