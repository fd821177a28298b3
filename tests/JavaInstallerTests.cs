/*
 * Tests the Java install from the outside, each in a fresh temp folder that is made the current
 * directory, so the relative names Java.cab, in and Temp resolve there. The first test packs four
 * files with gcab and expects the Java folder copied as is, Reg and System placed under mount/Java
 * in lowercase, and Temp gone afterwards. The other tests expect a missing or invalid cabinet to
 * fail and leave no new folders behind. A timer closes any dialog, so a run cannot block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SAFETools;
using Xunit;

// Each test runs in its own folder, which holds Java.cab (if any) and the tool volume vol/.
public class JavaInstallerTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string volume;

    public JavaInstallerTests()
    {
        // The trailing separator lets tests join paths by plain concatenation, e.g. vol/ +
        // Java/release.
        volume = Path.Combine(folder, "vol") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(volume);
        Environment.CurrentDirectory = folder;
    }

    public void Dispose()
    {
        // Moves out of the folder first, so it is not the current directory while being deleted.
        Environment.CurrentDirectory = Path.GetTempPath();
        Directory.Delete(folder, true);
    }

    [Fact]
    public void InstallsTheCabinetsFoldersOntoTheVolume()
    {
        // Keys are the names stored in the cabinet and also each file's content; values are where
        // the test expects each file on the volume.
        var places = new Dictionary<string, string>
        {
            { "Java/bin/java.exe", "Java/bin/java.exe" },
            { "Java/release", "Java/release" },
            { "Reg/java.reg", "mount/Java/reg/java.reg" },
            { "System/msvcr.dll", "mount/Java/system/msvcr.dll" },
        };
        foreach (string file in places.Keys)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine("in", file)));
            File.WriteAllText(Path.Combine("in", file), file);
        }
        // Running in the folder "in" stores the keys as relative names; ../Java.cab puts the
        // cabinet where installJava looks.
        var gcab = new ProcessStartInfo("gcab", "-c ../Java.cab " + string.Join(" ", places.Keys));
        gcab.WorkingDirectory = Path.Combine(folder, "in");
        gcab.UseShellExecute = false;
        Process making = Process.Start(gcab);
        making.WaitForExit();
        Assert.Equal(0, making.ExitCode); // else no Java.cab, and the dialog would block the test

        Assert.True(JavaInstaller.installJava(volume));
        foreach (var place in places)
        {
            Assert.Equal(place.Key, File.ReadAllText(volume + place.Value));
        }
        Assert.True(Directory.Exists(volume + "mount/Java/needed"));
        Assert.False(Directory.Exists("Temp"));

        // A nested folder that cannot be copied fails the install.
        Directory.Delete(volume + "Java/bin", true);
        // A file in place of the folder Java/bin makes its copy fail, which should show exactly
        // one dialog.
        File.WriteAllText(volume + "Java/bin", "in the way");
        bool installed;
        Assert.Equal(1, InstallClosingDialogs(out installed));
        Assert.False(installed);
    }

    [Fact]
    public void WithoutACabinetShowsTheDialogAndRemovesTheFolders()
    {
        bool installed;
        Assert.True(InstallClosingDialogs(out installed) > 0);
        Assert.False(installed);
        AssertFoldersRemoved();
    }

    // Runs the install, closing each dialog it shows; returns how many were closed.
    int InstallClosingDialogs(out bool installed)
    {
        int closed = 0;
        // A Windows Forms timer ticks only while a message loop runs, as a modal dialog provides,
        // so it can close dialogs during installJava.
        var timer = new Timer { Interval = 200 };
        timer.Tick += delegate
        {
            // ToList takes a copy because closing a form changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
                closed++;
            }
        };
        timer.Start();
        installed = JavaInstaller.installJava(volume);
        timer.Stop();
        return closed;
    }

    [Fact]
    public void AJavaCabThatIsNoCabinetFailsAndRemovesTheFolders()
    {
        File.WriteAllText("Java.cab", "not a cabinet");

        Assert.False(JavaInstaller.installJava(volume));
        AssertFoldersRemoved();

        // An earlier install on the volume stays.
        Directory.CreateDirectory(volume + "Java");
        Directory.CreateDirectory(volume + "mount/Java/reg");
        // The "earlier" contents show that a failed install leaves existing files untouched.
        File.WriteAllText(volume + "Java/release", "earlier");
        File.WriteAllText(volume + "mount/Java/reg/java.reg", "earlier");
        Assert.False(JavaInstaller.installJava(volume));
        Assert.Equal("earlier", File.ReadAllText(volume + "Java/release"));
        Assert.Equal("earlier", File.ReadAllText(volume + "mount/Java/reg/java.reg"));
    }

    void AssertFoldersRemoved()
    {
        Assert.False(Directory.Exists("Temp"));
        Assert.False(Directory.Exists(volume + "Java"));
        Assert.False(Directory.Exists(volume + "mount/Java"));
    }
}
