/*
 * Reads setup settings from an INI file in the working directory's dll folder and writes a license
 * server value and a network flag into the registry. It writes the current user hive first, then
 * the local machine hive. The first command-line argument picks the 32-bit or 64-bit registry view
 * for the machine write. Too few arguments or a missing INI file end the run quietly without
 * writing anything.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace CSharpAction
{
    static class Program
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);

        /// <summary>
        /// Copies one key's value from an INI section into retVal, or the default when the key or
        /// file is absent; values longer than size are cut short.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Fewer than two arguments exits with code 0 and changes nothing.
                if (args.Length < 2) return;

                string sCurDir = Directory.GetCurrentDirectory();
                string sPlatform = args[0];
                string sProduct = args[1];
                // The path is built from the current directory, not the executable's folder, so
                // starting the program elsewhere finds no file and writes nothing.
                string sConfig = sCurDir + "\\dll\\ZWConfig.ini";
                if (File.Exists(sConfig))
                {
                    // One 255-character buffer serves all four reads; each call overwrites it, so
                    // each value is copied out with ToString before the next read.
                    StringBuilder retVal = new StringBuilder(255);
                    GetPrivateProfileString("SetupInfo", "Language", "", retVal, 255, sConfig); //获取语言
                    string sLang = retVal.ToString();

                    GetPrivateProfileString("SetupInfo", "QuietSetup", "", retVal, 255, sConfig); //获取是否是静默安装
                    string sQuiet = retVal.ToString();

                    GetPrivateProfileString("SetupInfo", "LicenseServer", "", retVal, 255, sConfig); //获取授权服务器
                    // The value is prefixed with an at sign, so server01 becomes @server01, and a
                    // missing key gives just @.
                    string sLicenseFile = "@" + retVal.ToString();

                    GetPrivateProfileString("SetupInfo", "SetupDir", "", retVal, 255, sConfig); //获取安装目录
                    string sSetupDir = retVal.ToString();

                    string sRegKey = @"Software\EvnoTec\zwcadm\2018";
                    // CreateSubKey opens the key if it exists or creates it, and returns it
                    // writable.
                    RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sRegKey);
                    if (regKey != null)
                    {
                        // Both values are stored as strings, the flag included.
                        regKey.SetValue("ZWFLEX_LICENSE_FILE", sLicenseFile);
                        regKey.SetValue("Network", "1");
                        regKey.Close();
                    }

                    //写HKEY_LOCAL_MACHINE
                    if (sPlatform == "x86")
                    {
                        // On a 64-bit system the 32-bit view redirects to the WOW6432Node branch
                        // of the hive.
                        RegistryKey regKeyLocalMachine_x86 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        if (regKeyLocalMachine_x86 != null)
                        {
                            RegistryKey valRegKeyLocalMachine = regKeyLocalMachine_x86.CreateSubKey(sRegKey);
                            if (valRegKeyLocalMachine != null)
                            {
                                valRegKeyLocalMachine.SetValue("ZWFLEX_LICENSE_FILE", sLicenseFile);
                                valRegKeyLocalMachine.SetValue("Network", "1");
                                valRegKeyLocalMachine.Close();
                            }
                            regKeyLocalMachine_x86.Close();
                        }
                    }
                    else
                    {
                        // Any first argument other than exactly x86, including x64 or a
                        // misspelling, takes this 64-bit branch.
                        RegistryKey regKeyLocalMachine_x64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                        if (regKeyLocalMachine_x64 != null)
                        {
                            RegistryKey valRegKeyLocalMachine = regKeyLocalMachine_x64.CreateSubKey(sRegKey);
                            if (valRegKeyLocalMachine != null)
                            {
                                valRegKeyLocalMachine.SetValue("ZWFLEX_LICENSE_FILE", sLicenseFile);
                                valRegKeyLocalMachine.SetValue("Network", "1");
                                valRegKeyLocalMachine.Close();
                            }
                            regKeyLocalMachine_x64.Close();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a denied HKLM write without elevation, shows a message
                // box and ends with exit code 1. The HKCU values already written stay in place.
                Environment.ExitCode = 1;
                MessageBox.Show(ex.Message);
            }
        }
    }
}
