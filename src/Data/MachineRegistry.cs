using Zenvelia.Data.Logging;
using System;
using Microsoft.Win32;

namespace Zenvelia.Data
{
    public class MachineRegistry
    {
        #region Properties
        /// <summary>
        /// Machine-wide settings under the local machine hive; only read here, never written.
        /// </summary>
        private string subKey = @"SOFTWARE\ZenveliaOutlook";
        private RegistryKey baseRegistryKey = Registry.LocalMachine;

        public string SubKey
        {
            get { return subKey; }
            set { subKey = value; }
        }

        public RegistryKey BaseRegistryKey
        {
            get { return baseRegistryKey; }
            set { baseRegistryKey = value; }
        }

        #endregion

        /**
         * 
         * Read a value from de Registry
         * 
         * */
        public object Read(string KeyName)
        {
            // Opening the registry key
            RegistryKey rk = baseRegistryKey;
            // Open a subKey as read-only
            RegistryKey sk1 = rk.OpenSubKey(subKey);
            // If the RegistrySubKey doesn't exist -> (null)
            if (sk1 == null)
            {
                return null;
            }
            else
            {
                try
                {
                    // If the RegistryKey exists I get its value
                    // or null is returned.
                    if (sk1.GetValueKind(KeyName) == RegistryValueKind.DWord)
                    {
                        // DWORD values come back as int, everything else is cast to string, which
                        // throws for other kinds and yields null.
                        return (int)sk1.GetValue(KeyName);
                    }
                    else
                    {
                        return (string)sk1.GetValue(KeyName);
                    }
                }
                catch (Exception e)
                {
                    // AAAAAAAAAAARGH, an error!
                    Logger.TraceLine(string.Format(@"{0} - {1} ", e.Message, "Reading: " + KeyName));
                    // Null covers a missing key, a missing value and an unsupported value kind
                    // alike.
                    return null;
                }
                finally
                {
                    sk1.Close();
                }
            }
        }
    }
}
