using Microsoft.Win32;
using Xunit;
using Zenvelia.Data;

// The tests share the static settings and the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenvelia.Tests
{
    /// <summary>
    /// Starts each test from a cleared HKCU\SOFTWARE\ZenveliaOutlookFE and no loaded settings.
    /// </summary>
    public abstract class RegistryTest
    {
        protected const string SubKey = @"SOFTWARE\ZenveliaOutlookFE";

        protected RegistryTest()
        {
            Registry.CurrentUser.DeleteSubKeyTree(SubKey, false);
            DynamicSettings.Settings = null;
        }
    }
}
