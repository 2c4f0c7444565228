/*
 * A fixed set of upload intervals, each with an ID, a long label, a short label and a TimeSpan.
 * Every instance registers itself in Values from its constructor as the static fields initialize.
 * Of looks an item up by ID and falls back to the five-minute default. All returns the whole set
 * ordered by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// アップロード間隔を表すアイテムのクラスです。
    /// </summary>
    public sealed class UploadIntervalItems
    {
        /// <summary>
        /// アップロード間隔アイテムの項目を取得します。
        /// </summary>
        public static readonly Dictionary<byte, UploadIntervalItems> Values = new Dictionary<byte, UploadIntervalItems>();

        /// <summary>
        /// Static fields initialize in text order, so Values already exists when this first
        /// constructor adds to it. If Values were moved below these fields, Values.Add would run on
        /// null and the type initializer would fail.
        /// </summary>
        public static readonly UploadIntervalItems FiveMinutes =
            new UploadIntervalItems(1, " 5分ごと", " 5分", new TimeSpan(0, 5, 0));

        public static readonly UploadIntervalItems TenMinutes =
            new UploadIntervalItems(2, "10分ごと", "10分", new TimeSpan(0, 10, 0));

        public static readonly UploadIntervalItems HalfAnHour =
            new UploadIntervalItems(3, "30分ごと", "30分", new TimeSpan(0, 30, 0));

        /// <summary>
        /// Single-digit labels carry a leading space, which gives them the same character count as
        /// the two-digit labels.
        /// </summary>
        public static readonly UploadIntervalItems OneHour =
            new UploadIntervalItems(4, " 1時間ごと", " 1時間", new TimeSpan(1, 0, 0));

        public static readonly UploadIntervalItems FiveHour =
            new UploadIntervalItems(5, " 5時間ごと", " 5時間", new TimeSpan(5, 0, 0));

        public static readonly UploadIntervalItems TenHour =
            new UploadIntervalItems(6, "10時間ごと" ,"10時間", new TimeSpan(10, 0, 0));

        public static readonly UploadIntervalItems HalfAnDay =
            new UploadIntervalItems(7, "12時間ごと", "12時間", new TimeSpan(12, 0, 0));

        /// <summary>
        /// 24 hours is a TimeSpan of exactly one day.
        /// </summary>
        public static readonly UploadIntervalItems OneDay =
            new UploadIntervalItems(8, "24時間ごと", "24時間", new TimeSpan(24, 0, 0));

        /// <summary>
        /// The id keys Values and sets the order returned by All. The IDs here run from 1 to 8.
        /// </summary>
        private readonly byte id;
        private readonly string displayName;
        private readonly string shortDisplayName;
        private readonly TimeSpan val;

        /// <summary>
        /// プライベートコンストラクタ。
        /// <see cref="UploadIntervalItems"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">
        /// アイテムを一意に特定するID。
        /// </param>
        /// <param name="displayName">
        /// 表示用の文字列。
        /// </param>
        /// <param name="val">
        /// 値。
        /// </param>
        private UploadIntervalItems(byte id, string displayName, string shortDisplayName, TimeSpan val)
        {
            this.id = id;
            this.displayName = displayName;
            this.shortDisplayName = shortDisplayName;
            this.val = val;
            // A second item with an existing id makes Add throw ArgumentException during type
            // initialization.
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
        /// 短い表示名を取得します。
        /// </summary>
        public string ShortDisplayName { get => this.shortDisplayName; }

        /// <summary>
        /// 時間を取得します。
        /// </summary>
        public TimeSpan TimeSpan { get => this.val; }

        /// <summary>
        /// ID文字列からアイテムを取得します。
        /// </summary>
        /// <param name="id">
        /// 文字列。
        /// </param>
        /// <returns>
        /// IDで指定した<see cref="UploadIntervalItems"/>クラスのインスタンス。
        /// </returns>
        public static UploadIntervalItems Of(byte id)
        {
            // Any failed lookup, such as Of(0) or Of(9), returns FiveMinutes instead of throwing,
            // so callers never get null.
            try
            {
                return UploadIntervalItems.Values[id];
            }
            catch
            {
                return UploadIntervalItems.Default();
            }
        }

        /// <summary>
        /// 既定の<see cref="UploadIntervalItems"/>クラスのインスタンスを取得します。
        /// </summary>
        /// <returns>
        /// 既定の<see cref="UploadIntervalItems"/>クラスのインスタンス。
        /// </returns>
        public static UploadIntervalItems Default()
        {
            return UploadIntervalItems.FiveMinutes;
        }

        /// <summary>
        /// 定義されている全ての<see cref="UploadIntervalItems"/>クラスのインスタンスをリストで取得します。
        /// </summary>
        /// <returns>
        /// 定義されている<see cref="UploadIntervalItems"/>クラスのインスタンスのリスト。
        /// </returns>
        public static IList<UploadIntervalItems> All()
        {
            // Sorting by Id gives 5, 10 and 30 minutes, then 1, 5, 10, 12 and 24 hours, which is
            // also the order of increasing duration.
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
            // Returns the long label, not ShortDisplayName.
            return this.DisplayName;
        }
    }
}
