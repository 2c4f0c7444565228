/*
 * Keeps a list of ControlValidator instances and shows their results on a shared ErrorProvider.
 * Adding a validator also subscribes to its re-raised control events, so focus-driven validation
 * clears the control's error in Validating and sets it in Validated, skipping validators whose
 * rule set differs from CurrentRule. Validate and ValidateResults run checks on demand over the
 * subset chosen by BuildWhere. BuildWhere keeps only enabled validators, narrows them by control
 * and rule set name, and falls back to CurrentRule when no rule name is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using log4net;

namespace Calnonor.Validation
{
    public sealed class ControlValidators
    {
        /// <summary>
        /// CurrentRule stays null, so no rule filter applies unless a rule is passed in or
        /// CurrentRule is set later.
        /// </summary>
        public ControlValidators(ErrorProvider prov)
            : this(null, prov)
        {

        }

        public ControlValidators(RuleSetNames? ruleSetNames, ErrorProvider prov)
        {
            this.CurrentRule = ruleSetNames;
            this.ErrProv = prov;
        }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(ControlValidators));

        private readonly List<ControlValidator> validators = new List<ControlValidator>();

        /// <summary>
        /// ControlValidator の検証対象の RuleSetName and/or Control の対象者を絞り込みます。
        /// </summary>
        public RuleSetNames? CurrentRule { get; set; }

        /// <summary>
        /// ErrorProvider の検証結果を挿入するインスタンス
        /// </summary>
        public ErrorProvider ErrProv { get; set; }

        /// <summary>
        /// バリデータの登録
        /// </summary>
        /// <param name="validator">検査ルールと検査対象をもったインスタンス</param>
        public void Add(ControlValidator validator)
        {
            // The handler is attached here, so validators added through any overload take part in
            // focus-driven validation.
            this.validators.Add(validator);
            this.AddValidateHandler(validator);
        }

        /// <summary>
        /// <paramref name="control" /> に対する <paramref name="valiators" /> を <paramref name="ruleSetName" /> で登録します。
        /// </summary>
        public void Add(Control control, RuleSetNames ruleSetName, params System.Func<string>[] valiators)
        {
            this.Add(ControlValidator.Create(control, ruleSetName, valiators));
        }

        public void AddRange(IEnumerable<ControlValidator> validators)
        {
            validators.ToList().ForEach(v => this.Add(v));
        }

        /// <summary>
        /// <paramref name="control"/> の <see cref="ControlValidator.Enabled"/> を切り替える。
        /// 検査無効となった場合は、<c>Validate</c>を通し実行したとしても、この Validator として登録した<c>Validators</c>の対象外扱いとなる。
        /// </summary>
        /// <param name="control">検査可否を切り替える対象</param>
        /// <param name="enabled">検査可否</param>
        public void EnabledChange(Control control, bool enabled)
        {
            // Every registered validator whose Target equals the control is switched, so all rule
            // sets on that control change together.
            this.validators.ForEach(x =>
            {
                if (!x.Target.Equals(control))
                {
                    return;
                }
                x.EnabledChange(enabled);
            });
        }

        /// <summary>
        /// <paramref name="control"/> に対する検査を実施します。
        /// </summary>
        public bool Validate(Control control = null, RuleSetNames? ruleSetName = null)
        {
            // A null control or rule becomes a one-element array that BuildWhere filters out, so
            // calling with no arguments checks every enabled validator under CurrentRule.
            return this.Validate(new[] { control }, new[] { ruleSetName });
        }

        /// <summary>
        /// <paramref name="controls"/> に対する検査を実施します。引数指定を行わない場合は、すべての検査対象が評価の対象となります。<c>CurrentRule</c> が<c>null</c> ではない場合は、<paramref name="ruleSetNames"/> を指定しなくても、<c>null</c> は指定されません。
        /// </summary>
        /// <param name="controls">絞り込む検査対象を指定してください</param>
        /// <param name="ruleSetNames">絞り込む検査対象グループ</param>
        public bool Validate(IEnumerable<Control> controls, IEnumerable<RuleSetNames?> ruleSetNames)
        {
            string message;
            // When no validator is selected, the seed value true is returned.
            var result = BuildWhere(controls, ruleSetNames)
                                .Aggregate(
                                    true,
                                    (r, v) =>
                                    {
                                        // The non-short-circuit & runs every selected validator
                                        // even after a failure. Because r is carried into succeed,
                                        // each validator after the first failure also takes the
                                        // failure branch. A passing one there writes either its
                                        // empty message or the error already on its control, which
                                        // changes nothing.
                                        var succeed = v.Validate(out message) & r;
                                        if (!succeed)
                                        {
                                            // 検査に失敗した場の処理
                                            string msgprev = this.ErrProv.GetError(v.Target);
                                            // When two validators on the same control both fail,
                                            // the first message stays: the second finds it through
                                            // GetError and writes it back instead of its own text.
                                            if (msgprev.IsNotEmpty())
                                            {
                                                // すでに登録されているメッセージは消失するため、再登録するようにしました。
                                                message = msgprev;
                                            }
                                            this.ErrProv.SetError(v.Target, message);
                                        }
                                        return succeed;
                                    }
                                );
            return result;
        }

        /// <summary>
        /// 検証結果を列挙します。未入力や正しくない入力でのエラー表示は ErrorProvider で対応で出来ますので、このメソッドでは捕捉したエラーは利用しない扱いとなります。
        /// </summary>
        public IEnumerable<string> ValidateResults(Control control = null, RuleSetNames? ruleSetName = null)
        {
            string result;
            // Nothing runs until the result is enumerated, because this is an iterator over a
            // deferred query. Each yielded string is the message of one failing validator.
            var targets = this.BuildWhere(control, ruleSetName ?? this.CurrentRule);

            foreach (var validator in targets)
            {
                if (!validator.Validate(out result))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// 利用中の Validator インスタンスすべてをリセットする。
        /// </summary>
        public void Reset()
        {
            foreach (var validator in validators)
            {
                validator.Reset();
            }
        }

        private void AddValidateHandler(ControlValidator validator)
        {
            // 検査中は、エラー表示を消去
            validator.Validating += (object s, System.ComponentModel.CancelEventArgs e) =>
            {
                var v = s as ControlValidator;
                if (v == null)
                {
                    return;
                }
                // The error is cleared here because the Validated handler keeps any text already
                // on the control; without this step an old message would never be replaced. With
                // two validators on one control, both clear first, then the first sets its message
                // and the second keeps it.
                this.ErrProv.SetError(v.Target, string.Empty);
            };
            validator.Validated += (object s, System.EventArgs e) =>
            {
                var v = s as ControlValidator;
                if (v == null)
                {
                    return;
                }
                // With CurrentRule null, every validator updates its control; otherwise only
                // validators with a matching rule set do.
                if (CurrentRule != null && (v.RuleSetName != CurrentRule))
                {
                    // 検査対象ではない場合は、スキップ。
                    Logger.DebugFormat(@"対象とする検証ルールではありません。[対象：{0}, 検証処理のルール：{1}]", CurrentRule.Value.DisplayName(), validator.RuleSetName.DisplayName());
                    return;
                }

                var message = string.Empty;
                // A passing check returns an empty message, which clears the control's error
                // through SetError below.
                bool valid = v.Validate(out message);
                var msgprev = this.ErrProv.GetError(v.Target);
                if (msgprev.IsNotEmpty())
                {
                    // すでに登録されているメッセージは消失するため、再登録するようにしました。
                    message = msgprev;
                }
                this.ErrProv.SetError(v.Target, message);
            };
        }

        private IEnumerable<ControlValidator> BuildWhere(Control control = null, RuleSetNames? ruleSetName = null)
        {
            return BuildWhere(new[] { control }, new[] { ruleSetName });
        }

        /// <summary>
        /// The result is a deferred query over the live list, so validators added or switched
        /// before enumeration are included. The control and rule filters are given conditions that
        /// are true only when at least one control or rule name remains.
        /// </summary>
        private IEnumerable<ControlValidator> BuildWhere(IEnumerable<Control> controls, IEnumerable<RuleSetNames?> ruleSetNames)
        {
            var controlArray = (controls ?? Enumerable.Empty<Control>()).Where(c => c != null).ToArray();
            // Rule names with no value are dropped. If none remain, CurrentRule is used, and if
            // that is also null the array is empty and no rule filter applies. For example, {null}
            // with CurrentRule X narrows to X, while {Y} ignores CurrentRule and narrows to Y.
            var rulenames = (ruleSetNames ?? Enumerable.Empty<RuleSetNames?>()).Where(r => r.HasValue)
                                .DefaultIfEmpty(this.CurrentRule).Where(r => r.HasValue).ToArray();

            // 検查可能な条件と絞る条件を指定する
            return validators
                    .Where(v => v.Enabled)
                    .WhereIf(controlArray.Length > 0, v => controlArray.Contains(v.Target))
                    .WhereIf(rulenames.Length > 0, v => rulenames.Contains(v.RuleSetName));
        }
    }
}
