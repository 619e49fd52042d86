namespace FlowInspector3
{
    /// <summary>
    /// The recent files and the paths of the data files.
    /// </summary>
    public static partial class Globals
    {
        /// <summary>
        /// The files opened last, newest first; MainWindow loads it from and saves it to
        /// GetApplicationRecentFileListXMLFileName. RecentFileList[0] is the open file.
        /// </summary>
        public static RecentFiles RecentFilesObject_Current = new RecentFiles();

        /// <summary>The file a download is saved to, named by MainWindow before the save.</summary>
        public static string DLF2_XML_FileFromDownload_FullPath = "";
        public static string DLF1_XML_FileFromDownload_FullPath = "";

        public static string GetApplicationRecentFileListXMLFileName()
        {
            return GetApplicationDataFilePath("FlowInspector3.RecentFiles.xml");
        }
    }
}
