using System;
using System.IO;
using CabLib;
using System.Windows.Forms;

namespace SAFETools
{
    /// <Summary>java cab installer class
    /// all java installation functions are located here. used for
    /// installing java and doing everything it needs
    /// it will create a folder on the tool, and the extract the entire cab to it
    /// </Summary>
    /// 
    public class JavaInstaller
    {
        /// <summary>
        /// Holds the result of the last step, so each later step runs only when every earlier one
        /// succeeded.
        /// </summary>
        static bool result;

        /// <Summary> this code installs java from a cab file. it exctracts all the java files to the tool
        /// copys the registry settings inside the cab to the registry folder on the disk
        /// and it exctracts the system files to the mount folder inside mount\Java\system
        /// </Summary>
        /// <param name=toolVolume> pass in the letter Following the colon . example: E:\ or F:\ </param>
        /// <returns>a bool indicating a successful install or not</returns>
        public static bool installJava(string toolVolume)
        {
            // toolVolume must end in a separator, since names are joined by plain concatenation:
            // "E:\" gives "E:\Java", but "E:" would give "E:Java".
            string javaFolder = toolVolume + "Java";
            string mountFolder = toolVolume + @"mount\Java";


            //make folders where needed 
            bool javaIsNew = !Directory.Exists(javaFolder);
            if (javaIsNew)
            {
                Directory.CreateDirectory(javaFolder); //create java folder
            }

            // The subfolders are made only when mount\Java is new; copyFiles creates any missing
            // destination itself, so the reg and system copies still work.
            bool mountIsNew = !Directory.Exists(mountFolder);
            if (mountIsNew)
            {
                //create mount folders
                Directory.CreateDirectory(mountFolder);
                Directory.CreateDirectory(mountFolder + @"\reg");
                Directory.CreateDirectory(mountFolder + @"\system");
                Directory.CreateDirectory(mountFolder + @"\needed");
            }

            //set up java cabinet and temporary extraction
            //folder for extraction
            String cabFile = @".\Java.cab";
            // Both paths are relative to the process's current directory, not the program's
            // folder.
            string tempFolder = @".\Temp";

            //create temp folder if it doesnt already exist
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            //extract the cabinet
            result = extractCab(cabFile, tempFolder);

            //now copy the files
            if (result)
            {
                // The cabinet is expected to hold top-level Java, Reg and System folders.
                result = copyFiles(tempFolder + @"\Java", javaFolder);
            }

            if (result)
            {
                result = copyFiles(tempFolder + @"\Reg", mountFolder + @"\reg");
            }

            if (result)
            {
                result = copyFiles(tempFolder + @"\System", mountFolder + @"\system");
            }

            if (result)
            {
                //delete temp folder if everything exctracts fine
                Directory.Delete(tempFolder, true);
            }
            else
            {
                //clean up folders on error and delete temp folder
                Directory.Delete(tempFolder, true);
                // Failure removes the Java and mount folders only when this call made them, so an
                // earlier install stays.
                if (javaIsNew)
                {
                    Directory.Delete(javaFolder, true);
                }

                if (mountIsNew)
                {
                    Directory.Delete(mountFolder, true);
                }
            }

            return result; //return success of failure of the cabinet extraction

        }


        /// <Summary>
        /// copies the contents of the source path to the destination directory
        /// </Summary>
        /// <param "sourcePath">The source directory to be copied</param>
        /// <param "destPath">destination to copy to </param>
        private static bool copyFiles(string sourcePath, string destPath)
        {
            bool functionReturnValue = false;
            try
            {
                //add the backslash if its not there
                if (destPath[destPath.Length - 1] != Path.DirectorySeparatorChar)
                {
                    // Child names are appended to destPath by concatenation below, so the trailing
                    // separator is required.
                    destPath = destPath + Path.DirectorySeparatorChar;
                }

                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }


                //array will contain getFileSystemEntires from the path specified
                string[] sourceArray = Directory.GetFileSystemEntries(sourcePath);


                //now get everything files adn folders in this recursively
                foreach (string source in sourceArray)
                {
                    if (Directory.Exists(source))
                    {
                        if (!copyFiles(source, destPath + Path.GetFileName(source)))
                        {
                            return false;
                        }
                    }
                    else
                    {

                        // Overwrites existing files, so running the install again replaces earlier
                        // copies.
                        File.Copy(source, destPath + Path.GetFileName(source), true);
                    }
                    // Pumps the message queue after each entry so the window stays responsive
                    // during a long copy on the UI thread.
                    Application.DoEvents();
                }
                functionReturnValue = true;


            }
            catch (IOException exp)
            {
                // Only IO errors show a dialog; other exceptions, such as access denied, are only
                // logged, and both return false.
                MessageBox.Show("Unable to copy files", "Unable to Copy Files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Console.WriteLine("Could not copy files" + "\n" + exp.Message);

            }
            catch (Exception exp)
            {
                Console.WriteLine("Could not copy files" + "\n" + exp.Message);

            }
            return functionReturnValue;

        }

        /// <Summary>
        /// extracts the specified cabfile to the output directory
        /// </Summary>
        /// <param "cabFileName">The cab containing all java files to extract</param>
        /// <param "outputDir">folder to extract to</param>
        private static bool extractCab(String cabFileName, String outputDir)
        {
            bool functionReturnValue = false;

            //if its a cab and the file actually exists
            if (File.Exists(cabFileName))
            {


                //extract java to temp  folder on tool
                Extract myCabExtractor = new Extract();

                myCabExtractor.evAfterCopyFile += new Extract.delAfterCopyFile(OnAfterCopyFile);
                myCabExtractor.evBeforeCopyFile += new Extract.delBeforeCopyFile(OnBeforeCopyFile);
                myCabExtractor.evCabinetInfo += new Extract.delCabinetInfo(OnCabinetInfo);
                myCabExtractor.evNextCabinet += new Extract.delNextCabinet(OnNextCabinet);

                //now proceed to extraction and log any errors there
                try
                {
                    Extract.kHeaderInfo cabInfo;

                    myCabExtractor.IsFileCabinet(cabFileName, out cabInfo);
                    myCabExtractor.ExtractFile(cabFileName, outputDir);
                    functionReturnValue = true;
                }
                catch (Exception exp)
                {
                    Console.WriteLine(exp.Message);
                }

            }
            else //cabinet was not found to exist
            {

                // A missing cabinet returns false, which makes the caller delete the folders it
                // created.
                MessageBox.Show("Cannot find JAVA.CAB", "File Not Found", MessageBoxButtons.OK);
                functionReturnValue = false;
            }
            return functionReturnValue;


        }



        //all the events andd functions from the cab library that are specified dealing
        //with copying and installation of files from the cab lib to the specified location
        private static bool OnBeforeCopyFile(Extract.kCabinetFileInfo k_Info)
        {
            // Returns true for every entry, so no file is filtered out here.
            return (true);

        }


        private static void OnAfterCopyFile(string s_File, byte[] u8_ExtractMem)
        {
        }


        private static void OnCabinetInfo(Extract.kCabinetInfo k_Info)
        {
        }



        private static void OnNextCabinet(Extract.kCabinetInfo k_Info, int s32_FdiError)
        {
        }

    }
}
