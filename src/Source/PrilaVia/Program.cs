/*
 * Switches a shell context-menu handler on or off for all files and for folders by writing or
 * removing two keys under HKEY_CLASSES_ROOT. Both keys get the same handler name, and their
 * default value is set to the same GUID string. With no arguments it acts as a toggle and reports
 * the result in a message box. With exactly one recognised switch it adds or removes the keys
 * silently.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace PrilaVia
{
    class Program
    {
        static void Main(string[] args)
        {
            // Both paths are relative to HKEY_CLASSES_ROOT: "*" covers every file type and
            // "Folder" covers folders.
            string file_path = "*\\shellex\\ContextMenuHandlers\\WRShellExt";
            string folder_path = "Folder\\ShellEx\\ContextMenuHandlers\\WRShellExt";
            string value_name = String.Empty; //"(Default)" but needs to be String.Empty
            string guid = "{69D72956-317C-44bd-B369-8E44D4EF9802}";

            // With no arguments the method toggles: missing keys are created, and the keys are
            // deleted only when both already exist.
            if (args.Length == 0)
            {
                // OpenSubKey returns null when the key is absent, and these null checks choose the
                // branch below; the handles are opened writable so that deleting through them is
                // permitted.
                RegistryKey rk_file = Registry.ClassesRoot.OpenSubKey(file_path, true);
                RegistryKey rk_folder = Registry.ClassesRoot.OpenSubKey(folder_path, true);

                if (rk_file == null && rk_folder == null)
                {
                    rk_file = Registry.ClassesRoot.CreateSubKey(file_path);
                    rk_file.SetValue(value_name, guid, RegistryValueKind.String);
                    rk_file.Close();

                    rk_folder = Registry.ClassesRoot.CreateSubKey(folder_path);
                    rk_folder.SetValue(value_name, guid, RegistryValueKind.String);
                    rk_folder.Close();

                    System.Windows.Forms.MessageBox.Show("Belnetia file and folder context menu replaced.", "PrilaVia", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (rk_file == null && rk_folder != null)
                {
                    // Only the file key is created here; the folder key already exists and its
                    // value is left unchanged.
                    rk_file = Registry.ClassesRoot.CreateSubKey(file_path);
                    rk_file.SetValue(value_name, guid, RegistryValueKind.String);
                    rk_file.Close();
                    rk_folder.Close();

                    System.Windows.Forms.MessageBox.Show("Belnetia file context menu replaced.", "PrilaVia", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (rk_file != null && rk_folder == null)
                {
                    rk_file.Close();
                    rk_folder = Registry.ClassesRoot.CreateSubKey(folder_path);
                    rk_folder.SetValue(value_name, guid, RegistryValueKind.String);
                    rk_folder.Close();

                    System.Windows.Forms.MessageBox.Show("Belnetia folder context menu replaced.", "PrilaVia", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // The empty name passes the opened handler key itself rather than a named
                    // child, so this branch removes the existing registration.
                    rk_file.DeleteSubKeyTree(String.Empty);
                    rk_folder.DeleteSubKeyTree(String.Empty);
                    rk_file.Close();
                    rk_folder.Close();

                    System.Windows.Forms.MessageBox.Show("Belnetia file and folder context menu deleted.", "PrilaVia", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

            // Only a single argument is handled, and it must match one of the listed switches
            // exactly, including case. Any other argument or count does nothing and shows no
            // message.
            if (args.Length == 1)
            {
                RegistryKey rk_file = Registry.ClassesRoot.OpenSubKey(file_path, true);
                RegistryKey rk_folder = Registry.ClassesRoot.OpenSubKey(folder_path, true);

				if (args[0] == "/off" || args[0] == "-off" || args[0] == "/disable" || args[0] == "-disable" || args[0] == "/remove" || args[0] == "-remove")
				{
					// The off switches remove whichever of the two keys exist; if neither exists,
					// nothing happens.
					if (rk_file != null && rk_folder != null)
					{
						rk_file.DeleteSubKeyTree(String.Empty);
						rk_folder.DeleteSubKeyTree(String.Empty);
						rk_file.Close();
						rk_folder.Close();
					}
					else if (rk_file != null && rk_folder == null)
					{
						rk_file.DeleteSubKeyTree(String.Empty);
						rk_file.Close();
					}
					else if (rk_file == null && rk_folder != null)
					{
						rk_folder.DeleteSubKeyTree(String.Empty);
						rk_folder.Close();
					}
				}
				else if (args[0] == "/on" || args[0] == "-on" || args[0] == "/enable" || args[0] == "-enable" || args[0] == "/replace" || args[0] == "-replace" || args[0] == "/add" || args[0] == "-add")
				{
					// The on switches only add missing keys. Unlike the no-argument toggle,
					// finding both keys present never leads to deletion, so repeating the switch
					// leaves them in place.
					if (rk_file == null && rk_folder == null)
					{
						rk_file = Registry.ClassesRoot.CreateSubKey(file_path);
						rk_file.SetValue(value_name, guid, RegistryValueKind.String);
						rk_file.Close();

						rk_folder = Registry.ClassesRoot.CreateSubKey(folder_path);
						rk_folder.SetValue(value_name, guid, RegistryValueKind.String);
						rk_folder.Close();
					}
					else if (rk_file == null && rk_folder != null)
					{
						rk_file = Registry.ClassesRoot.CreateSubKey(file_path);
						rk_file.SetValue(value_name, guid, RegistryValueKind.String);
						rk_file.Close();
						rk_folder.Close();
					}
					else if (rk_file != null && rk_folder == null)
					{
						rk_file.Close();
						rk_folder = Registry.ClassesRoot.CreateSubKey(folder_path);
						rk_folder.SetValue(value_name, guid, RegistryValueKind.String);
						rk_folder.Close();
					}
				}
            }
        }
    }
}
