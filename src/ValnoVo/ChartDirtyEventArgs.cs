/*
 * Event data holding one ChangeMask flag, which stays false unless the raiser or a handler sets
 * it.
 */
using System;

namespace ValnoVo
{
    public class ChartDirtyEventArgs : EventArgs
    {
        public bool ChangeMask
        {
            get
            {
                return m_bChangeMask;
            }
            set
            {
                m_bChangeMask = value;
            }
        }

        private bool m_bChangeMask = false;
    }
}
