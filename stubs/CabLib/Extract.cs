// Stand-in for the outside CabLib cabinet library, with only the members that JavaInstaller uses.
// IsFileCabinet checks the cabinet signature; ExtractFile hands the extraction to Debian's cabextract,
// keeping the folders inside the cabinet. The events exist but are never raised.
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CabLib
{
    public class Extract
    {
        public class kHeaderInfo
        {
        }

        public class kCabinetFileInfo
        {
        }

        public class kCabinetInfo
        {
        }

        public delegate bool delBeforeCopyFile(kCabinetFileInfo k_Info);
        public delegate void delAfterCopyFile(string s_File, byte[] u8_ExtractMem);
        public delegate void delCabinetInfo(kCabinetInfo k_Info);
        public delegate void delNextCabinet(kCabinetInfo k_Info, int s32_FdiError);

        public event delBeforeCopyFile evBeforeCopyFile;
        public event delAfterCopyFile evAfterCopyFile;
        public event delCabinetInfo evCabinetInfo;
        public event delNextCabinet evNextCabinet;

        /// <summary>
        /// tells whether the file starts with the cabinet signature MSCF
        /// </summary>
        public bool IsFileCabinet(string cabFile, out kHeaderInfo headerInfo)
        {
            headerInfo = new kHeaderInfo();
            byte[] signature = new byte[4];
            using (FileStream stream = File.OpenRead(cabFile))
            {
                return stream.Read(signature, 0, 4) == 4 && Encoding.ASCII.GetString(signature) == "MSCF";
            }
        }

        /// <summary>
        /// extracts every file of the cabinet below outputDir, throwing when cabextract fails
        /// </summary>
        public void ExtractFile(string cabFile, string outputDir)
        {
            // cabextract does not see MONO_IOMAP, so it is handed full paths.
            ProcessStartInfo start = new ProcessStartInfo("cabextract",
                "-q -d \"" + Path.GetFullPath(outputDir) + "\" \"" + Path.GetFullPath(cabFile) + "\"");
            start.UseShellExecute = false;
            using (Process cabextract = Process.Start(start))
            {
                cabextract.WaitForExit();
                if (cabextract.ExitCode != 0)
                {
                    throw new IOException("cabextract could not extract " + cabFile);
                }
            }
        }
    }
}
