/*
 * Wraps a SQLite file of T_FILE_DATA records in the user's temp folder; the file is created by
 * copying a template from the application's startup folder. Each public method runs its private
 * worker only while errorFlag is clear, then resets tryCount and calls ChkDbFile. The workers
 * retry themselves recursively, up to three attempts in all; they set errorFlag when an attempt
 * fails and clear it when one succeeds. A failure that every attempt hit leaves errorFlag set, and
 * ChkDbFile then deletes the file and copies the template again. If that reset also fails,
 * errorFlag stays set, and the next public call skips its work and tries the reset again. tryCount
 * and errorFlag are unsynchronized instance fields that all these methods share.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Sqlite;
using Calnonor.Domain.Repositories.IO;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Calnonor.Domain.Service
{
    /// <summary>
    /// Sqlite操作サービス
    /// </summary>
    public class SqliteService
    {
        #region Fields
        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // DBファイル名
        private const string DbFileName = "calnonor.db";
        // DB操作失敗時のリトライ回数
        private const int TryLimit = 3;
        // DBファイルパス
        private string dbfilePath = Path.Combine(Path.GetTempPath(), DbFileName);
        //コネクション文字列
        private string connectionString;
        // DBファイルのチェックフラグ
        private bool errorFlag = false;
        // DB操作失敗時のリトライ回数
        private int tryCount = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SqliteService()
        {
            // Every operation opens a new connection with this string and closes it again; no
            // connection is kept between calls.
            connectionString = string.Format("Data Source={0}", this.dbfilePath);
            // Unlike the call in ChkDbFile, this one has no try, so a missing template or a copy
            // error throws out of the constructor.
            CreateDbFile();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// キーを指定してデータを取得
        /// </summary>
        /// <param name="path">キーとなるパス</param>
        /// <returns>T_FILE_DATA</returns>
        public T_FILE_DATA GetFileData(string path)
        {
            // Stays null when errorFlag skipped the lookup or when every attempt failed.
            T_FILE_DATA item = null;
            if (errorFlag != true)
            {
                item = Get(path);
            }
            // Reset here so the next public call gets its own three attempts. ChkDbFile then
            // rebuilds the file if this call ended in error.
            tryCount = 0;
            ChkDbFile();
            return item;
        }

        /// <summary>
        /// ファイル一覧を登録
        /// </summary>
        /// <param name="items">T_FILE_DATAの一覧</param>
        public void SaveFileData(List<T_FILE_DATA> items)
        {
            if (errorFlag != true)
            {
                Save(items);
            }

            tryCount = 0;
            ChkDbFile();
        }

        /// <summary>
        /// 件数上限を超えている場合に古いデータを削除
        /// </summary>
        public void DeleteFileData()
        {
            if (errorFlag != true)
            {
                DeleteByLimit();
            }

            tryCount = 0;
            ChkDbFile();
        }

        /// <summary>
        /// Key値指定してデータを削除
        /// </summary>
        /// <param name="items">T_FILE_DATAの一覧</param>
        public void DeleteFileData(List<T_FILE_DATA> items)
        {
            if (errorFlag != true)
            {
                Delete(items);
            }

            tryCount = 0;
            ChkDbFile();
        }
        #endregion

        #region Private Method
        /// <summary>
        /// DBファイルを作成
        /// </summary>
        private void CreateDbFile()
        {
            // Copies only when the file is missing, so an existing database, even a damaged one,
            // stays until ChkDbFile deletes it.
            if (!File.Exists(dbfilePath))
            {
                // Copies without overwrite, so the template file has to sit in the executable's
                // folder, otherwise this throws.
                File.Copy(Path.Combine(Application.StartupPath, DbFileName), dbfilePath);
                Logger.Info("DBファイルを作成します。");
            }
        }
        /// <summary>
        /// DBファイルのチェック
        /// </summary>
        private void ChkDbFile()
        {
            try
            {
                // After a failure that no retry recovered, the whole database is dropped and
                // reseeded from the template, so all stored records are lost.
                if (errorFlag)
                {
                    var dbInfo = new FileInfo(this.dbfilePath);
                    // FileInfo.Delete fails on a read-only file, so the attribute is cleared
                    // first.
                    if ((dbInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        dbInfo.Attributes &= ~FileAttributes.ReadOnly;
                    }
                    dbInfo.Delete();
                    Logger.Error("DBファイルに問題が発生した為、削除します。");
                }
                // Also runs when there was no error, which recreates the file if it was removed
                // from outside.
                CreateDbFile();
                errorFlag = false;
            }
            catch (Exception ex)
            {
                // errorFlag stays set, so the next public call skips its operation and tries this
                // reset again.
                Logger.Error(ex.Message);
                errorFlag = true;
            }
        }
        /// <summary>
        /// キーを指定してデータを取得
        /// </summary>
        /// <param name="path">キーとなるパス</param>
        /// <returns>T_FILE_DATA</returns>
        private T_FILE_DATA Get(string path)
        {
            T_FILE_DATA item = null;
            try
            {
                // With TryLimit at 3: the first attempt (tryCount 0) fails and raises it to 1, the
                // retry fails and raises it to 2, the next retry fails and raises it to 3, and the
                // fourth call returns here. That makes three attempts in all.
                if (tryCount >= TryLimit)
                {
                    return item;
                }
                using (var conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    var adapter = new SqliteAdapter(conn);
                    item = adapter.SelectByKey(path);
                    conn.Close();
                    // 成功したので、前の失敗で立てたフラグを下ろす
                    errorFlag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                errorFlag = true;
                tryCount++;
                // A recursive retry with tryCount already raised. The result of the last attempt
                // is returned, which is null if every attempt failed.
                item = Get(path);
            }
            return item;
        }
        /// <summary>
        /// ファイル一覧を登録
        /// </summary>
        /// <param name="items">T_FILE_DATAの一覧</param>
        private void Save(List<T_FILE_DATA> items)
        {
            try
            {
                if (tryCount >= TryLimit)
                {
                    return;
                }
                using (var conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    using (var tran = conn.BeginTransaction())
                    {
                        var adapter = new SqliteAdapter(conn);
                        // The list that Update returns is inserted in the same transaction, so the
                        // update and the insert commit together.
                        var newItems = adapter.Update(items);
                        adapter.Insert(newItems);
                        // If anything throws before Commit, disposing the transaction rolls it
                        // back, and the retry repeats both steps on the full list.
                        tran.Commit();
                    }
                    conn.Close();
                    // 成功したので、前の失敗で立てたフラグを下ろす
                    errorFlag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                errorFlag = true;
                tryCount++;
                Save(items);

            }
        }
        /// <summary>
        /// 件数上限を超えているかを確認し、古いファイルから、指定件数分だけを削除
        /// </summary>
        private void DeleteByLimit()
        {
            try
            {
                if (tryCount >= TryLimit)
                {
                    return;
                }
                using (var conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    var adapter = new SqliteAdapter(conn);
                    var count = adapter.SelectAllCount();

                    // Pruning starts only when the row count is strictly above DbAllDataLimit.
                    if (count > Config.GetInstance().DbAllDataLimit)
                    {
                        //上限に満たない古い日付を取得し、一覧を取得
                        var limitDate = DateTime.Now.AddDays(-Config.GetInstance().DbLimitDay);
                        using (var tran = conn.BeginTransaction())
                        {
                            // The cutoff is DbLimitDay days before now; for example, 30 gives now
                            // minus 30 days. SelectByLimitDate also receives DBTargetTopCount, and
                            // the rows it returns are deleted in one transaction.
                            var items = adapter.SelectByLimitDate(limitDate, Config.GetInstance().DBTargetTopCount);
                            adapter.Delete(items);
                            tran.Commit();
                        }
                        // SQLite cannot VACUUM inside an open transaction, so this runs after the
                        // commit. If it throws, the catch retries the whole method, count and
                        // selection included.
                        adapter.Vacuum();
                    }
                    conn.Close();
                    // 成功したので、前の失敗で立てたフラグを下ろす
                    errorFlag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                errorFlag = true;
                tryCount++;
                DeleteByLimit();
            }
        }
        /// <summary>
        /// Key値指定してデータを削除
        /// </summary>
        /// <param name="items">T_FILE_DATAの一覧</param>
        private void Delete(List<T_FILE_DATA> items)
        {
            try
            {
                if (tryCount >= TryLimit)
                {
                    return;
                }
                using (var conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    var adapter = new SqliteAdapter(conn);
                    using (var tran = conn.BeginTransaction())
                    {
                        adapter.Delete(items);
                        tran.Commit();
                    }
                    // Same post-commit vacuum as in DeleteByLimit.
                    adapter.Vacuum();
                    conn.Close();
                    // 成功したので、前の失敗で立てたフラグを下ろす
                    errorFlag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                errorFlag = true;
                tryCount++;
                // A failure in Vacuum after the commit also ends up here, so the retry deletes the
                // same items again.
                Delete(items);
            }
        }
        #endregion
    }
}
