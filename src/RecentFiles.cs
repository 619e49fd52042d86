/*
 * Keeps two newest-first recent-file lists, one of paths and one of MeterFileInformation entries.
 * Adding a file inserts it at the front of both, removes older duplicates and trims the list.
 * AddFileToRecentFileInfos updates the info list first and then the path list. Both lists stay
 * null until the first add or ClearAllRecentFiles.
 */
using System;
using System.Collections.Generic;

namespace FlowInspector3
{
    public partial class RecentFiles
    {
        public const int MAX_RECENT_FILES = 10;

        private List<String> _recentFiles;
        private List<MeterFileInformation> _recentFileInfos;

        /// <summary>
        /// Returns the stored list itself, so callers and bound controls share and see later edits
        /// to the same instance.
        /// </summary>
        public List<String> RecentFileList
        {
            get { return _recentFiles; }
            set { _recentFiles = value; }
        }

        public List<MeterFileInformation> RecentFileInfos
        {
            get { return _recentFileInfos; }
            set { _recentFileInfos = value; }
        }

        public RecentFiles()
        {
        }

        /// <summary>
        /// Replaces both lists with new instances instead of clearing them, so anything still
        /// holding the old references keeps the old contents.
        /// </summary>
        public void ClearAllRecentFiles()
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                _recentFiles = new List<string>();
                _recentFileInfos = new List<MeterFileInformation>();
            }
            catch (Exception ex)
            {
                LogFile.LogError(methodName, ex, false, false, false);
                return;
            }
        }

        public void AddFileToRecentFileInfos(string FilePath, string MeterNumber, string MeterID, string MeterType, string StartDate, string EndDate, int Values, int Events)
        {
            if (_recentFileInfos == null)
            {
                _recentFileInfos = new List<MeterFileInformation>();
            }
            // The new entry sits at index 0 and the search starts at 1, so only older duplicates
            // are found. Example: [B, A, C] plus A becomes [A, B, A, C]; IndexOfSpecificFile(A, 1)
            // returns 2, which is removed, and the next search returns -1.
            _recentFileInfos.Insert(0, new MeterFileInformation(FilePath, MeterNumber, MeterID, Utilities.GetMeterTypeShortDescription(MeterType), StartDate, EndDate, Values, Events));

            bool Done = false;
            while (!Done)
            {
                int currentIndex = IndexOfSpecificFile(FilePath, 1);
                if (currentIndex > 0)
                    _recentFileInfos.RemoveAt(currentIndex);
                // The loop ends on -1; since searching starts at 1, 0 never comes back.
                Done = (currentIndex <= 0);
            }
            // Trimming starts only once the list is more than 10 entries past the limit. With
            // MAX_RECENT_FILES 10 and the count 21, RemoveRange(10, 11) leaves the 10 newest
            // entries.
            if (_recentFileInfos.Count > RecentFiles.MAX_RECENT_FILES + 10)
            {
                _recentFileInfos.RemoveRange(RecentFiles.MAX_RECENT_FILES, (_recentFileInfos.Count - RecentFiles.MAX_RECENT_FILES));
            }

            AddFileToRecentFileList(FilePath);
        }

        private void AddFileToRecentFileList(string FileName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                if (_recentFiles == null)
                {
                    _recentFiles = new List<string>();
                }
                _recentFiles.Insert(0, FileName);

                bool Done = false;
                while (!Done)
                {
                    // List.IndexOf compares case-sensitively, while the info list matches paths
                    // ignoring case, so paths differing only in case stay as separate entries
                    // here.
                    int currentIndex = _recentFiles.IndexOf(FileName, 1);
                    if (currentIndex > 0)
                        _recentFiles.RemoveAt(currentIndex);
                    Done = (currentIndex <= 0);
                }
                // Same trimming rule as the info list: once the count passes 20 it drops back to
                // the 10 newest.
                if (_recentFiles.Count > RecentFiles.MAX_RECENT_FILES + 10)
                {
                    _recentFiles.RemoveRange(RecentFiles.MAX_RECENT_FILES, (_recentFiles.Count - RecentFiles.MAX_RECENT_FILES));
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(methodName, ex, false, false, false);
                return;
            }
        }

        /// <summary>
        /// Compares lower-invariant paths and returns the first match at or after StartIndex. It
        /// returns -1 if nothing matches, if StartIndex is at or past the end, or if an exception
        /// (such as a null list or null path) is caught and logged.
        /// </summary>
        public int IndexOfSpecificFile(string File, int StartIndex)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                for (int i = StartIndex; i < _recentFileInfos.Count; i++)
                {
                    if (_recentFileInfos[i].FilePath.ToLowerInvariant().CompareTo(File.ToLowerInvariant()) == 0)
                    {
                        return i;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                LogFile.LogError(methodName, ex, false, false, false);
                return -1;
            }
        }
    }
}
