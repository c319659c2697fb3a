/*
 * Reads and writes a recording project as XML through RecordDataFile, keeps its record summaries
 * in a separate file beside it, and lets slide lists be saved on their own. LoadProject reads the
 * project first, then appends the summaries if their file exists. Save writes only the project, so
 * the summaries need their own SaveRecordSummaries call.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 記録プロジェクト (.ecrcproj) です。記録の概要の一覧はプロジェクトの隣の .rclist ファイルに、
    /// バージョン 2 のプロジェクトのスライドは記録ごとのスライドフォルダの SlideList.dat に保存されます。
    /// バージョン 1 のプロジェクトは全記録のスライドを自身に持ちます。
    /// </summary>
    public class ProjectData
    {
        /// <summary>
        /// XmlSerializer also runs this constructor, so a project file that has no ProjectVersion
        /// element loads as version 2.
        /// </summary>
        public ProjectData()
        {
            // New projects take the newest format: one slide folder per recording.
            ProjectVersion = 2;
        }

        /// <summary>プロジェクトの種類</summary>
        public ProjectTypes Type { get; set; }

        /// <summary>プロジェクトの形式のバージョン</summary>
        public int ProjectVersion { get; set; }

        /// <summary>記録の概要の一覧 (.rclist に保存)</summary>
        [XmlIgnore]
        public List<RecordSummary> RecordSummaryList { get; } = new List<RecordSummary>();

        /// <summary>スライドの一覧 (バージョン 1)</summary>
        public List<SlideDataBase> SlideList { get; } = new List<SlideDataBase>();

        /// <summary>
        /// プロジェクトと、その隣にあれば記録の概要の一覧を読み込みます。
        /// </summary>
        public static ProjectData LoadProject(string path)
        {
            var project = RecordDataFile.Load<ProjectData>(path);

            // Path.ChangeExtension replaces only the last extension, so Data\game.ecrcproj becomes
            // Data\game plus the summaries extension.
            string recordSummariesPath = Path.ChangeExtension(path, EyeGazeRecorder.RecordSummariesFileExtension);
            if (File.Exists(recordSummariesPath))
            {
                // The list is still empty here because the property is XmlIgnore; with no
                // summaries file it stays empty rather than null.
                project.RecordSummaryList.AddRange(RecordDataFile.Load<List<RecordSummary>>(recordSummariesPath));
            }
            return project;
        }

        public static void Save(string path, ProjectData project)
        {
            RecordDataFile.Save(path, project);
        }

        public static void SaveRecordSummaries(string path, List<RecordSummary> recordSummaries)
        {
            RecordDataFile.Save(path, recordSummaries);
        }

        public static void SaveRecordedSlideList(string path, List<SlideDataBase> slideList)
        {
            RecordDataFile.Save(path, slideList);
        }
    }
}
