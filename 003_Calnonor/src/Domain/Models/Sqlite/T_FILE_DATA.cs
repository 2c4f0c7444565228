/*
 * Plain record for one stored file entry: path, size, hash and two timestamps. The full
 * constructor fills all five; the parameterless one leaves them at type defaults (null strings,
 * zero size, DateTime.MinValue).
 */
using System;

namespace Calnonor.Domain.Models.Sqlite
{
    public class T_FILE_DATA
    {
        public T_FILE_DATA( string path, long size, string hash, DateTime date, DateTime updateDate )
        {
            this.Path = path;
            this.Size = size;
            this.Hash = hash;
            this.Date = date;
            this.UpdateDate = updateDate;
        }

        public T_FILE_DATA()
        {

        }

        public string Path { get; set; }

        public long Size { get; set; }

        public string Hash { get; set; }

        public DateTime Date { get; set; }

        public DateTime UpdateDate { get; set; }

    }
}
