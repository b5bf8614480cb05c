// A stand-in for the options object of the PDFCreator COM host, not the real thing: plain fields
// holding the conversion-profile settings the callers set.
namespace PDFCreator
{
    public class clsPDFCreatorOptions
    {
        public double DeviceHeightPoints, DeviceWidthPoints, PDFCompressionColorCompressionJPEGHighFactor,
            PDFCompressionColorCompressionJPEGLowFactor, PDFCompressionColorCompressionJPEGManualFactor,
            PDFCompressionColorCompressionJPEGMaximumFactor, PDFCompressionColorCompressionJPEGMediumFactor,
            PDFCompressionColorCompressionJPEGMinimumFactor, PDFCompressionGreyCompressionJPEGHighFactor,
            PDFCompressionGreyCompressionJPEGLowFactor, PDFCompressionGreyCompressionJPEGManualFactor,
            PDFCompressionGreyCompressionJPEGMaximumFactor, PDFCompressionGreyCompressionJPEGMediumFactor,
            PDFCompressionGreyCompressionJPEGMinimumFactor, PDFSigningSignatureLeftX,
            PDFSigningSignatureLeftY, PDFSigningSignatureRightX, PDFSigningSignatureRightY;
        public string AdditionalGhostscriptParameters, AdditionalGhostscriptSearchpath, AutosaveDirectory,
            AutosaveFilename, DirectoryGhostscriptBinaries, DirectoryGhostscriptFonts,
            DirectoryGhostscriptLibraries, DirectoryGhostscriptResource, FilenameSubstitutions, Language,
            LastSaveDirectory, LastUpdateCheck, PDFOwnerPasswordString, PDFSigningPFXFile,
            PDFSigningPFXFilePassword, PDFSigningSignatureContact, PDFSigningSignatureLocation,
            PDFSigningSignatureReason, PDFUserPasswordString, Papersize, PrintAfterSavingPrinter,
            PrinterTemppath, ProgramFont, RunProgramAfterSavingProgramParameters,
            RunProgramAfterSavingProgramname, RunProgramBeforeSavingProgramParameters,
            RunProgramBeforeSavingProgramname, SaveFilename, StampFontColor, StampFontname, StampString,
            StandardAuthor, StandardCreationdate, StandardDateformat, StandardKeywords, StandardMailDomain,
            StandardModifydate, StandardSubject, StandardTitle, UseCustomPaperSize;
        public int AddWindowsFontpath, AllowSpecialGSCharsInFilenames, AutosaveFormat,
            AutosaveStartStandardProgram, BMPColorscount, BMPResolution, ClientComputerResolveIPAddress,
            Counter, DisableEmail, DontUseDocumentSettings, EPSLanguageLevel,
            FilenameSubstitutionsOnlyInTitle, JPEGColorscount, JPEGQuality, JPEGResolution, LogLines, Logging,
            NoConfirmMessageSwitchingDefaultprinter, NoPSCheck, NoProcessingAtStartup, OnePagePerFile,
            OptionsDesign, OptionsEnabled, OptionsVisible, PCLColorsCount, PCLResolution, PCXColorscount,
            PCXResolution, PDFAes128Encryption, PDFAllowAssembly, PDFAllowDegradedPrinting, PDFAllowFillIn,
            PDFAllowScreenReaders, PDFColorsCMYKToRGB, PDFColorsColorModel, PDFColorsPreserveHalftone,
            PDFColorsPreserveOverprint, PDFColorsPreserveTransfer, PDFCompressionColorCompression,
            PDFCompressionColorCompressionChoice, PDFCompressionColorResample,
            PDFCompressionColorResampleChoice, PDFCompressionColorResolution, PDFCompressionGreyCompression,
            PDFCompressionGreyCompressionChoice, PDFCompressionGreyResample, PDFCompressionGreyResampleChoice,
            PDFCompressionGreyResolution, PDFCompressionMonoCompression, PDFCompressionMonoCompressionChoice,
            PDFCompressionMonoResample, PDFCompressionMonoResampleChoice, PDFCompressionMonoResolution,
            PDFCompressionTextCompression, PDFDisallowCopy, PDFDisallowModifyAnnotations,
            PDFDisallowModifyContents, PDFDisallowPrinting, PDFEncryptor, PDFFontsEmbedAll,
            PDFFontsSubSetFonts, PDFFontsSubSetFontsPercent, PDFGeneralASCII85, PDFGeneralAutorotate,
            PDFGeneralCompatibility, PDFGeneralDefault, PDFGeneralOverprint, PDFGeneralResolution,
            PDFHighEncryption, PDFLowEncryption, PDFOptimize, PDFOwnerPass, PDFSigningMultiSignature,
            PDFSigningSignPDF, PDFSigningSignatureOnPage, PDFSigningSignatureVisible, PDFUpdateMetadata,
            PDFUseSecurity, PDFUserPass, PNGColorscount, PNGResolution, PSDColorsCount, PSDResolution,
            PSLanguageLevel, PrintAfterSaving, PrintAfterSavingBitsPerPixel, PrintAfterSavingDuplex,
            PrintAfterSavingMaxResolution, PrintAfterSavingMaxResolutionEnabled, PrintAfterSavingNoCancel,
            PrintAfterSavingQueryUser, PrintAfterSavingTumble, PrinterStop, ProcessPriority,
            ProgramFontCharset, ProgramFontSize, RAWColorsCount, RAWResolution, RemoveAllKnownFileExtensions,
            RemoveSpaces, RunProgramAfterSaving, RunProgramAfterSavingWaitUntilReady,
            RunProgramAfterSavingWindowstyle, RunProgramBeforeSaving, RunProgramBeforeSavingWindowstyle,
            SVGResolution, SendEmailAfterAutoSaving, SendMailMethod, ShowAnimation, StampFontsize,
            StampOutlineFontthickness, StampUseOutlineFont, StandardSaveformat, StartStandardProgram,
            TIFFColorscount, TIFFResolution, Toolbars, UpdateInterval, UseAutosave, UseAutosaveDirectory,
            UseCreationDateNow, UseFixPapersize, UseStandardAuthor;
    }
}
