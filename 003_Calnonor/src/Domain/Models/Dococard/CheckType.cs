using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Dococard
{
    /// <summary>
    /// 取得対象のクラスです。
    /// </summary>
    public sealed class CheckType
    {
        /// <summary>
        /// 取込形式
        /// </summary>
        public enum CardFormatItemsId : int
        {
            SmileLinkCsv = 1,
        }

        /// <summary>
        /// 取得対象
        /// </summary>
        public static readonly Dictionary<byte, CheckType> Values = new Dictionary<byte, CheckType>();

        /// <summary>
        /// すべて
        /// </summary>
        public static readonly CheckType TargetAll =
            new CheckType(1, "ALL", 1);

        /// <summary>
        /// チェック済みのみ
        /// </summary>
        public static readonly CheckType Checked =
            new CheckType(2, "CHECKED", 2);

        /// <summary>
        /// 未チェックのみ
        /// </summary>
        public static readonly CheckType Unchecked =
            new CheckType(3, "UNCHECKED", 3);

        private readonly byte id;
        private readonly string parameterValue;
        private readonly int displayIndex;

        /// <summary>
        /// プライベートコンストラクタ。
        /// <see cref="CheckType"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">
        /// アイテムを一意に特定するID。
        /// </param>
        /// <param name="parameterValue">
        /// パラメータ値。
        /// </param>
        private CheckType(byte id, string parameterValue, int displayIndex)
        {
            this.id = id;
            this.parameterValue = parameterValue;
            this.displayIndex = displayIndex;
            // Dictionary.Add throws on a duplicate ID.
            Values.Add(id, this);
        }

        /// <summary>
        /// アイテムを取得します。
        /// </summary>
        public byte Id { get => this.id; }

        /// <summary>
        /// パラメータ値を取得します。
        /// </summary>
        public string ParameterValue { get => this.parameterValue; }

        /// <summary>
        /// 表示順序を取得します。
        /// </summary>
        public int DisplayIndex { get => this.displayIndex; }

        /// <summary>
        /// ID文字列からアイテムを取得します。
        /// </summary>
        /// <param name="id">
        /// 文字列。
        /// </param>
        /// <returns>
        /// IDで指定した<see cref="CheckType"/>クラスのインスタンス。
        /// </returns>
        public static CheckType Of(byte id)
        {
            // An unknown ID throws KeyNotFoundException.
            return CheckType.Values[id];
        }

        /// <summary>
        /// 既定の<see cref="CheckType"/>クラスのインスタンスを取得します。
        /// </summary>
        /// <returns>
        /// 既定の<see cref="CheckType"/>クラスのインスタンス。
        /// </returns>
        public static CheckType Default()
        {
            return CheckType.TargetAll;
        }

        /// <summary>
        /// 定義されている全ての<see cref="CheckType"/>クラスのインスタンスをリストで取得します。
        /// </summary>
        /// <returns>
        /// 定義されている<see cref="CheckType"/>クラスのインスタンスのリスト。
        /// </returns>
        public static IList<CheckType> All()
        {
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
            // The parameter value doubles as the display text, since this type has no separate
            // display name.
            return this.ParameterValue;
        }
    }
}
