using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.ExecutionHistory
{
    /// <summary>
    /// ワークログ一覧取得の実行結果のアイテムに関するクラスです。
    /// </summary>
    public sealed class ExecutionResultItems
    {
        /// <summary>
        /// すべての項目を取得します。
        /// </summary>
        public static readonly Dictionary<byte, ExecutionResultItems> Values = new Dictionary<byte, ExecutionResultItems>();

        /// <summary>
        /// 実行結果「すべて」
        /// </summary>
        public static readonly ExecutionResultItems SelectedAll = 
            new ExecutionResultItems(1, "すべて", string.Empty);

        /// <summary>
        /// 実行結果「成功」
        /// </summary>
        public static readonly ExecutionResultItems SuccessOnly =
            new ExecutionResultItems(2, "成功のみ", "成功");

        /// <summary>
        /// 実行結果「失敗」
        /// </summary>
        public static readonly ExecutionResultItems FailureOnly =
            new ExecutionResultItems(3, "失敗のみ", "失敗");

        /// <summary>
        /// 実行結果「中止」
        /// </summary>
        public static readonly ExecutionResultItems DiscontinuationOnly =
            new ExecutionResultItems(4, "中止のみ", "中止");

        private readonly byte id;
        private readonly string displayName;
        private readonly string filterValue;

        /// <summary>
        /// プライベートコンストラクタ。
        /// <see cref="ExecutionResultItems"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">
        /// アイテムを一意に特定するID。
        /// </param>
        /// <param name="displayName">
        /// 表示用の文字列。
        /// </param>
        private ExecutionResultItems(byte id, string displayName, string filterValue)
        {
            this.id = id;
            this.displayName = displayName;
            this.filterValue = filterValue;
            // Dictionary.Add throws on a duplicate ID, so every ID must be unique.
            Values.Add(id, this);
        }

        /// <summary>
        /// アイテムを取得します。
        /// </summary>
        public byte Id { get => this.id; }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        public string DisplayName { get => this.displayName; }

        /// <summary>
        /// フィルタ値を取得します。
        /// </summary>
        public string FilterValue { get => this.filterValue; }

        /// <summary>
        /// ID文字列からアイテムを取得します。
        /// </summary>
        /// <param name="id">
        /// 文字列。
        /// </param>
        /// <returns>
        /// IDで指定した<see cref="ExecutionResultItems"/>クラスのインスタンス。
        /// </returns>
        public static ExecutionResultItems Of(byte id)
        {
            // An unknown ID throws KeyNotFoundException; unlike UploadIntervalItems there is no
            // fallback.
            return Values[id];
        }

        /// <summary>
        /// 既定の<see cref="ExecutionResultItems"/>クラスのインスタンスを取得します。
        /// </summary>
        /// <returns>
        /// 既定の<see cref="ExecutionResultItems"/>クラスのインスタンス。
        /// </returns>
        public static ExecutionResultItems Default()
        {
            return ExecutionResultItems.SelectedAll;
        }

        /// <summary>
        /// 定義されている全ての<see cref="ExecutionResultItems"/>クラスのインスタンスをリストで取得します。
        /// </summary>
        /// <returns>
        /// 定義されている<see cref="ExecutionResultItems"/>クラスのインスタンスのリスト。
        /// </returns>
        public static IList<ExecutionResultItems> All()
        {
            // Sorted by ID, so "すべて" comes first.
            return Values.Select(x => x.Value).OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// 表示文字列を取得します。
        /// </summary>
        /// <returns>
        /// 表示文字列。
        /// </returns>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
