/*
 * Gathers feedback and diagnostics into a ReportSerializer and writes them with a checksum to a
 * new temp folder. It then launches an external reporter executable with that folder's path as its
 * argument. Initial entries hold the metadata, the text and an optional thumbnail; Archive entries
 * hold the log, save data and settings file. The reporter user name is a static field: initialize
 * loads it from PlayerPrefs, it gets a localized default when none is stored, and
 * updateReportUserName saves it.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class ReportUtility {

    public static void initialize() {
        // A stored empty name is ignored and the current value is kept.
        string server_username = PlayerPrefs.GetString(REPORT_USER_NAME_ID);
        if (!String.IsNullOrEmpty(server_username)) {
            userName = server_username;
        }
    }

    public static void setupLocalizedDefaultUserName() {
        if (!PlayerPrefs.HasKey(REPORT_USER_NAME_ID)) {
            // Runs only when no name was ever stored, so it doesn't replace a saved name.
            userName = PoMgr._po("REPORT_ANONYMOUS_ROBOT", "Anonymous Robot");
        }
    }

    public enum ReportType : int {
        Feedback = 0,
        Error = 1,
        Desync = 2,
    }

    public static void submitReport(string feedbackText, int smileyState, 
		ReportType reportType, byte[] thumbnailImageByteArray, byte[] saveGameByteArray) {
        
        // feedbackText must not be null, since Replace is called on it; the checksum is computed
        // from this hex form.
        var report_text_hex = toHexString( feedbackText.Replace('\v','\n') ); // convert vertical tabs to new lines.
        
        var feedback_username = getReportUserName();
        var report_serializer = new ReportSerializer();
        {
            // get playTime
            ulong playTimeSeconds;
            GameRoot.tryGetplayedTimeTotalSeconds(out playTimeSeconds);
            string playTimeHours;
            {
                // Seconds become hours with at most one decimal: 5400 gives "1.5" and 3600 gives
                // "1".
                var playTimeHoursFloat = (float)playTimeSeconds / 3600.0f;
                playTimeHours = playTimeHoursFloat.ToString("0.#");
            }
            
            bool isUsingMods = (ExternalModDetector.isUsingMods || 
				RENMETIX.ModKit.ModManager.hasAttemptedToLoadAnyMods() );
   
            // initial entry
            report_serializer.Add( ReportEntryType.Initial, "feedback_type", ((int)reportType).ToString() );
            report_serializer.Add( ReportEntryType.Initial, "feedback_username", feedback_username );
            report_serializer.Add( ReportEntryType.Initial, "feedback_smiley", smileyState.ToString() ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_is_experimental", ( BuildInfo.isExperimental ? 1 : 0 ).ToString() ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_is_demo", ( BuildInfo.isDemo ? 1 : 0 ).ToString() ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_platform", AppVersion.GetPlatform() ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_is_using_mods", ( isUsingMods ? 1 : 0 ).ToString() ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_play_time", playTimeHours ?? ""  );
            report_serializer.Add( ReportEntryType.Initial, "feedback_version_major", ResourceDB.resourceLinker.version_major.ToString() ); 
            report_serializer.Add( ReportEntryType.Initial, "feedback_version_minor", ResourceDB.resourceLinker.version_minor.ToString() ); 
            report_serializer.Add( ReportEntryType.Initial, "feedback_version_revision", ResourceDB.resourceLinker.version_revision.ToString() );
            report_serializer.Add( ReportEntryType.Initial, "feedback_changelist", AppVersion.GetRevision().ToString() ); 

            report_serializer.Add( ReportEntryType.Initial, "feedback_text_hex", report_text_hex);
            report_serializer.Add( ReportEntryType.Initial, "feedback_text", feedbackText );
            if ( thumbnailImageByteArray != null )
            {
                report_serializer.Add( ReportEntryType.Initial, "feedback_thumbnail", thumbnailImageByteArray );
            }
              
            // archive entry
            report_serializer.Add( ReportEntryType.Archive, "feedback_type", ((int)reportType).ToString() );
            string unity_log_text;
            if ( tryGetUnityLogFile( out unity_log_text ) )
            {
                report_serializer.Add( ReportEntryType.Archive, "feedback_log", unity_log_text );
            }            

            if ( saveGameByteArray != null ) {
                report_serializer.Add(ReportEntryType.Archive, "feedback_save", saveGameByteArray);
            }

            string settingsPath;
            if ( SaveManager.tryGetSettingsPath(out settingsPath) ) {
                
                // If the settings file can't be read, a warning is logged and the report goes on
                // without it.
                try {
                    if (File.Exists(settingsPath)) {
                        report_serializer.Add(ReportEntryType.Archive, "feedback_settings_cfg", File.ReadAllBytes(settingsPath));
                    }
                }
                catch (Exception e) {
                    Debug.LogWarning(e);
                }
            }
        }        

        // CHECKSUM        
        long checksum = 547933519L;
        {
            // Only the smiley, the version numbers and the hex text feed the sum. Smiley 1 adds (1
            // + 23463) * 17 = 398888, and each hex char adds its code times 4243, so '4' (code 52)
            // adds 220636. The XOR is applied once, after all the sums.
            checksum += ( (long)smileyState + 23463L ) * 17L;
            checksum += 3649346L * ResourceDB.resourceLinker.version_major;
            checksum += 9084363L * ResourceDB.resourceLinker.version_minor;
            checksum += 9835466L * ResourceDB.resourceLinker.version_revision;

            foreach ( char c in report_text_hex )
            {
                checksum += (long)( c ) * 4243L;
            }
            checksum ^= 657584234485188166L;
        }

        // DUMP DATA TO REPORT FOLDER
        string tempFolderPath;
        {
            // GetRandomFileName gives a new folder name under the temp path; SaveTo creates the
            // folder.
            tempFolderPath = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            report_serializer.SaveTo( tempFolderPath, checksum );
        }

        // OPEN CLIENT

        {
            // If the executable is missing, its path is posted through ReportUploader and the
            // method returns, leaving the temp folder in place.
            string exePath = Path.Combine( Application.streamingAssetsPath, "FoundryBugReporter", "FoundryBugReporter.exe" );
            if ( !File.Exists( exePath ) ) {
                ReportUploader.logReportSuccessOrFailure( exePath + " does not exist!" );
                return;
            }
            // The folder path is quoted so a temp path with spaces stays one argument.
            RENMETIX.StartExternalProcess.Start(exePath + " \"" + tempFolderPath + "\"", Directory.GetCurrentDirectory(), true);
        }
    }
    static readonly string REPORT_USER_NAME_ID = "report_user_name";

    public static string getReportUserName() { return userName; }
    /// <summary>
    /// Null, empty or unchanged names are ignored; a new name is saved to PlayerPrefs at once.
    /// </summary>
    public static void updateReportUserName( string newUserName ) {
        if (!String.IsNullOrEmpty(newUserName) && newUserName != userName) {
            userName = newUserName;
            PlayerPrefs.SetString(REPORT_USER_NAME_ID, userName);
            PlayerPrefs.Save();
        }
    }
    static string userName = "Anonymous Robot";

    public static string toHexString( string str )
    {
        // by default base 16.

        StringBuilder sb = new StringBuilder();

        // Encoding.Unicode gives UTF-16 little-endian, two bytes per char, each as two uppercase
        // hex digits, so "A" becomes "4100".
        foreach (byte b in Encoding.Unicode.GetBytes(str))
            sb.Append(b.ToString("X2"));

        return sb.ToString();
    }

    public static bool tryGetUnityLogFile( out string logFileText  )
    {
        // DUMP LOG FILE
        string logFileName = Environment.GetEnvironmentVariable("USERPROFILE") + @"\AppData\LocalLow\" + Application.companyName + @"\" + Application.productName +  @"\Player.log";
        // A dedicated server uses its own log file, which is flushed before it is read below.
        if ( GlobalStateManager.isDedicatedServer ) {
            logFileName = GlobalStateManager.getDedicatedServerLogFileLocation();
            GlobalStateManager.flushDedicatedServerLogFile();
        }
        
        string[] args = System.Environment.GetCommandLineArgs();
        // A -logFile argument followed by an existing path overrides the default. A trailing
        // -logFile with no value, or one naming a missing file, is skipped, and the last valid one
        // wins.
        for (int i = 0; i < args.Length; i++)
        {
            if ( args[i] != "-logFile" )   // only try this if the user actually specified their own log file.
                continue; 

            if ( i >= args.Length-1 ) 
                continue; 

            var logFileTest = args[i+1];

            // make sure log exists.
            if ( File.Exists(logFileTest) == false )
            {
                Debug.Log( "Log file seems to be set to " + logFileTest + " but that file does not exist.");
                continue;
            }
            
            Debug.Log("Using overriden log file path: " + logFileTest );
            logFileName = logFileTest;
        }
        
        if ( File.Exists( logFileName ) )
        {
            var newLogFileName = logFileName + ".tmp";
            // The log is copied to a .tmp file beside it, and the text is read from the copy
            // before the copy is deleted; an existing .tmp is overwritten.
            File.Copy( logFileName, newLogFileName, true );
            logFileText = File.ReadAllText( newLogFileName );
            File.Delete( newLogFileName );
            return true;
        }
        else
        {
            // The error text is still returned through the out parameter, but submitReport adds
            // the log only when true is returned.
            logFileText = "ERROR: File does not exists" + logFileName;
            return false;
        }
    }
}
