// Stand-in for Windows Script Host's COM library (IWshRuntimeLibrary), which does not exist off
// Windows: only the shortcut members the project calls. A saved shortcut is a text file holding
// the target and the description, not a Windows .lnk.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new Shortcut(PathLink);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly string path;

            public Shortcut(string path)
            {
                this.path = path;
            }

            public string Description { get; set; }
            public string TargetPath { get; set; }

            public void Save()
            {
                File.WriteAllText(path, "TargetPath=" + TargetPath + "\nDescription=" + Description + "\n");
            }
        }
    }
}
