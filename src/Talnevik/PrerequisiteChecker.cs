/*
 * Environment checks that each return a bool. PlattformCheck requires an NT-based platform and
 * WindowsCheck accepts only listed Windows versions with a required service pack; both show an
 * error box when they fail. OfficeCheck shows nothing and only reports whether an Outlook install
 * path exists for one of three Office version numbers. The version checks share GetSPVersion,
 * which takes the first positive number in the service pack string.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace Talnevik {
    internal class PrerequisiteChecker {
        internal static bool PlattformCheck() {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
                MessageBox.Show(String.Format(CultureInfo.InvariantCulture, SpamCopAddin.Properties.Resources.CheckPlattformFailed), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                return false;
            }
            return true;
        }

        internal static bool WindowsCheck() {
            // Accepted: 5.1 with exactly SP3, 5.2 with exactly SP2, 6.0 with SP2 or later, and any
            // 6.1 or 6.2. GetSPVersion never returns less than 0, so the >= 0 tests always hold,
            // and any other version, including a higher major number, fails.
            if (IsWin5Version() ||
                (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0 && GetSPVersion() >= 2) || // Windows Vista with SP2
                (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1 && GetSPVersion() >= 0) || // Windows 7 SP1 oder vorher
                (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2 && GetSPVersion() >= 0))
                return true;

            MessageBox.Show(String.Format(CultureInfo.InvariantCulture, SpamCopAddin.Properties.Resources.CheckWindowsVersionFailed), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            return false;
        }

        internal static bool OfficeCheck() {
            // Each version is looked up under the normal path and, when Is64Bit is true, also
            // under the Wow6432Node path; the first non-empty Path value found ends that pass.
            string[] versions = { "15.0", "14.0", "12.0" };
            bool found = false;

            foreach (string version in versions) {
                string registryValue = (string)Registry.LocalMachine.Default.GetValue("SOFTWARE\\Microsoft\\Office\\" + version + "\\Outlook\\InstallRoot", "Path", string.Empty);
                if (!string.IsNullOrEmpty(registryValue)) {
                    found = true;
                    break;
                }
            }

            // The second pass runs even when the first pass already found an install; it can only
            // set found, never clear it.
            if (Registry.Is64Bit) {
                foreach (string version in versions) {
                    string registryValue = (string)Registry.LocalMachine.Default.GetValue("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\" + version + "\\Outlook\\InstallRoot", "Path", string.Empty);
                    if (!string.IsNullOrEmpty(registryValue)) {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        private static bool IsWin5Version() {
            Version version = Environment.OSVersion.Version;
            int servicePackVersion = GetSPVersion();

            // Windows 5 versions need the exact service pack level, so a later level fails here.
            bool isXPWithSP3 = (version.Major == 5 && version.Minor == 1 && servicePackVersion == 3);
            bool isServer2003WithSP2 = (version.Major == 5 && version.Minor == 2 && servicePackVersion == 2);

            return isXPWithSP3 || isServer2003WithSP2;
        }

        private static int GetSPVersion() {
            int servicePackVersion = 0;

            string osVersion = Environment.OSVersion.ServicePack;
            // Example: "Service Pack 2" splits into three words; the first two fail to parse and
            // leave i at 0, while "2" gives 2. An empty string yields 0.
            string[] osInfos = osVersion.Split(' ');
            foreach (string osInfo in osInfos) {
                int i = 0;
                try {
                    i = Int32.Parse(osInfo);
                } catch { }

                if (i > 0) {
                    servicePackVersion = i;
                    break;
                }
            }

            return servicePackVersion;
        }
    }
}
