/*
 * Binds one WinForms control to a list of check functions, each returning error text, or null or
 * blank text for success. Create hooks the control's Validating and Validated events and re-raises
 * them with the ControlValidator as sender, which is how ControlValidators finds the Target and
 * rule set. Validate runs the checks in order, stops at the first failure and returns its message.
 * A disabled instance always passes with an empty message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using log4net;

namespace Calnonor.Validation
{
    public class ControlValidator
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ControlValidator));

        /// <summary>
        /// The private constructor forces creation through Create, which is the only place the
        /// control events are hooked.
        /// </summary>
        private ControlValidator()
        {
        }

        public event EventHandler<CancelEventArgs> Validating;
        public event EventHandler<EventArgs> Validated;

        public RuleSetNames RuleSetName { get; private set; }
        public Control Target { get; private set; }
        public System.Func<string>[] Validators { get; private set; }
        public bool Enabled { get; private set; }

        /// <summary>
        /// ControlValidator 起動のファクトリメソッド。ControlValidator の利用はこのメソッドを通さない限りはできない。
        /// </summary>
        public static ControlValidator Create(Control control, RuleSetNames ruleSetName, params System.Func<string>[] validators)
        {
            // The control and at least one check are required; otherwise an ArgumentNullException
            // is thrown.
            if (control == null || validators.IsEmpty())
            {
                throw new System.ArgumentNullException("control または validators が null、もしくは、validators が空です。");
            }

            var instance = new ControlValidator()
            {
                Target = control,
                RuleSetName = ruleSetName,
                Validators = validators,
                Enabled = true
            };

            // The control event is re-raised with this instance as sender so subscribers can read
            // Target and RuleSetName. The CancelEventArgs is the control's own, so a subscriber
            // that sets Cancel affects the control.
            instance.Target.Validating += (object s, CancelEventArgs e) =>
            {
                if (!(s is Control))
                {
                    return;
                }
                if (instance.Validating != null)
                {
                    instance.Validating(instance, e);
                }
            };

            instance.Target.Validated += (object s, EventArgs e) =>
            {
                if (!(s is Control))
                {
                    return;
                }
                if (instance.Validated != null)
                {
                    instance.Validated(instance, e);
                }
            };

            return instance;
        }

        /// <summary>
        /// コンストローラ状態リセットメソッド。使用するメソッドを慎重に選択すること。 ControlValidators.Validate ではリセットされず、表示上無効な扱いとなる。
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Target（この Validator インスタンスにバインド済みの Control 要素）の検査可否を変更する。
        /// 検査無効となった場合は、<c>ControlValidators.Validate</c>を通し実行したとしても、この Validator として登録した<c>Validators</c>の対象外扱いとなる。
        /// </summary>
        /// <param name="enabled">検査可否</param>
        public void EnabledChange(bool enabled)
        {
            this.Enabled = enabled;
        }

        /// <summary>
        /// 検証を行います。
        /// </summary>
        /// <param name="error">検証結果。検証成功時は空文字に、失敗時はエラーメッセージがセットされる。</param>
        /// <returns>検証が成功したかを返却する。（入力なしのような入力内容が不正とは異なる条件でも、検証失敗として返却するので注意すること）</returns>
        public bool Validate(out string error)
        {
            // A disabled validator reports success, so it never leaves an error on the control.
            if (!this.Enabled)
            {
                error = string.Empty;
                return true;
            }

            var msg = string.Empty;
            // FirstOrDefault stops at the first check that fails, so later checks do not run. The
            // closure sets msg on every call, so when the loop stops it holds the failing check's
            // text.
            var result = this.Validators.FirstOrDefault(v => !TryValidate(v, out msg)) == null;
            if (result)
            {
                error = string.Empty;
                return result;
            }
            error = msg;
            return result;
        }

        /// <summary>
        /// <paramref name="validator"/> の内容に従い、検証を行います。
        /// このメソッドで検査する外部メソッドのエラーはこのメソッド内で非表示にします。
        /// 画面上では、未入力や正しくない入力の明確化を Control に対して、エラー表示 by ErrorProvider で対応で出来ますので、このメソッドでは捕捉したエラーを非表示にして吸収します。
        /// </summary>
        /// <param name="validator">検査処理・検査ルールを保持</param>
        /// <param name="error">検査結果</param>
        /// <returns>検査に成功すれば true</returns>
        private static bool TryValidate(System.Func<string> validator, out string error)
        {
            string msg;
            try
            {
                msg = validator();
                // A null return counts as success.
                if (msg == null)
                {
                    error = string.Empty;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception from a check is logged and turned into a fixed generic message, so
                // a check that throws is reported as a failed validation instead of escaping to
                // the form.
                Logger.Error(e.Message, e);
                Logger.Error("入力値の検証に失敗しました。");
                error = "入力値の検証に失敗しました。\r\n後でもう一度試すか、システム管理者に問い合わせてください。";
                return false;
            }

            // Whitespace-only text counts as a pass. For example "  " becomes "" and succeeds,
            // while " required " becomes "required" and fails with that trimmed text.
            msg = msg.Trim();
            if (string.IsNullOrEmpty(msg))
            {
                error = msg;
                return true;
            }
            error = msg;
            return false;
        }
    }
}
