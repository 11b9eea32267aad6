/*
 * Finds an Image for a file name's icon through the Windows registry and Shell32 icon extraction.
 * For ".exe" it takes Shell32's icon 2; otherwise it follows HKEY_CLASSES_ROOT from the extension
 * to its file class and that class's DefaultIcon value, then extracts the listed icon. Any failure
 * falls back to Shell32's icon 0, and ImageFromIcon turns each icon into an Image and releases the
 * icon's handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UDManager
{
    internal class IconFromRegistry
    {
        [DllImport("Kernel32.dll")]
        public static extern int GetModuleHandle(string lpModuleName);

        [DllImport("Shell32.dll")]
        public static extern IntPtr ExtractIcon(int hInst, string FileName, int nIconIndex);

        [DllImport("Shell32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        public static Image GetIconImage(string fileName)
        {
            try
            {
                // Keeps the extension with its dot; a name with no dot gives Remove(0, -1), which
                // throws and lands in the fallback.
                string name = fileName.Remove(0, fileName.LastIndexOf("."));
                if (name.ToLower() == ".exe")
                {
                    Icon icon = GetSysIcon(2);
                    return ImageFromIcon(ref icon);
                }
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(name);
                if (key != null)
                {
                    // The extension key's default value names the file class, whose own key holds
                    // DefaultIcon.
                    string fileClass = key.GetValue("").ToString();
                    key.Close();

                    key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileClass);
                    if (key != null)
                        using (Microsoft.Win32.RegistryKey classKey = key) key = classKey.OpenSubKey("DefaultIcon");
                    if (key != null)
                    {
                        string strIconInfo = key.GetValue("").ToString();
                        key.Close();

                        // The DefaultIcon value is "path,index"; a value without a comma makes
                        // strIconParams[1] throw, which also ends in the fallback.
                        string[] strIconParams = strIconInfo.Split(',');

                        IntPtr iconIntPtr = ExtractIcon(GetModuleHandle(string.Empty), strIconParams[0], Convert.ToInt32(strIconParams[1]));
                        Icon icon = Icon.FromHandle(iconIntPtr);
                        return ImageFromIcon(ref icon);
                    }
                }
            }
            catch
            {
            }
            Icon icon1 = GetSysIcon(0);
            return ImageFromIcon(ref icon1);
        }

        public static Icon GetSysIcon(int icNo)
        {
            IntPtr iconIntPtr = ExtractIcon(GetModuleHandle(string.Empty), "Shell32.dll", icNo);
            return Icon.FromHandle(iconIntPtr);
        }

        private static Image ImageFromIcon(ref Icon icon)
        {
            ImageList imageList = new ImageList();
            // Setting the size before adding keeps the icon from being scaled to the ImageList's
            // default 16 by 16.
            imageList.ImageSize = icon.Size;
            imageList.Images.Add(icon);
            Image image = imageList.Images[0];
            imageList.Dispose();
            // The image comes from the ImageList, so the icon can be disposed before returning;
            // an icon made from a handle does not own it, so the handle is destroyed here.
            IntPtr iconHandle = icon.Handle;
            icon.Dispose();
            DestroyIcon(iconHandle);
            return image;
        }
    }
}
