using Zenvelia.Data.Logging;
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Zenvelia.Data
{
    public class UserRegistry
    {
        #region Properties
        /// <summary>
        /// Settings live under the current user hive, so each Windows user has their own values.
        /// </summary>
        private string subKey = @"SOFTWARE\ZenveliaOutlookFE";
        private RegistryKey baseRegistryKey = Registry.CurrentUser;

        /// <summary>
        /// Changing SubKey or BaseRegistryKey redirects every later read, write and delete on this
        /// instance.
        /// </summary>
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
         * Write values to de registry
         * 
         * */
        public bool Write(string KeyName, object Value)
        {
            // CreateSubKey opens the key writable and creates it if missing, so the first write
            // needs no separate setup.
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // I have to use CreateSubKey 
                // (create or open it if already exits), 
                // 'cause OpenSubKey open a subKey as read-only
                using (RegistryKey sk1 = rk.CreateSubKey(subKey))
                {
                    // Save the value
                    sk1.SetValue(KeyName, Value);
                }

                return true;
            }
            catch (Exception e)
            {
                // AAAAAAAAAAARGH, an error!
                Logger.TraceLine(string.Format(@"{0} - {1}", e.Message, "Writing: " + KeyName));
                return false;
            }
        }

        public bool DeleteSubKey()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // DeleteSubKey throws when the key has child keys or does not exist; both cases
                // log and return false.
                rk.DeleteSubKey(subKey);

                return true;
            }
            catch (Exception e)
            {
                // AAAAAAAAAAARGH, an error!
                Logger.TraceLine(string.Format(@"{0} - {1}", e.Message, "Deleting: " + subKey));
                return false;
            }
        }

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
                        // Only DWORD and string values are supported; any other kind makes the
                        // cast throw and the method return null.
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
                    // A missing value name also lands here, since GetValueKind throws for it, so
                    // null means absent or unreadable.
                    return null;
                }
                finally
                {
                    sk1.Close();
                }
            }
        }

        /// <summary>
        /// Returns 0 both when the key is missing and when reading fails.
        /// </summary>
        public int ItemCount()
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                using (RegistryKey sk1 = rk.OpenSubKey(subKey))
                {
                    // If the RegistrySubKey doesn't exist -> (null)
                    return sk1?.ValueCount ?? 0;
                }
            }
            catch (Exception ex)
            {
                // AAAAAAAAAAARGH, an error!
                Logger.TraceLine(string.Format(@"{0} - {1}", ex.Message, "Retrieving: " + subKey));
                return 0;
            }
        }
    }
}
