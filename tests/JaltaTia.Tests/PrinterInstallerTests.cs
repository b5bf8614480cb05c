/*
 * Runs PrinterInstaller against a temporary setup folder. With the setup file present and
 * PDFCreator registered at the wanted version, install (i) adds the profile and uninstall (u)
 * removes it, both with code 0. Without the setup file, install fails with -3.
 */
using System.IO;
using JaltaTia.OBVPCommon;
using Xunit;

public class PrinterInstallerTests
{
    private static string SetupFolder(bool withSetupFile)
    {
        // The two folders are fixed and reused between runs, so the setup file is written or
        // deleted each time to reach the wanted state.
        string folder = Path.Combine(Path.GetTempPath(), "JaltaTiaTests", withSetupFile ? "setup" : "empty");
        Directory.CreateDirectory(folder);
        string setupFile = Path.Combine(folder, Const.SETUP_FILE);
        if (withSetupFile) File.WriteAllText(setupFile, "");
        else File.Delete(setupFile);
        return folder;
    }

    [Fact]
    public void InstallAddsTheProfileAndUninstallRemovesIt()
    {
        // PDFCreator counts as installed at the wanted version (Mono's registry emulation), so no setup runs.
        using (var key = Const.HKLM.CreateSubKey(Const.PDFCREATOR_KEY + "Program"))
            key.SetValue("ApplicationVersion", Const.PDFCREATOR_VERSION);
        try
        {
            var installer = new PrinterInstaller(SetupFolder(true));
            Assert.True(installer.Install("i", out int code));
            Assert.Equal(0, code);
            Assert.True(PrinterInstaller.ObjectClsPdfCreatorClass.cProfileExists(Const.PROFIL_NAME));

            Assert.True(installer.Install("u", out code));
            Assert.Equal(0, code);
            Assert.False(PrinterInstaller.ObjectClsPdfCreatorClass.cProfileExists(Const.PROFIL_NAME));
        }
        finally
        {
            // Removes the whole PDFCreator key; false means a missing key raises no error.
            Const.HKLM.DeleteSubKeyTree(Const.PDFCREATOR_KEY, false);
        }
    }

    [Fact]
    public void InstallWithoutTheSetupFileGivesMinus3()
    {
        Assert.False(new PrinterInstaller(SetupFolder(false)).Install("i", out int code));
        Assert.Equal(-3, code);
    }
}
