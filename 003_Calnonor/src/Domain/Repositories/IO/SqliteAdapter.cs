/*
 * Runs the SQL for table T_FILE_DATA on a SQLiteConnection given by the caller, who owns it and
 * must have it open; this class never opens, closes or disposes it. Rows are matched by PATH and
 * read into T_FILE_DATA objects whose update date holds no time of day. Update hands back the
 * items that matched no row, which Insert can then add. SelectByLimitDate picks the oldest rows by
 * update date, Delete removes rows by path, and Vacuum compacts the file.
 */
using Calnonor.Domain.Models.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace Calnonor.Domain.Repositories.IO
{
    /// <summary>
    /// SQLiteAdapter
    /// </summary>
    public class SqliteAdapter
    {
        private readonly SQLiteConnection con;

        public SqliteAdapter(SQLiteConnection con)
        {
            this.con = con;
        }

        public long SelectAllCount()
        {
            using var cmd = con.CreateCommand();
            cmd.CommandText = "SELECT COUNT(*) FROM T_FILE_DATA";
            // SQLite returns COUNT(*) as a 64-bit integer, which is what the cast to long unboxes.
            return (long)cmd.ExecuteScalar();
        }

        public T_FILE_DATA SelectByKey(string key)
        {
            using var cmd = con.CreateCommand();
            cmd.CommandText = "SELECT * FROM T_FILE_DATA WHERE PATH = @path";

            cmd.Parameters.Add("path", DbType.String);

            cmd.Parameters["path"].Value = key;

            var targets = new List<T_FILE_DATA>();
            using (var rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    var path = rdr["PATH"].ToString();
                    // Each value is read through its text form. SIZE must hold a whole number, and
                    // DATE and UPDATE_DATE must hold text that Convert.ToDateTime parses in the
                    // current culture; a NULL turns into an empty string and makes these
                    // conversions throw.
                    var size = Convert.ToInt64(rdr["SIZE"].ToString());
                    var hash = rdr["HASH"].ToString();
                    var date = Convert.ToDateTime(rdr["DATE"].ToString());
                    var updateDate = Convert.ToDateTime(rdr["UPDATE_DATE"].ToString());

                    // Only the update date loses its time of day; DATE keeps it.
                    targets.Add(new T_FILE_DATA(path, size, hash, date, updateDate.Date));
                }
            }
            // Returns null when no row has this PATH, and only the first row read if several do.
            return targets.FirstOrDefault();
        }

        /// <summary>
        /// limitDate未満の更新日かつ
        /// targetTopCountの数だけ古い順で取得する
        /// </summary>
        /// <param name="limitDate"></param>
        /// <param name="targetTopCount"></param>
        /// <returns></returns>
        public List<T_FILE_DATA> SelectByLimitDate(DateTime limitDate, long targetTopCount)
        {
            using var cmd = con.CreateCommand();
            // Returns at most targetTopCount rows updated strictly before limitDate's day, oldest
            // first; with a count of 3 and five older rows, the three earliest come back. SQLite
            // treats a negative LIMIT as no limit.
            cmd.CommandText = "SELECT * FROM T_FILE_DATA WHERE UPDATE_DATE < @limitDate ORDER BY UPDATE_DATE ASC LIMIT @targetTopCount";

            cmd.Parameters.Add("limitDate", DbType.Date);
            cmd.Parameters.Add("targetTopCount", DbType.Int64);

            // Insert and Update also bind UpdateDate.Date as DbType.Date, so the stored and
            // compared values take the same form.
            cmd.Parameters["limitDate"].Value = limitDate.Date;
            cmd.Parameters["targetTopCount"].Value = targetTopCount;
            var targets = new List<T_FILE_DATA>();
            using (var rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    var path = rdr["PATH"].ToString();
                    var size = Convert.ToInt64(rdr["SIZE"].ToString());
                    var hash = rdr["HASH"].ToString();
                    var date = Convert.ToDateTime(rdr["DATE"].ToString());
                    var updateDate = Convert.ToDateTime(rdr["UPDATE_DATE"].ToString());

                    targets.Add(new T_FILE_DATA(path, size, hash, date, updateDate.Date));
                }
            }
            return targets;
        }





        /// <summary>
        /// 引数の数だけレコードを更新する
        /// 他には該当するレコードがなかった場合リストで返す
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public List<T_FILE_DATA> Update(List<T_FILE_DATA> items)
        {
            using var cmd = con.CreateCommand();
            var noUpdateItems = new List<T_FILE_DATA>();
            foreach (var item in items)
            {
                // One command is reused for every item, and PATH is set to its own value, so rows
                // keep their key. There is no transaction here, so if a later item throws, the
                // earlier updates stay.
                cmd.CommandText = "UPDATE T_FILE_DATA SET PATH = @path, SIZE = @size, HASH = @hash, DATE = @date, UPDATE_DATE = @update_date WHERE PATH = @path";

                // Clearing keeps the previous item's parameters from piling up under the same
                // names.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("path", DbType.String);
                cmd.Parameters.Add("size", DbType.Int64);
                cmd.Parameters.Add("hash", DbType.String);
                cmd.Parameters.Add("date", DbType.DateTime);
                cmd.Parameters.Add("update_date", DbType.Date);

                cmd.Parameters["path"].Value = item.Path;
                cmd.Parameters["size"].Value = item.Size;
                cmd.Parameters["hash"].Value = item.Hash;
                cmd.Parameters["date"].Value = item.Date;
                cmd.Parameters["update_date"].Value = item.UpdateDate.Date;


                // Zero rows changed means no row had this PATH; such items are collected and
                // returned instead of being inserted.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    noUpdateItems.Add(item);
                }

            }
            return noUpdateItems;
        }

        /// <summary>
        /// 引数の数だけレコードを追加する
        /// </summary>
        /// <param name="items"></param>
        public void Insert(List<T_FILE_DATA> items)
        {
            using var cmd = con.CreateCommand();
            foreach (var item in items)
            {
                // Values bind by position, so the table must have exactly these five columns in
                // the order PATH, SIZE, HASH, DATE, UPDATE_DATE.
                cmd.CommandText = "INSERT INTO T_FILE_DATA VALUES (@path, @size, @hash, @date, @update_date)";

                cmd.Parameters.Clear();
                cmd.Parameters.Add("path", DbType.String);
                cmd.Parameters.Add("size", DbType.Int64);
                cmd.Parameters.Add("hash", DbType.String);
                cmd.Parameters.Add("date", DbType.DateTime);
                cmd.Parameters.Add("update_date", DbType.Date);

                cmd.Parameters["path"].Value = item.Path;
                cmd.Parameters["size"].Value = item.Size;
                cmd.Parameters["hash"].Value = item.Hash;
                cmd.Parameters["date"].Value = item.Date;
                cmd.Parameters["update_date"].Value = item.UpdateDate.Date;

                cmd.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// 引数の数だけレコードを削除する
        /// </summary>
        /// <param name="items"></param>
        public void Delete(List<T_FILE_DATA> items)
        {
            using var cmd = con.CreateCommand();
            foreach (var item in items)
            {
                // Only each item's Path is used; paths not in the table are skipped without
                // notice.
                cmd.CommandText = "DELETE FROM T_FILE_DATA WHERE PATH = @path";

                cmd.Parameters.Clear();
                cmd.Parameters.Add("path", DbType.String);
                cmd.Parameters["path"].Value = item.Path;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// データベースファイルを整理して
        /// ファイはじサイズを
        /// 可能であれば小さくする
        /// </summary>
        public void Vacuum()
        {
            using var cmd = con.CreateCommand();
            // VACUUM rewrites the whole database file and cannot run while a transaction is open
            // on the connection.
            cmd.CommandText = "VACUUM";
            cmd.ExecuteNonQuery();

        }

    }
}
