/*
 * Decides which local files and folders take part in a copy between a local folder and a Docab
 * server, and which remote objects to delete so the server matches the local side. Subclasses
 * supply the direction, the copy settings and the paths through the virtual hooks, whose base
 * versions return empty or default values. GetDeleteTargetObjectList walks a bucket listing, maps
 * each remote key to a local path, and decides deletion from the PURGE, MIR and E switches, the
 * include and exclude patterns, and the local file system. It also reads back the list it is
 * building, so a folder entry added earlier pulls in later items below it. The per-item checks
 * return true to keep an item and false to skip it, and most write the reason to the operation
 * log.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Service;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calnonor.Domain.Properties;
using Calnonor.Utilities.Utilities;

namespace Calnonor.Domain.Repositories.Copy
{
    /// <summary>クラス内使用定義</summary>
    /// <remarks>コピー処理リポジトリ</remarks>
    public abstract class CopyRepository
    {
        /// <summary>
        /// Error log named after this class. The catch blocks of GetDeleteTargetObjectList,
        /// IsSkipExcludedFile and IsSkipExcludedDirectory send the exception here; the private
        /// download checks do not.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Log fetched by the name "OperationLogger". Skip reasons are written here as records that
        /// ExecutionHistoryService.GetSkipOperationLogData builds from a resource message and the
        /// skipped path.
        /// </summary>
        private static readonly ILog OperationLogger = LogManager.GetLogger("OperationLogger");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settingItemAbstract"></param>
        public CopyRepository(SettingItemAbstract settingItemAbstract)
        {
            // The members shown here never read the setting again after this assignment; it is
            // kept for subclasses and callers.
            this.Setting = settingItemAbstract;
        }

        /// <summary>
        /// Public get, private set; within this class only the constructor assigns it.
        /// </summary>
        public SettingItemAbstract Setting { get; private set; }

        /// <summary>
        /// アップロード(true) またはダウンロード(false)
        /// </summary>
        /// <returns></returns>
        public virtual bool IsUpload() { return false; }

        /// <summary>
        /// アップロード対象パスのリストを取得
        /// </summary>
        public virtual HashSet<string> GetUploadTargetPathList() { return new HashSet<string>(); }

        /// <summary>
        /// SettingItemに保存されているConfigSettingItemを取得する
        /// </summary>
        /// <returns></returns>
        public virtual ConfigSettingItem ConfigSettingItem() { return new ConfigSettingItem(); }

        /// <summary>
        /// コピー元のパスもしくはキーを取得する
        /// </summary>
        /// <returns></returns>
        public virtual string SourcePathOrKey() { return string.Empty; }

        /// <summary>
        /// コピー先のパスもしくはキーを取得する
        /// </summary>
        /// <returns></returns>
        public virtual string DestinationPathOrKey() { return string.Empty; }

        /// <summary>
        /// コピーを実施するローカル側のフォルダのパスを取得する
        /// </summary>
        /// <returns></returns>
        public virtual string LocalDirectoryPath() { return string.Empty; }

        /// <summary>
        /// Docabサーバ上のフォルダキーを取得する
        /// </summary>
        /// <returns></returns>
        public virtual string DocabFolderKey() { return string.Empty; }

        /// <summary>
        /// DocabサーバからBacket一覧を取得する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        public virtual DocabGetBucketListResult GetBucketListTargetDatas(DocabOperator target, string bucketName) { return null; }

        /// <summary>
        /// コピー区分を取得する
        /// </summary>
        /// <returns></returns>
        public string CopyType()
        {
            // The label follows IsUpload. The base IsUpload returns false, so a subclass that does
            // not override it always gets the download label.
            return this.IsUpload() ? "アップロード" : "ダウンロード";
        }

        /// <summary>
        /// 削除対象のオブジェクトの一覧を取得する
        /// </summary>
        /// <param name="targets">更新対象のオブジェクトリスト</param>
        /// <param name="objectList">Docab上に存在するオブジェクトリスト</param>
        /// <param name="isLostTargetFolder">ローカル上のフォルダが見つからないとき</param>
        /// <returns>削除対象のオブジェクトリスト</returns>
        public List<TargetObjectData> GetDeleteTargetObjectList(HashSet<string> targets, DocabGetBucketListResult objectList, ref bool isLostTargetFolder)
        {
            // 結果用のリストを作成
            List<TargetObjectData> result = new List<TargetObjectData>();

            // Docabフォルダ上のキーを取得
            string docabFolderKey = this.DocabFolderKey();

            // コピー設定情報を取得
            ConfigSettingItem csi = this.ConfigSettingItem();

            // コピー設定が「E 空のフォルダもコピーする」または「MIR ミラーモード」の場合はディレクトリの存在確認も行う
            bool isDir = csi.ParameterItem.IsE || csi.ParameterItem.IsMir;

            // コピー設定が「PURGE 消滅状態のファイル/フォルダを削除する」または「MIR ミラーモード」以外は処理を中断
            bool deleteFlgInit = csi.ParameterItem.IsPurge || csi.ParameterItem.IsMir;

            // ファイル名に使用できない文字列のチェック
            char[] invalidStr = Path.GetInvalidFileNameChars().Where(e => e != Path.DirectorySeparatorChar).ToArray();

            // With PURGE and MIR both off nothing may be deleted, so the empty list returns here,
            // before objectList is read. Later, isDir (E or MIR) decides whether deletions may
            // reach below the top level of the local folder.
            if (!deleteFlgInit)
            {
                //・PURGEオフは削除対象ファイルはない
                return result;
            }

            // 紐づくファイル/フォルダがある場合は対象外
            // 紐づくファイル/フォルダがない場合、「PURGE 消滅状態のファイル/フォルダを削除する」または「MIR ミラーモード」が指定されている場合は削除処理を行う

            try
            {

                // Entries are judged in the listing's enumeration order. This matters because
                // IsDirectoryDeleteTarget searches result: a folder already added marks later
                // items beneath it, but items listed before that folder are judged without it. Any
                // exception inside the loop ends it; the catch below logs it, and the entries
                // found so far are still returned.
                foreach (ContentsData cd in objectList.ListBucketResult.ContentsDataList.Values)
                {
                    // The local folder is checked again for each entry, so if it disappears
                    // mid-run the scan stops at that entry with what was gathered. With an empty
                    // listing the loop never runs, so isLostTargetFolder stays untouched even when
                    // the folder is missing.
                    if (!Directory.Exists(this.LocalDirectoryPath()))
                    {
                        // ローカル上のディレクトリがなければコピー処理は行わず、処理中断とする
                        isLostTargetFolder = true;
                        return result;
                    }

                    //削除対象の判定
                    var deleteFlg = false;

                    //フォルダ直下であること
                    if (!cd.IsCabinet())
                    {
                        // This turns the remote key into a path relative to the local folder. For
                        // example, with docabFolderKey "cab/dir/" and key "cab/dir/a/b.txt", this
                        // gives "a/b.txt", and the next line turns it into the platform's form
                        // ("a\b.txt" on Windows). The key must start with docabFolderKey and be at
                        // least as long, or Substring gives the wrong part or throws.
                        string preProcess = cd.Key.Substring(docabFolderKey.Length).Trim('/');
                        // The platform's separator is the separator from here on, so invalidStr
                        // leaves it out.
                        // Without that, every nested key would count as invalid and be deleted.
                        var cmpStr = preProcess.Replace('/', Path.DirectorySeparatorChar);
                        // compareKey stays empty when the key holds an invalid character, so such
                        // an entry is added with an empty TargetPath. Cabinet entries skip this
                        // whole block and are never added.
                        string compareKey = string.Empty;

                        //キーに無効な文字がないかチェック
                        deleteFlg = cmpStr.IndexOfAny(invalidStr) >= 0;

                        // Only a key without invalid characters is mapped to a local path. targets
                        // holds local paths, so an entry counts as present only when the string
                        // from Path.Combine equals a stored one under the set's comparison.
                        if (!deleteFlg)
                        {
                            //ローカル上のフォルダパス
                            compareKey = Path.Combine(LocalDirectoryPath(), cmpStr);

                            //対象に含まれていればスルー
                            if (!targets.Contains(compareKey))
                            {
                                // The key has no match in targets. deleteFlgInit is always true
                                // here, because the method returned early otherwise, so the object
                                // starts out marked and the branches below can clear it.
                                deleteFlg = deleteFlgInit;

                                // A file missing from targets stays marked only through a
                                // disallowed name, a folder already in result, or a Cf match that
                                // no Xf or Xd entry undoes.
                                if (cd.IsFile())
                                {
                                    if (compareKey.IndexOfAny(invalidStr) >= 0)
                                    {
                                        deleteFlg = true;
                                    }
                                    else
                                    {
                                        // FileInfo only parses the text here; the file need not
                                        // exist, and Name and Directory come from the path.
                                        FileInfo fi = new FileInfo(compareKey);

                                        //disallowFolderNameは削除対象
                                        if (Config.GetInstance().ContainsDisallowFolderNames(fi.Name))
                                        {
                                            // A disallowed name marks the file whatever the Cf, Xf
                                            // and Xd settings say.
                                            deleteFlg = true;
                                        }
                                        else
                                        {
                                            // フォルダ削除対象
                                            deleteFlg = this.IsDirectoryDeleteTarget(result, fi.Directory, csi);

                                            // When no folder above the file is already marked, the
                                            // file is deleted only if an include pattern matches
                                            // it. With an empty Cf list, deleteFlg stays false,
                                            // and the Xf and Xd steps cannot set it back to true.
                                            if (deleteFlg == false)
                                            {
                                                // <IncludeItem>のいずれかに該当した場合は削除対象
                                                // <IncludeItem><Cf>
                                                new Action(() =>
                                                {
                                                    // Cf patterns are tested against the full local
                                                    // path. The return leaves only the lambda, which
                                                    // ends the loop at the first match.
                                                    foreach (string fp in csi.IncludeItem.Cf)
                                                    {
                                                        if (new WildCardMatcherUtility(fp).IsMatch(compareKey))
                                                        {
                                                            deleteFlg = true;
                                                            return;
                                                        }
                                                    }
                                                }).Invoke();

                                                // <ExcludeItem><Xf>
                                                new Action(() =>
                                                {
                                                    // Xf runs after Cf, so an exclusion wins. A wildcard
                                                    // match on the full local path or on the bare file
                                                    // name clears the mark, and so does the remote key
                                                    // equalling the entry while ignoring case.
                                                    foreach (string fp in csi.ExcludeItem.Xf)
                                                    {
                                                        WildCardMatcherUtility wcmu = new WildCardMatcherUtility(fp);
                                                        if (wcmu.IsMatch(fi.FullName) || wcmu.IsMatch(fi.Name) || string.Compare(cd.Key, fp, true) == 0)
                                                        {
                                                            deleteFlg = false;
                                                            return;
                                                        }
                                                    }
                                                }).Invoke();

                                                // Xd is consulted only while the file is still
                                                // marked.
                                                if (deleteFlg)
                                                {
                                                    // <ExcludeItem><Xd>
                                                    foreach (string fp in csi.ExcludeItem.Xd)
                                                    {
                                                        // Each Xd entry recomputes the flag. The remote key
                                                        // starting with the entry (ignoring case), or a
                                                        // matching folder between the file and the local
                                                        // folder, clears the mark and ends the loop. An
                                                        // empty Xd list leaves the file marked.
                                                        deleteFlg = !cd.Key.ToLower().StartsWith(fp.ToLower()) && !this.ParentDirConformationXd(fi.Directory, fp);
                                                        if (!deleteFlg)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (cd.IsFolder())
                                {
                                    if (compareKey.IndexOfAny(invalidStr) >= 0)
                                    {
                                        deleteFlg = true;
                                    }
                                    else
                                    {
                                        DirectoryInfo di = new DirectoryInfo(compareKey);

                                        //disallowFolderNameは削除対象
                                        if (Config.GetInstance().ContainsDisallowFolderNames(di.Name))
                                        {
                                            // As with files, a disallowed folder name marks the
                                            // folder whatever the exclude settings say.
                                            deleteFlg = true;
                                        }
                                        else
                                        {
                                            // フォルダ削除対象
                                            deleteFlg = this.IsDirectoryDeleteTarget(result, di, csi);

                                            //空のフォルダ対象
                                            new Action(() =>
                                            {
                                                // Folders run the other way round from files: a
                                                // folder missing from targets is deleted by default,
                                                // with no Cf step, and only Xd can spare it. A
                                                // folder already marked through a marked parent
                                                // keeps its mark without consulting Xd.
                                                if (deleteFlg) return;

                                                deleteFlg = true;

                                                // <ExcludeItem>
                                                // <Xd>有効なフォルダは削除対象にならない
                                                foreach (var iv in csi.ExcludeItem.Xd)
                                                {
                                                    // The folder is spared when an Xd entry equals its
                                                    // remote key (ignoring case), or matches the folder
                                                    // or a parent below the local folder. The lambda's
                                                    // return stops at the first such entry.
                                                    deleteFlg = string.Compare(cd.Key, iv, true) != 0 && !ParentDirConformationXd(di, iv);
                                                    if (!deleteFlg) return;
                                                }
                                            }).Invoke();
                                        }
                                    }
                                }

                                // ローカル側へ空のフォルダをコピーする「-E」オプションが指定されていないとき
                                if (deleteFlg && !isDir)
                                {
                                    // With PURGE alone (neither E nor MIR), deletion is limited to
                                    // the top level of the local folder. For example, with local
                                    // folder "C:\w", the file "C:\w\a.txt" stays marked, but
                                    // "C:\w\sub\a.txt" is unmarked.
                                    if (cd.IsFile())
                                    {
                                        // ファイルの場合は直下のローカルパスを取得し、リモートのフォルダパスと同じか確認する。
                                        FileInfo preCheckFileInfo = new FileInfo(compareKey);
                                        // The comparison is ordinal and exact, so
                                        // LocalDirectoryPath must be in the form FileInfo gives
                                        // for a folder, with no trailing separator.
                                        deleteFlg = preCheckFileInfo.Directory.FullName == this.LocalDirectoryPath();
                                    }
                                    else if (cd.IsFolder())
                                    {
                                        // compareKey equals LocalDirectoryPath only when the
                                        // relative key was empty, that is, when the key is the
                                        // Docab folder key itself apart from slashes, since
                                        // Path.Combine with an empty second part returns the first
                                        // unchanged. Every other folder is unmarked here.
                                        deleteFlg = compareKey == this.LocalDirectoryPath();
                                    }
                                }
                            }
                            else if (cd.IsFile())
                            {
                                // ローカルディレクトリに存在しない or 除外対象のファイルは削除対象
                                deleteFlg = !File.Exists(compareKey) || !this.IsSkipExcludedFile(compareKey, isDir, csi);

                                // For a file that is in targets, a mark here means the file is
                                // gone locally or failed IsSkipExcludedFile: a disallowed name,
                                // hidden, over the size limit, under a hidden folder, or
                                // unreadable. That check writes its skip reason to the operation
                                // log. A file that passes is still deleted when a folder above it
                                // is already in result.
                                if (!deleteFlg)
                                {
                                    FileInfo fi = new FileInfo(compareKey);

                                    // 除外対象パスが存在する場合は削除対象
                                    deleteFlg = this.IsDirectoryDeleteTarget(result, fi.Directory, csi);
                                }
                            }
                            else if (cd.IsFolder())
                            {
                                // ローカルディレクトリに存在しない or 除外対象のフォルダは削除対象
                                deleteFlg = !Directory.Exists(compareKey) || !this.IsSkipExcludedDirectory(compareKey, isDir, csi, false);

                                // This works as for files, but IsSkipExcludedDirectory is called
                                // with outputLog false, so folders judged here leave no skip
                                // records in the operation log; its error log entries are still
                                // written.
                                if (!deleteFlg)
                                {
                                    DirectoryInfo di = new DirectoryInfo(compareKey);

                                    // 除外対象パスが存在する場合は削除対象
                                    deleteFlg = this.IsDirectoryDeleteTarget(result, di, csi);
                                }
                            }
                        }

                        //オブジェクトリストに削除対象のキーを表に追加
                        if (deleteFlg)
                        {
                            // Each deletion carries the remote key, size and write permission from
                            // the listing. TargetPath holds the mapped local path, which later
                            // IsDirectoryDeleteTarget calls compare against.
                            TargetObjectData data = new TargetObjectData();
                            data.ActionType = TargetObjectData.UploadActionType.DeletedObject;
                            data.TargetKeyName = cd.Key;
                            data.Size = cd.Size;
                            data.TargetPath = compareKey;
                            data.CanWrite = cd.CanWrite();

                            result.Add(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message and exception go to the error log. The caller receives the
                // entries gathered before the failure.
                Logger.Error(ex.Message, ex);
            }

            return result;
        }

        /// <summary>
        /// ファイルのチェック（除外ファイルチェック）
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsSkipExcludedFile(string path, bool isAllDirectories, ConfigSettingItem csi)
        {

            // Returns true when the file may be processed and false at the first failed check, in
            // this order: disallowed name, missing, hidden, over the size limit, hidden parent
            // folder, unreadable access list. Each false writes its own resource message to the
            // operation log. The existence test comes before Length, which needs an existing file.
            try
            {

                FileInfo fi = new FileInfo(path);

                //許可しないフォルダネーム名の判定
                if (Config.GetInstance().ContainsDisallowFolderNames(fi.Name))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageDisallowFileName, path));
                    return false;
                }

                if (false == fi.Exists)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageNotExistsFile, path));
                    return false;
                }

                if (fi.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageHiddenFile, path));
                    return false;
                }

                // Length is compared directly with the configured limit, so a file of exactly that
                // size passes; only a larger one is skipped.
                if (fi.Length > Config.GetInstance().OneFileMaximumCapacity)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageFileSizeOver, path));
                    return false;
                }

                // HiddenFolderChk climbs from the file's folder toward LocalDirectoryPath. A
                // hidden folder anywhere in between skips the file, while the local folder's own
                // attribute is not tested.
                if (HiddenFolderChk(fi.Directory))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageHiddenFolderPath, path));
                    return false;
                }

                // Reading the access list works as a readability probe: an
                // UnauthorizedAccessException falls to the catch below. Where access lists are
                // unsupported, the PlatformNotSupportedException is swallowed and the file passes.
                try { fi.GetAccessControl(); } catch (PlatformNotSupportedException) { } // Mono はACLを持たない
            }
            catch (UnauthorizedAccessException ex)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageUnauthorizedAccess, path));
                Logger.Error(ex.Message, ex);
                return false;
            }
            catch (PathTooLongException ex)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessagePathTooLong, path));
                Logger.Error(ex.Message, ex);
                return false;
            }
            catch (Exception ex)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageOtherException, path));
                Logger.Error(ex.Message, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ディレクトリ処理チェック
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="path"></param>
        /// <param name="csi">コピー設定</param>
        /// <returns></returns>
        public bool IsSkipExcludedDirectory(string path, bool isAllDirectories, ConfigSettingItem csi, bool outputLog = true)
        {
            // Runs the same order as IsSkipExcludedFile for a folder, without the size test.
            // outputLog false silences only the operation log; caught exceptions still reach the
            // error log.
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);

                //許しならないフォルダのチェック
                if (Config.GetInstance().ContainsDisallowFolderNames(di.Name))
                {
                    if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageDisallowFolderName, path)); }
                    return false;
                }

                if (false == di.Exists)
                {
                    if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageNotExistsFolder, path)); }
                    return false;
                }

                if (di.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageHiddenFolder, path)); }
                    return false;
                }

                // The folder's own Hidden flag was tested just above, so only a hidden parent
                // below the local folder can newly trigger a skip here.
                if (HiddenFolderChk(di))
                {
                    if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageHiddenFolderPath, path)); }
                    return false;
                }

                // Listing the files is the read-access probe. The list is discarded, and an access
                // failure lands in the UnauthorizedAccessException catch.
                di.GetFiles();
            }
            catch (UnauthorizedAccessException ex)
            {
                if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageUnauthorizedAccess, path)); }
                Logger.Error(ex.Message, ex);
                return false;
            }
            catch (PathTooLongException ex)
            {
                if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessagePathTooLong, path)); }
                Logger.Error(ex.Message, ex);
                return false;
            }
            catch (Exception ex)
            {
                if (outputLog) { OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageOtherException, path)); }
                Logger.Error(ex.Message, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイルのチェック（除外ファイルチェック）
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsDownloadTargetFileCheck(bool isAllDirectories, string path, ConfigSettingItem csi)
        {
            // The private overload rejects first: a disallowed file name, or a parent folder with
            // a disallowed name or unreadable contents. Each of those writes its own skip record.
            if (!IsDownloadTargetFileCheck(path))
            {
                return false;
            }

            FileInfo fi = new FileInfo(path);

            // 除外対象ファイルチェック
            if (!isAllDirectories && String.Compare(fi.Directory.FullName, csi.SettingBasicItem.DestinationPath, true) != 0)
            {
                // Without the all-directories switch, only files directly in DestinationPath are
                // accepted. The comparison ignores case but is otherwise exact, so DestinationPath
                // must be given without a trailing separator to match.
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, path));
                return false;
            }


            // Includeから指定拡張子探し存在しなければスキップ
            bool result = true; //結果
            // result starts true, so an empty Cf list accepts every name. Otherwise at least one
            // pattern must match the bare file name, and the loop stops at the first that does.
            foreach (var cf in csi.IncludeItem.Cf)
            {
                result = new WildCardMatcherUtility(cf).IsMatch(fi.Name);
                if (result)
                {
                    break;
                }
            }
            if (!result)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                return false;
            }


            //Excludeから対象名探し存在したらスキップ
            foreach (var xf in csi.ExcludeItem.Xf)
            {
                // Pattern and names are both lowercased, so wildcard matching ignores case. A
                // literal equality with the full path or the name, ignoring case, also excludes
                // the file.
                WildCardMatcherUtility preWcmu = new WildCardMatcherUtility(xf.ToLower());
                result = !(String.Compare(xf, fi.FullName, true) == 0
                         ||
                         String.Compare(xf, fi.Name, true) == 0
                         ||
                         preWcmu.IsMatch(fi.FullName.ToLower())
                         ||
                         preWcmu.IsMatch(fi.Name.ToLower()));
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                    return false;
                }
            }

            //初代親に行き着くまで判定
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                // Xd entries are tested against the file's folder and each parent up to, but not
                // including, the local folder. The first match leaves result false and ends the
                // loop.
                result = !this.ParentDirConformationXd(fi.Directory, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.Directory.FullName));
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// ディレクトリの削除対象チェック
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="di"></param>
        /// <returns></returns>
        public bool IsDeleteTargetDir(bool isAllDirectories, DirectoryInfo di)
        {
            // Reads the settings from the subclass hook rather than from a parameter. A folder
            // passes unless some Xd entry matches it or a parent below the local folder; with no
            // Xd entries, every folder passes.
            ConfigSettingItem csi = this.ConfigSettingItem();

            // 除外対象チェック
            bool result = true; //結果

            //初代親に行き着くまで判定
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                result = !this.ParentDirConformationXd(di, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, di.FullName));
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// ファイルの削除対象チェック
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public bool IsDeleteTargetFile(bool isAllDirectories, FileInfo fi)
        {
            // Uses the same Cf and Xf steps as IsDownloadTargetFileCheck, so an empty Cf list
            // again accepts every name, but has no folder or disallowed-name checks. The Xd step
            // adds a path-prefix test to the folder walk.
            ConfigSettingItem csi = this.ConfigSettingItem();

            // 除外対象チェック

            // Includeから指定拡張子探し存在しなければスキップ
            bool result = true; //結果
            foreach (var cf in csi.IncludeItem.Cf)
            {
                result = new WildCardMatcherUtility(cf).IsMatch(fi.Name);
                if (result)
                {
                    break;
                }
            }
            if (!result)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                return false;
            }
            //Excludeから対象名探し存在したらスキップ
            foreach (var xf in csi.ExcludeItem.Xf)
            {
                WildCardMatcherUtility preWcmu = new WildCardMatcherUtility(xf.ToLower());
                result = !(String.Compare(xf, fi.FullName, true) == 0
                         ||
                         String.Compare(xf, fi.Name, true) == 0
                         ||
                         preWcmu.IsMatch(fi.FullName.ToLower())
                         ||
                         preWcmu.IsMatch(fi.Name.ToLower()));
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                    return false;
                }
            }



            //初代親に行き着くまで判定
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                // An Xd entry also excludes a file when it is the file's folder or one of its
                // parents, compared case-insensitively by whole folder names. For example,
                // "C:\work\tmp" excludes files in "C:\work\tmp\a" but not in "C:\work\tmp2".
                result = !(fi.Directory.FullName + Path.DirectorySeparatorChar).ToLower().StartsWith(xd.ToLower().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) && !this.ParentDirConformationXd(fi.Directory, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// ファイルのチェック（除外ファイルチェック）
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public bool IsUploadTargetFileCheck(bool isAllDirectories, FileInfo fi)
        {
            // Reads the settings from the subclass hook. Without the all-directories switch, a
            // file is accepted only when its folder equals SourcePath after both are lowercased.
            // That rejection returns without an operation log record, unlike the checks below.
            ConfigSettingItem csi = this.ConfigSettingItem();

            // 除外対象ファイルチェック
            if (!isAllDirectories && fi.Directory.FullName.ToLower() != csi.SettingBasicItem.SourcePath.ToLower())
            {
                return false;
            }

            // Includeから指定拡張子探し存在しなければスキップ
            bool result = false; //結果
            // Unlike the download and delete checks, result starts false here, so an empty Cf list
            // rejects every file. At least one include pattern must match the bare file name.
            foreach (var cf in csi.IncludeItem.Cf)
            {
                result = new WildCardMatcherUtility(cf).IsMatch(fi.Name);
                if (result)
                {
                    break;
                }
            }
            if (!result)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                return false;
            }


            //Excludeから対象名探し存在したらスキップ
            foreach (var xf in csi.ExcludeItem.Xf)
            {
                WildCardMatcherUtility preWcmu = new WildCardMatcherUtility(xf.ToLower());
                result = !(String.Compare(xf, fi.FullName, true) == 0
                         ||
                         String.Compare(xf, fi.Name, true) == 0
                         ||
                         preWcmu.IsMatch(fi.FullName.ToLower())
                         ||
                         preWcmu.IsMatch(fi.Name.ToLower()));

                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.FullName));
                    return false;
                }
            }

            //初代親に行き着くまで判定
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                result = !this.ParentDirConformationXd(fi.Directory, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, fi.Directory.FullName));
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// ファイルのチェック（除外ディレクトリチェック）
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsDownloadTargetDirectoryCheck(bool isAllDirectories, string path, ConfigSettingItem csi)
        {
            // Without the all-directories switch, only DestinationPath itself (compared ignoring
            // case) passes. It returns true at once, without the disallowed-name, readability, Xd
            // or hidden-attribute steps below; every other folder is logged as exempt.
            if (!isAllDirectories)
            {
                if (String.Compare(csi.SettingBasicItem.DestinationPath, path, true) == 0)
                {
                    return true;
                }
                else
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, path));
                    return false;
                }
            }

            // With all directories on, the folder must first pass the private check: an allowed
            // name, and readable contents if it exists.
            if (!IsDownloadTargetDirectoryCheck(path))
            {
                return false;
            }

            DirectoryInfo di = new DirectoryInfo(path);

            // 除外対象フォルダチェック
            bool result = true; //結果
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                WildCardMatcherUtility preWcmu = new WildCardMatcherUtility(xd.ToLower());
                // The folder itself is excluded when an Xd entry equals its full path or its name,
                // or wildcard-matches its name, all compared in lower case.
                result = xd.ToLower() != di.FullName.ToLower()
                         && xd.ToLower() != di.Name.ToLower()
                         && !preWcmu.IsMatch(di.Name.ToLower());
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, di.FullName));
                    return false;
                }


                //初代親に行き着くまで判定
                result = !this.ParentDirConformationXd(di.Parent, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, di.FullName));
                    break;
                }
            }
            //ローカル上の隠しフォルダ対応
            if (result && di.Exists && di.Attributes.HasFlag(FileAttributes.Hidden))
            {
                // This check changes the file system: a folder that passes and exists locally has
                // its Hidden attribute cleared, so later hidden-folder checks no longer skip it or
                // its contents for that reason.
                di.Attributes &= ~FileAttributes.Hidden;
            }

            return result;
        }

        /// <summary>
        /// ファイルのチェック（除外ディレクトリチェック）
        /// </summary>
        /// <param name="isAllDirectories"></param>
        /// <param name="di"></param>
        /// <returns></returns>
        public bool IsUploadTargetDirectoryCheck(bool isAllDirectories, DirectoryInfo di)
        {
            // Without the all-directories switch, every folder is rejected and logged as exempt,
            // whatever its path.
            if (!isAllDirectories)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, di.FullName));
                return false;
            }

            // With the switch on, a folder passes unless an Xd entry matches it or a parent below
            // the local folder.
            ConfigSettingItem csi = this.ConfigSettingItem();

            // 除外対象フォルダチェック
            bool result = true; //結果

            //初代親に行き着くまで判定
            foreach (var xd in csi.ExcludeItem.Xd)
            {
                result = !ParentDirConformationXd(di, xd);
                if (!result)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFile, di.FullName));
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// ファイルのチェック（除外ファイルチェック）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsDownloadTargetFileCheck(string path)
        {
            // Checks only the file name against the disallowed list, then defers to the folder
            // check on its parent; the file need not exist. Caught exceptions go to the operation
            // log only, not to the error log.
            try
            {
                FileInfo fi = new FileInfo(path);

                //許可しないファイルネーム名の判定
                if (Config.GetInstance().ContainsDisallowFolderNames(fi.Name))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageDisallowFileName, path));
                    return false;
                }

                return IsDownloadTargetDirectoryCheck(fi.Directory.FullName);
            }
            catch (UnauthorizedAccessException)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageUnauthorizedAccess, path));
                return false;
            }
            catch (PathTooLongException)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessagePathTooLong, path));
                return false;
            }
            catch (Exception)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageOtherException, path));
                return false;
            }
        }
        /// <summary>
        /// ファイルのチェック（除外ディレクトリチェック）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsDownloadTargetDirectoryCheck(string path)
        {
            // A folder passes unless its name is disallowed or listing it fails. A folder that
            // does not exist yet passes, since the read probe runs only on an existing folder.
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);

                //許しならないフォルダネーム名の判定
                if (Config.GetInstance().ContainsDisallowFolderNames(di.Name))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageDisallowFolderName, di.FullName));
                    return false;
                }

                if (di.Exists)
                {
                    di.GetFiles();
                }

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageUnauthorizedAccess, path));
                return false;
            }
            catch (PathTooLongException)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessagePathTooLong, path));
                return false;
            }
            catch (Exception)
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageOtherException, path));
                return false;
            }
        }

        /// <summary>
        /// フォルダの削除対象存在チェック
        /// </summary>
        /// <param name="deleteList"></param>
        /// <param name="di"></param>
        /// <returns></returns>
        private bool IsDirectoryDeleteTarget(List<TargetObjectData> deleteList, DirectoryInfo di, ConfigSettingItem csi)
        {
            // プロジェクト直下は削除対象外
            if (String.Compare(di.FullName, csi.SettingBasicItem.SourcePath, true) == 0)
            {
                // Answers whether di or any parent is already in the delete list being built,
                // comparing TargetPath while ignoring case. The walk stops with false at
                // SourcePath, not LocalDirectoryPath, so di must lie under SourcePath. The source
                // folder itself is never reported, even if listed.
                return false;
            }

            // 削除対象リストの中に対象のディレクトリが存在すれば削除対象とする
            if (deleteList.Find(x => String.Compare(x.TargetPath, di.FullName, true) == 0) != null)
            {
                return true;
            }

            // For example, with "C:\src\a" in the list, di "C:\src\a\b" misses, its parent
            // "C:\src\a" matches, and the result is true. For "C:\src\c", the walk reaches
            // "C:\src" and returns false.
            return IsDirectoryDeleteTarget(deleteList, di.Parent, csi);
        }

        //親(同階層を含む)に対する除外適用処理
        private bool ParentDirConformationXd(DirectoryInfo di, string xd)
        {
            // The walk stops at the local copy folder or at the drive root, where Parent is null.
            // Neither the local copy folder nor anything above it is ever matched against xd.
            if (di == null || String.Compare(di.FullName, Path.GetFullPath(this.LocalDirectoryPath()), true) == 0)
            {
                //指定されたディレクトリパス直下
                return false;
            }

            //同階層の指定も初代親に行き着くまで判定しているので、実行パスまで確認を伴っている。
            if (String.Compare(xd, di.Name, true) == 0 || String.Compare(xd, di.FullName, true) == 0)
            {
                //存在した
                return true;
            }

            // The folder name is lowercased before matching, while xd is passed as given. The
            // equality tests above ignore case on their own.
            WildCardMatcherUtility preWcmu = new WildCardMatcherUtility(xd);
            if (preWcmu.IsMatch(di.Name.ToLower()))
            {
                //存在する
                return true;
            }

            // No match at this level, so the same tests run one folder up until the stop condition
            // above.
            return ParentDirConformationXd(di.Parent, xd);
        }

        //隠しフォルダチェック
        private bool HiddenFolderChk(DirectoryInfo di)
        {
            //指定されたディレクトリパス直下
            if (String.Compare(di.FullName, this.LocalDirectoryPath(), true) == 0)
            {
                // Climbs from di toward the local folder and reports whether any folder on the
                // way, di included, is hidden; the local folder itself is not tested. Unlike
                // ParentDirConformationXd, the stop compares against LocalDirectoryPath as
                // returned, without Path.GetFullPath, and has no null test, so di must lie under
                // that folder.
                return false;
            }

            if (di.Attributes.HasFlag(FileAttributes.Hidden))
            {
                return true;
            }

            return HiddenFolderChk(di.Parent);
        }

    }
}
