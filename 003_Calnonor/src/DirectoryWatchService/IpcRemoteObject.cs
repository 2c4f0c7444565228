/*
 * Collects the paths the resident watcher reports as changed and hands them out over .NET
 * Remoting, one batch per Result call. Add, Result and WatchReset share one set and a reset flag,
 * always under the same lock. A new object, or one just given WatchReset, answers its next Result
 * with a failure so the caller scans everything; after that, calls succeed.
 */
using System;
using System.Collections.Generic;

namespace Calnonor.DirectoryWatchService
{
    /// <summary>
    /// 常駐プロセスが公開する差分情報(IPC Remoting)
    /// </summary>
    public class IpcRemoteObject : MarshalByRefObject
    {
        private readonly object lockObject = new object();
        private HashSet<string> changedPathes = new HashSet<string>();
        private bool isReset = true;

        /// <summary>
        /// 変更されたパスを記録する(常駐プロセス側)
        /// </summary>
        public void Add(string path)
        {
            // The lock is needed because remoting calls and the watcher's own calls can run on
            // different threads against the same set.
            lock (lockObject)
            {
                changedPathes.Add(path);
            }
        }

        /// <summary>
        /// 前回の呼び出し以降に変更されたパスを返し、記録をクリアする。起動直後・リセット後は失敗を返す。
        /// </summary>
        public ServiceResult Result()
        {
            lock (lockObject)
            {
                var result = new ServiceResult(!isReset, changedPathes);
                // A new set is swapped in rather than the old one cleared, so later Add calls
                // never change the set already handed to the result.
                changedPathes = new HashSet<string>();
                isReset = false;
                return result;
            }
        }

        /// <summary>
        /// 記録をリセットし、次回のResultを失敗にする(全件を対象とさせる)
        /// </summary>
        public void WatchReset()
        {
            lock (lockObject)
            {
                changedPathes = new HashSet<string>();
                isReset = true;
            }
        }

        /// <summary>
        /// 常駐中は期限切れにしない
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting infrastructure never expires this object while the
            // process runs.
            return null;
        }
    }
}
