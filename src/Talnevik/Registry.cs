using System;
using Microsoft.Win32;

namespace Talnevik {
    /// <summary>
    /// Reads the registry by hive and view.
    /// </summary>
    internal static class Registry {
        internal static readonly Hive LocalMachine = new Hive(RegistryHive.LocalMachine);

        internal static bool Is64Bit {
            get { return Environment.Is64BitOperatingSystem; }
        }

        internal class Hive {
            internal readonly View Default;

            internal Hive(RegistryHive hive) {
                Default = new View(hive, RegistryView.Default);
            }
        }

        internal class View {
            private readonly RegistryHive hive;
            private readonly RegistryView view;

            internal View(RegistryHive hive, RegistryView view) {
                this.hive = hive;
                this.view = view;
            }

            /// <summary>
            /// Gives defaultValue where the key or the value is missing.
            /// </summary>
            internal object GetValue(string keyPath, string valueName, object defaultValue) {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(keyPath)) {
                    return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
                }
            }
        }
    }
}
