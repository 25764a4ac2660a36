/*
 * Collects named text and byte entries in two groups chosen by ReportEntryType and writes them to
 * a folder. The folder gets checksum.txt at its root and one subfolder per group, named after the
 * enum value. Each key is written there as key.bin or key.txt.
 */
using System.IO;
using System.Collections.Generic;

internal class ReportSerializer
{
    /// <summary>
    /// Slots 0 and 1 hold one group each; an entry type that casts outside 0..1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    Dictionary<string, byte[]>[] byteEntries = new Dictionary<string, byte[]>[2];
    Dictionary<string, string>[] textEntries = new Dictionary<string, string>[2];

    public ReportSerializer() {
        for (int i = 0; i < byteEntries.Length; ++i ) {
            byteEntries[i] = new Dictionary<string, byte[]>();
            textEntries[i] = new Dictionary< string, string>();

        }
    }

    public void Add(ReportEntryType entryType, string key, string text ) {
        // Adding a key again replaces the earlier value; keys become file names in SaveTo.
        textEntries[ (int)entryType][key] = text;
    }
    
    public void Add( ReportEntryType entryType, string key, byte[] data ) {
        byteEntries[ (int)entryType][key] = data;        
    }

    public void SaveTo( string folderPath, long checksum  )
    {
        if( !Directory.Exists( folderPath ) ) {
            Directory.CreateDirectory( folderPath );
        }

        var checksum_fname = Path.Combine( folderPath, "checksum.txt" );
        File.WriteAllText( checksum_fname, checksum.ToString() );

        for (int i = 0; i < 2; ++i )
        {
            var entryType = (ReportEntryType)i;
            var entryFolderPath = Path.Combine( folderPath, entryType.ToString() );
            if ( !Directory.Exists( entryFolderPath ) ) {
                Directory.CreateDirectory( entryFolderPath );
            }

            // save byte data
            foreach (var keyValue in byteEntries[i])
            {
                File.WriteAllBytes( Path.Combine( entryFolderPath, keyValue.Key + ".bin" ), keyValue.Value );
            }

            // save text data
            foreach (var keyValue in textEntries[i])
            {
                File.WriteAllText( Path.Combine( entryFolderPath, keyValue.Key + ".txt" ), keyValue.Value );
            }
        }
    }
}
