/*
 * Carries one batch of changed local paths from the resident watcher. [Serializable] lets it cross
 * the remoting boundary by value. When IsSuccess returns false the batch is incomplete, as right
 * after start or a reset, and TargetPathes should not be relied on.
 */
using System;
using System.Collections.Generic;

namespace Calnonor.DirectoryWatchService
{
    /// <summary>
    /// 常駐プロセスが保持する差分情報
    /// </summary>
    [Serializable]
    public class ServiceResult
    {
        private readonly bool isSuccess;

        /// <summary>
        /// 差分情報
        /// </summary>
        /// <param name="isSuccess">差分を信頼できる場合はtrue(起動直後・リセット後はfalse)</param>
        /// <param name="targetPathes">変更されたローカルのパス</param>
        public ServiceResult(bool isSuccess, HashSet<string> targetPathes)
        {
            this.isSuccess = isSuccess;
            this.TargetPathes = targetPathes;
        }

        /// <summary>変更されたローカルのパス</summary>
        public HashSet<string> TargetPathes { get; private set; }

        public bool IsSuccess()
        {
            return this.isSuccess;
        }
    }
}
