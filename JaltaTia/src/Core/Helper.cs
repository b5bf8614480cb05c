/*
 * Creates, removes and inspects PDFCreator print profiles through the shared
 * PrinterInstaller.ObjectClsPdfCreatorClass object and through the registry. AddProfil first
 * clears away any profile that already has the requested name. It then fills a new options object
 * with fixed settings and registers it. DeleteProfil repeats that same clear-out step on its own.
 * AddProfil and GetCurrentVersion choose paths or registry keys from Const.OS_TYPE, where "86" and
 * "64" select the 32-bit and 64-bit layouts. Every method catches all exceptions, logs them and
 * returns false or null instead of throwing.
 */
using JaltaTia.OBVPCommon;
using Microsoft.Win32;
using System;
using OPI;

namespace JaltaTia.Core
{
    /// <summary>
    /// All state comes from PrinterInstaller.ObjectClsPdfCreatorClass and Const; the class keeps
    /// none of its own, so its static methods can be called in any order.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Returns true only when cAddProfile accepts the new profile; an exception at any step is
        /// logged and gives false. autoSavePath becomes the auto-save directory, and the profile
        /// switches auto-save on.
        /// </summary>
        public static bool AddProfil(string profilName, string autoSavePath)
        {
            try
            {
                LogFileManager.Debug("début AddProfil :" + profilName, typeof(Helper));
                // An existing profile with the same name is removed first, so the add at the end
                // never meets a name that is already taken.
                if (PrinterInstaller.ObjectClsPdfCreatorClass.cProfileExists(profilName))
                {
                    // When a plain delete fails, the profile is renamed to the name plus a GUID
                    // and that copy is deleted. The add goes ahead whatever the rename and the
                    // second delete return.
                    if (!PrinterInstaller.ObjectClsPdfCreatorClass.cDeleteProfile(profilName))
                    {
                        //l'utilisateur courant a utilisé avant l'imprimante
                        //on renome le profil
                        string newName = profilName + Guid.NewGuid();
                        PrinterInstaller.ObjectClsPdfCreatorClass.cRenameProfile(profilName, newName);
                        PrinterInstaller.ObjectClsPdfCreatorClass.cDeleteProfile(newName);
                    }
                }
                // Starts from a new options object, so every property that is not set below keeps
                // the object's initial value.
                PDFCreator.clsPDFCreatorOptions profil = new PDFCreator.clsPDFCreatorOptions();
                //conversion pdf  
                LogFileManager.Info("début ajout des clés dans la base des registres", typeof(Helper));
                // Only "86" and "64" set the Ghostscript directories; any other OS_TYPE value,
                // including null, leaves all four at their initial values and carries on.
                switch (Const.OS_TYPE)
                {
                    //on gère le 32 bits
                    case "86":
                        profil.DirectoryGhostscriptBinaries = @"C:\Program Files\PDFCreator\gs\gs9.00\bin\";
                        profil.DirectoryGhostscriptFonts = @"C:\Program Files\PDFCreator\gs\fonts";
                        profil.DirectoryGhostscriptLibraries = @"C:\Program Files\PDFCreator\gs\gs9.00\lib";
                        profil.DirectoryGhostscriptResource = @"C:\Program Files\PDFCreator\gs\gs9.00\Resource";
                        break;
                    //on gère le 64 bits
                    case "64":
                        profil.DirectoryGhostscriptBinaries = @"C:\Program Files (x86)\PDFCreator\GS9.02\gs9.02\Bin";
                        // The 64-bit branch leaves the fonts and resource directories empty, while
                        // the 32-bit branch fills all four.
                        profil.DirectoryGhostscriptFonts = "";
                        profil.DirectoryGhostscriptLibraries = @"C:\Program Files (x86)\PDFCreator\GS9.02\gs9.02\Lib";
                        profil.DirectoryGhostscriptResource = "";
                        break;
                }

                profil.Counter = 1;
                // With height 842 and width 595 points and "a4" as the paper size, the device page
                // is A4 in portrait orientation (height greater than width).
                profil.DeviceHeightPoints = 842.0;
                profil.DeviceWidthPoints = 595.0;
                profil.OnePagePerFile = 0;
                profil.Papersize = "a4";
                profil.StampFontColor = "#FF0000";
                profil.StampFontname = "Arial";
                profil.StampFontsize = 48;
                profil.StampOutlineFontthickness = 0;
                profil.StampString = "";
                profil.StampUseOutlineFont = 1;
                profil.StandardAuthor = "";
                profil.StandardCreationdate = "";
                profil.StandardDateformat = "YYYYMMDDHHNNSS";
                profil.StandardKeywords = "";
                profil.StandardMailDomain = "";
                profil.StandardModifydate = "";
                profil.StandardSaveformat = 0;
                profil.StandardSubject = "";
                profil.StandardTitle = "";
                profil.UseCreationDateNow = 0;
                profil.UseCustomPaperSize = "0";
                profil.UseFixPapersize = 0;
                profil.UseStandardAuthor = 0;
                profil.BMPColorscount = 1;
                profil.BMPResolution = 150;
                profil.JPEGColorscount = 0;
                profil.JPEGQuality = 75;
                profil.JPEGResolution = 150;
                profil.PCLColorsCount = 0;
                profil.PCLResolution = 150;
                profil.PCXColorscount = 0;
                profil.PCXResolution = 150;
                profil.PNGColorscount = 0;
                profil.PNGResolution = 150;
                profil.PSDColorsCount = 0;
                profil.PSDResolution = 150;
                profil.RAWColorsCount = 0;
                profil.RAWResolution = 150;
                profil.SVGResolution = 72;
                profil.TIFFColorscount = 0;
                profil.TIFFResolution = 150;
                profil.PDFColorsCMYKToRGB = 0;
                profil.PDFColorsColorModel = 1;
                profil.PDFColorsPreserveHalftone = 0;
                profil.PDFColorsPreserveOverprint = 1;
                profil.PDFColorsPreserveTransfer = 1;
                // Colour, grey and mono compression below share the same pattern: compression on,
                // choice 0, resampling off, with fixed JPEG factors and resolutions of 300, 300
                // and 1200.
                profil.PDFCompressionColorCompression = 1;
                profil.PDFCompressionColorCompressionChoice = 0;
                profil.PDFCompressionColorCompressionJPEGHighFactor = 0.9;
                profil.PDFCompressionColorCompressionJPEGLowFactor = 0.25;
                profil.PDFCompressionColorCompressionJPEGManualFactor = 3.0;
                profil.PDFCompressionColorCompressionJPEGMaximumFactor = 2.0;
                profil.PDFCompressionColorCompressionJPEGMediumFactor = 0.5;
                profil.PDFCompressionColorCompressionJPEGMinimumFactor = 0.1;
                profil.PDFCompressionColorResample = 0;
                profil.PDFCompressionColorResampleChoice = 0;
                profil.PDFCompressionColorResolution = 300;
                profil.PDFCompressionGreyCompression = 1;
                profil.PDFCompressionGreyCompressionChoice = 0;
                profil.PDFCompressionGreyCompressionJPEGHighFactor = 0.9;
                profil.PDFCompressionGreyCompressionJPEGLowFactor = 0.25;
                profil.PDFCompressionGreyCompressionJPEGManualFactor = 3.0;
                profil.PDFCompressionGreyCompressionJPEGMaximumFactor = 2.0;
                profil.PDFCompressionGreyCompressionJPEGMediumFactor = 0.5;
                profil.PDFCompressionGreyCompressionJPEGMinimumFactor = 0.1;
                profil.PDFCompressionGreyResample = 0;
                profil.PDFCompressionGreyResampleChoice = 0;
                profil.PDFCompressionGreyResolution = 300;
                profil.PDFCompressionMonoCompression = 1;
                profil.PDFCompressionMonoCompressionChoice = 0;
                profil.PDFCompressionMonoResample = 0;
                profil.PDFCompressionMonoResampleChoice = 0;
                profil.PDFCompressionMonoResolution = 1200;
                profil.PDFCompressionTextCompression = 1;
                profil.PDFFontsEmbedAll = 1;
                profil.PDFFontsSubSetFonts = 1;
                profil.PDFFontsSubSetFontsPercent = 100;
                profil.PDFGeneralASCII85 = 0;
                profil.PDFGeneralAutorotate = 2;
                profil.PDFGeneralCompatibility = 2;
                profil.PDFGeneralDefault = 0;
                profil.PDFGeneralOverprint = 0;
                profil.PDFGeneralResolution = 600;
                profil.PDFOptimize = 0;
                profil.PDFUpdateMetadata = 1;
                profil.PDFAes128Encryption = 0;
                profil.PDFAllowAssembly = 0;
                profil.PDFAllowDegradedPrinting = 0;
                profil.PDFAllowFillIn = 0;
                profil.PDFAllowScreenReaders = 0;
                profil.PDFDisallowCopy = 1;
                profil.PDFDisallowModifyAnnotations = 0;
                profil.PDFDisallowModifyContents = 0;
                profil.PDFDisallowPrinting = 0;
                profil.PDFEncryptor = 0;
                profil.PDFHighEncryption = 0;
                profil.PDFLowEncryption = 1;
                profil.PDFOwnerPass = 1;
                profil.PDFOwnerPasswordString = "";
                profil.PDFUserPass = 0;
                profil.PDFUserPasswordString = "";
                profil.PDFUseSecurity = 0;
                profil.PDFSigningMultiSignature = 0;
                profil.PDFSigningPFXFile = "";
                profil.PDFSigningPFXFilePassword = "";
                profil.PDFSigningSignatureContact = "";
                profil.PDFSigningSignatureLeftX = 100.0;
                profil.PDFSigningSignatureLeftY = 100.0;
                profil.PDFSigningSignatureLocation = "";
                profil.PDFSigningSignatureOnPage = 1;
                profil.PDFSigningSignatureReason = "";
                profil.PDFSigningSignatureRightX = 200.0;
                profil.PDFSigningSignatureRightY = 200.0;
                profil.PDFSigningSignatureVisible = 0;
                profil.PDFSigningSignPDF = 0;
                profil.EPSLanguageLevel = 2;
                profil.PSLanguageLevel = 2;
                profil.AdditionalGhostscriptParameters = "";
                profil.AdditionalGhostscriptSearchpath = "";
                profil.AddWindowsFontpath = 1;
                profil.AllowSpecialGSCharsInFilenames = 1;
                // Auto-save writes to the caller's directory. The file name is built from the
                // <DateTime> and <REDMON_USER> placeholders, which are stored as literal tokens in
                // the profile.
                profil.AutosaveDirectory = autoSavePath;
                profil.AutosaveFilename = "<DateTime>_<REDMON_USER>";
                profil.AutosaveFormat = 0;
                profil.AutosaveStartStandardProgram = 0;
                profil.ClientComputerResolveIPAddress = 0;
                profil.DisableEmail = 0;
                profil.DontUseDocumentSettings = 0;
                // The three verbatim pieces are joined into one string, so every backslash and
                // pipe reaches the profile exactly as typed.
                profil.FilenameSubstitutions = @"Microsoft Word - |\.docx|\.doc|\" +
                @"Microsoft Excel - |\.xlsx|\.xls|\" +
                @"Microsoft PowerPoint - |\.pptx|\.ppt|";
                profil.FilenameSubstitutionsOnlyInTitle = 1;
                profil.Language = "french";
                profil.LastSaveDirectory = @"C:\PDFs\<REDMON_MACHINE>\<REDMON_USER>";
                profil.LastUpdateCheck = "20111202";
                profil.Logging = 0;
                profil.LogLines = 100;
                profil.NoConfirmMessageSwitchingDefaultprinter = 0;
                profil.NoProcessingAtStartup = 0;
                profil.NoPSCheck = 0;
                profil.OptionsDesign = 0;
                profil.OptionsEnabled = 1;
                profil.OptionsVisible = 1;
                profil.PrintAfterSaving = 0;
                profil.PrintAfterSavingBitsPerPixel = 2;
                profil.PrintAfterSavingDuplex = 0;
                profil.PrintAfterSavingMaxResolution = 600;
                profil.PrintAfterSavingMaxResolutionEnabled = 0;
                profil.PrintAfterSavingNoCancel = 0;
                profil.PrintAfterSavingPrinter = "";
                profil.PrintAfterSavingQueryUser = 0;
                profil.PrintAfterSavingTumble = 0;
                profil.PrinterStop = 0;
                // Unlike the Ghostscript switch above, this test has a fallback: every value other
                // than "86" gets the Program Files (x86) temp path. A null OS_TYPE makes Equals
                // throw here, and the catch then returns false.
                if (Const.OS_TYPE.Equals("86"))
                    profil.PrinterTemppath = @"C:\Program Files\PDFCreator\Temp\";
                else
                    profil.PrinterTemppath = @"C:\Program Files (x86)\PDFCreator\Temp\";
                profil.ProcessPriority = 1;
                profil.ProgramFont = "MS Sans Serif";
                profil.ProgramFontCharset = 0;
                profil.ProgramFontSize = 8;
                profil.RemoveAllKnownFileExtensions = 1;
                profil.RemoveSpaces = 1;
                profil.RunProgramAfterSaving = 0;
                profil.RunProgramAfterSavingProgramname = "";
                profil.RunProgramAfterSavingProgramParameters = "\"<OutputFilename>\"";
                profil.RunProgramAfterSavingWaitUntilReady = 1;
                profil.RunProgramAfterSavingWindowstyle = 1;
                profil.RunProgramBeforeSaving = 0;
                profil.RunProgramBeforeSavingProgramname = "";
                profil.RunProgramBeforeSavingProgramParameters = "\"<TempFilename>\"";
                profil.RunProgramBeforeSavingWindowstyle = 1;
                profil.SaveFilename = "<Title>";
                profil.SendEmailAfterAutoSaving = 0;
                profil.SendMailMethod = 0;
                profil.ShowAnimation = 1;
                profil.StartStandardProgram = 1;
                profil.Toolbars = 1;
                profil.UpdateInterval = 0;
                // These two flags, together with AutosaveDirectory set above, make the profile use
                // autoSavePath for output.
                profil.UseAutosave = 1;
                profil.UseAutosaveDirectory = 1;
                LogFileManager.Info("fin ajout des clés dans la base des registres", typeof(Helper));
                // The method's result is exactly cAddProfile's result. A false from it is returned
                // without any error log, unlike an exception.
                return PrinterInstaller.ObjectClsPdfCreatorClass.cAddProfile(profilName, profil);
            }catch(Exception e)
            {
                // Any exception, including one from the earlier clear-out of an existing profile,
                // ends here with the profile name logged and a false result.
                LogFileManager.Error("Echec lors de l'ajout du profil " + profilName, typeof(Helper),e);
                return false;
            }
            
        }

