using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Dococard
{
    /// <summary>
    /// 名刺タイプのクラスです。
    /// </summary>
    public sealed class CardTypeItems
    {
        /// <summary>
        /// 名寄せ種別
        /// </summary>
        public enum NayoseType : int
        {
            /// <summary>
            /// The display names "True" and "False" are the text that NayoseValue returns; True is
            /// 0, the enum default.
            /// </summary>
            [EnumUtility.DisplayName("True")]
            True = 0,
            [EnumUtility.DisplayName("False")]
            False = 1
        }

        /// <summary>
        /// 名刺タイプの項目を取得します。
        /// </summary>
        public static readonly Dictionary<byte, CardTypeItems> Values = new Dictionary<byte, CardTypeItems>();

        /// <summary>
        /// 名刺共有 指定したリストへ名刺情報を共有し、共有対象者全員に同一の名刺情報になります。
        /// </summary>
        public static readonly CardTypeItems ShareCards  = 
            new CardTypeItems(1, "SHARE", "SHARED", "SHARE(共有の名刺)", 1, NayoseType.True);

        private readonly byte id;
        private readonly string cardTypeValue;
        private readonly string paramKey;
        private readonly string displayName;
        private readonly int displayIndex;
        private NayoseType nayose;

        /// <summary>
        /// プライベートコンストラクタ。
        /// <see cref="CardTypeItems"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">
        /// アイテムを一意に特定するID。
        /// </param>
        /// <param name="displayName">
        /// 表示用の文字列。
        /// </param>
        private CardTypeItems(byte id, string cardTypeValue, string paramKey, string displayName, int displayIndex, NayoseType nayose = NayoseType.False)
        {
            this.id = id;
            this.cardTypeValue = cardTypeValue;
            this.paramKey = paramKey;
            this.displayName = displayName;
            this.displayIndex = displayIndex;
            this.nayose = nayose;
            // Dictionary.Add throws on a duplicate ID.
            Values.Add(id, this);
        }

        /// <summary>
        /// アイテムを取得します。
        /// </summary>
        public byte Id { get => this.id; }

        /// <summary>
        /// 名刺タイプを取得します。
        /// </summary>
        public string CardTypeValue { get => this.cardTypeValue; }

        /// <summary>
        /// パラメータキー値を取得します。
        /// </summary>
        public string ParamKey { get => this.paramKey; }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        public string DisplayName { get => this.displayName; }

        /// <summary>
        /// 表示順序を取得します。
        /// </summary>
        public int DisplayIndex { get => this.displayIndex; }

        /// <summary>
        /// 名寄せ値を取得します。
        /// </summary>
        public string NayoseValue { get => EnumUtility.DisplayName(this.nayose); }

        /// <summary>
        /// ID文字列からアイテムを取得します。
        /// </summary>
        /// <param name="id">
        /// 文字列。
        /// </param>
        /// <returns>
        /// IDで指定した<see cref="CardTypeItems"/>クラスのインスタンス。
        /// </returns>
        public static CardTypeItems Of(byte id)
        {
            // An unknown ID throws KeyNotFoundException.
            return CardTypeItems.Values[id];
        }

        /// <summary>
        /// 名刺タイプ値からアイテムを取得します。
        /// </summary>
        /// <param name="cardTypeValue">
        /// 文字列。
        /// </param>
        /// <returns>
        /// 名刺タイプ値で指定した<see cref="CardTypeItems"/>クラスのインスタンス。
        /// </returns>
        public static CardTypeItems Of(string cardTypeValue)
        {
            CardTypeItems result = null;
            // A case-insensitive match on CardTypeValue; null is returned when nothing matches.
            Values.ForEach(kvp =>
            {
                if (string.Compare(kvp.Value.CardTypeValue, cardTypeValue, true) == 0)
                {
                    result = kvp.Value;
                }
            });
            return result;
        }

        /// <summary>
        /// 既定の<see cref="CardTypeItems"/>クラスのインスタンスを取得します。
        /// </summary>
        /// <returns>
        /// 既定の<see cref="CardTypeItems"/>クラスのインスタンス。
        /// </returns>
        public static CardTypeItems Default()
        {
            return CardTypeItems.ShareCards;
        }

        /// <summary>
        /// 定義されている全ての<see cref="CardTypeItems"/>クラスのインスタンスをリストで取得します。
        /// </summary>
        /// <returns>
        /// 定義されている<see cref="CardTypeItems"/>クラスのインスタンスのリスト。
        /// </returns>
        public static IList<CardTypeItems> All()
        {
            // The list is ordered by ID, not by DisplayIndex.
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
            return this.displayName;
        }
    }
}
