/*
 * Exposes a dark-theme switch read once from SettingsManager when the object is created. Setting
 * it writes the Dark or Light name back.
 */
using SolsaVex.AppLogic;
using System;

namespace SolsaVex.ViewModel
{
    public class VMSettings
    {
        private bool m_IsDarkTheam = SettingsManager.CurrentTheam.Equals(AppLogic.Theme.Dark.ToString());
        public bool IsDarkTheam
        {
            get
            {
                return m_IsDarkTheam;
            }
            set
            {
                // Only a real change writes to SettingsManager.
                if (m_IsDarkTheam != value)
                {
                    m_IsDarkTheam = value;
                    SettingsManager.CurrentTheam = m_IsDarkTheam ? Theme.Dark.ToString() : Theme.Light.ToString();
                }
            }
        }

    }
}