        /// <summary>
        /// Returns true when no profile with that name exists or the direct delete succeeds. Only
        /// when the direct delete fails does the result come from deleting the GUID-renamed copy.
        /// Exceptions are logged and give false.
        /// </summary>
        public static bool DeleteProfil(string profilName)
        {
            try
            {
                LogFileManager.Debug("début DeleteProfil :[" + profilName + "]", typeof(Helper));
                if (PrinterInstaller.ObjectClsPdfCreatorClass.cProfileExists(profilName))
                {
                    if (!PrinterInstaller.ObjectClsPdfCreatorClass.cDeleteProfile(profilName))
                    {
                        //l'utilisateur courant a utilisé avant l'imprimante
                        //on renome le profil
                        string newName = profilName + Guid.NewGuid();
                        // Same rename-then-delete fallback as AddProfil. The rename's own result
                        // is not looked at, so the answer rests only on the second delete.
                        PrinterInstaller.ObjectClsPdfCreatorClass.cRenameProfile(profilName, newName);
                        return PrinterInstaller.ObjectClsPdfCreatorClass.cDeleteProfile(newName);
                    }
                }

            }catch(Exception e)
            {
                LogFileManager.Error("Echec lors de la suppression du profil " + profilName, typeof(Helper), e);
                return false;
            }
            // Reached both when the profile was absent and when the first delete succeeded, so
            // callers get true in both cases and cannot tell them apart.
            return true;
            
        }

