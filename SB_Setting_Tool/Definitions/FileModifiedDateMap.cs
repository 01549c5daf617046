using System;
using CsvHelper.Configuration;

namespace SB_Setting_Tool.Definitions
{
    /// <summary>
    /// The sealed class FileModifiedDateMap.
    /// </summary>
    public sealed class FileModifiedDateMap : ClassMap<FileModifiedDate>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileModifiedDateMap"/> class.
        /// </summary>
        public FileModifiedDateMap()
        {
            // Columns bind by position, not header text, so the file name must be the first column
            // and its date the second; reordering the CSV breaks the read.
            this.Map(x => x.FileName, true).Index(0);
            this.Map(x => x.LastModifiedDate, true).Index(1);
        }
    }

    /// <summary>
    /// One row of FileModifiedDate.csv: a downloaded file and the server's last-modified date of it.
    /// </summary>
    [System.Serializable]
    public class FileModifiedDate
    {
        public string FileName { get; set; }

        public string LastModifiedDate { get; set; }
    }
}
