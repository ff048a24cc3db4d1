// Engine stand-in: UnityEngine.SystemInfo, written from its callers in src.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>What the device is: this machine.</summary>
    public static class SystemInfo
    {
        private static string deviceId;

        /// <summary>
        /// A stable id of this machine: a SHA-1 (hex) of its machine id (/etc/machine-id where there is
        /// one) and its host name.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string machineId = string.Empty;
                    foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    {
                        try
                        {
                            if (File.Exists(file))
                            {
                                machineId = File.ReadAllText(file).Trim();
                                break;
                            }
                        }
                        catch (IOException)
                        {
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(machineId + "|" + Environment.MachineName));
                        var text = new StringBuilder();
                        foreach (byte b in hash)
                        {
                            text.Append(b.ToString("x2"));
                        }
                        deviceId = text.ToString();
                    }
                }
                return deviceId;
            }
        }

        /// <summary>This machine has no gyroscope.</summary>
        public static bool supportsGyroscope
        {
            get { return false; }
        }
    }
}