        /// <summary>
        /// Returns the ApplicationVersion value as a string. It returns null when OS_TYPE is null,
        /// empty or neither "86" nor "64", when the key is missing, or when reading fails.
        /// </summary>
        public static String GetCurrentVersion()
        {
            try
            {
                LogFileManager.Debug("début GetCurrentVersion", typeof(Helper));
                RegistryKey registryKey = null;
                if (!string.IsNullOrEmpty(Const.OS_TYPE))
                {
                    switch (Const.OS_TYPE)
                    {
                        case "86":
                            // The key is opened read-only. The 64-bit case looks under
                            // Wow6432Node, matching the Program Files (x86) paths that AddProfil
                            // uses for that layout.
                            registryKey = Const.HKLM.OpenSubKey(@"SOFTWARE\PDFCreator\Program\", false);
                            break;
                        case "64":
                            registryKey = Const.HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\PDFCreator\Program\", false);
                            break;
                    }
                    // If the key exists but has no ApplicationVersion value, GetValue returns null
                    // and ToString throws; the catch below then logs the error and returns null.
                    if (registryKey != null)
                        return registryKey.GetValue("ApplicationVersion").ToString();
                }
                return null;
            }catch(Exception e) {

                LogFileManager.Error("Echec lors de la récupération de la version installée de PDFCreator", typeof(Helper), e);
                return null;
            }
            
        }
    }
}
