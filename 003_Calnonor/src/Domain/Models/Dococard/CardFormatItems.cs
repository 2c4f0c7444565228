using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Dococard
{
    /// <summary>
    /// 取込形式のクラスです。
    /// </summary>
    public sealed class CardFormatItems
    {
        /// <summary>
        /// 取込形式の項目を取得します。
        /// </summary>
        public static readonly Dictionary<CardFormatItemsId, CardFormatItems> Values = new Dictionary<CardFormatItemsId, CardFormatItems>();

        /// <summary>
        /// 取込形式
        /// </summary>
        public enum CardFormatItemsId : int
        {
            /// <summary>
            /// Every enum value needs a matching static instance, because Of(int) indexes Values
            /// once the value is defined in the enum.
            /// </summary>
            SmileLinkCsv = 1,
        }

        /// <summary>
        /// SMILE 連携 CSV 形式
        /// </summary>
        public static readonly CardFormatItems SmileLinkCsv  =
            new CardFormatItems(CardFormatItemsId.SmileLinkCsv, "SMILE_LINK_CSV", "SMILE 連携 CSV 形式", "SMILECRM", "csv", 1);

        private readonly CardFormatItemsId id;
        private readonly string cardFormatValue;
        private readonly string displayName;
        private readonly string parameterValue;
        private readonly string extension;
        private readonly int displayIndex;

        /// <summary>
        /// プライベートコンストラクタ。
        /// <see cref="CardFormatItems"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">
        /// アイテムを一意に特定するID。
        /// </param>
        /// <param name="displayName">
        /// 表示用の文字列。
        /// </param>
        private CardFormatItems(CardFormatItemsId id, string cardFormatValue, string displayName, string parameterValue, string extension, int displayIndex)
        {
            this.id = id;
            this.cardFormatValue = cardFormatValue;
            this.displayName = displayName;
            this.parameterValue = parameterValue;
            this.displayIndex = displayIndex;
            this.extension = extension;
            // Dictionary.Add throws on a duplicate ID.
            Values.Add(id, this);
        }

        /// <summary>
        /// アイテムを取得します。
        /// </summary>
        public CardFormatItemsId Id { get => this.id; }

        /// <summary>
        /// 名刺形式を取得します。
        /// </summary>
        public string CardFormatValue { get => this.cardFormatValue; }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        public string DisplayName { get => this.displayName; }

        /// <summary>
        /// パラメータ値を取得します。
        /// </summary>
        public string ParameterValue { get => this.parameterValue; }

        /// <summary>
        /// 拡張子を取得します。
        /// </summary>
        public string Extension { get => this.extension; }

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
        /// IDで指定した<see cref="CardFormatItems"/>クラスのインスタンス。
        /// </returns>
        public static CardFormatItems Of(int id)
        {
            // An undefined ID returns null instead of throwing, so callers must check for null.
            if (Enum.IsDefined(typeof(CardFormatItemsId), id))
            {
                return CardFormatItems.Values[(CardFormatItemsId)id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 名刺形式値からアイテムを取得します。
        /// </summary>
        /// <param name="cardTypeValue">
        /// 文字列。
        /// </param>
        /// <returns>
        /// 名刺形式値で指定した<see cref="CardFormatItems"/>クラスのインスタンス。
        /// </returns>
        public static CardFormatItems Of(string cardTypeValue)
        {
            CardFormatItems result = null;
            // The comparison ignores case; when no entry matches, the result is null.
            Values.ForEach(kvp =>
            {
                // If several entries matched, the last one visited would be kept.
                if (string.Compare(kvp.Value.CardFormatValue, cardTypeValue, true) == 0)
                {
                    result = kvp.Value;
                }
            });
            return result;
        }

        /// <summary>
        /// 既定の<see cref="CardFormatItems"/>クラスのインスタンスを取得します。
        /// </summary>
        /// <returns>
        /// 既定の<see cref="CardFormatItems"/>クラスのインスタンス。
        /// </returns>
        public static CardFormatItems Default()
        {
            return CardFormatItems.SmileLinkCsv;
        }

        /// <summary>
        /// 定義されている全ての<see cref="CardFormatItems"/>クラスのインスタンスをリストで取得します。
        /// </summary>
        /// <returns>
        /// 定義されている<see cref="CardFormatItems"/>クラスのインスタンスのリスト。
        /// </returns>
        public static IList<CardFormatItems> All()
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
            return this.DisplayName;
        }
    }
}
