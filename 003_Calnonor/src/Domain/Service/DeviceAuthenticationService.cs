/*
 * Registers this machine as a device with a remote service through DeviceOperator, and asks the
 * user before replacing a registration that already exists. RegisterDeviceInfo issues an ID when
 * none is set and tries a put. On a duplicate error it fetches the stored record, asks whether to
 * overwrite it, deletes it and puts again. Each failure shows an error dialog. The other three
 * methods each wrap one call and return only its success flag, with no dialogs.
 */
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Properties;
using Calnonor.Utilities.Common;
using System.Windows.Forms;

namespace Calnonor.Domain.Service
{
	/// <summary>
	/// 端末認証サービス
	/// </summary>
	public class DeviceAuthenticationService
	{
		/// <summary>
		/// 端末情報を登録する
		/// </summary>
		/// <param name="setting">設定情報</param>
		/// <returns>true:成功、false:失敗</returns>
		public bool RegisterDeviceInfo(RegularlySettingItem setting)
		{
			// Remembers whether this call issued the ID, so the first failure path clears only an
			// ID it created and keeps one the caller already had.
			var isNewDeviceId = setting.DeviceId.IsEmpty();
			if (isNewDeviceId)
			{
				setting.PublishDeviceId();
			}

			DeviceOperator ope = new DeviceOperator(true);

			var putResult = ope.PutDeviceInfo(setting);
			if (putResult.IsSuccess) return true;

			// Only a duplicate-data error leads to the overwrite flow. Any other error ends
			// registration and clears an ID issued above, so the next call issues a fresh one.
			if (false == putResult.ErrorData.IsDataDuplicate())
			{
				// 登録失敗(不明なエラー)
				string errorMessage = putResult.ErrorData.ErrorMessage;
				// If the error has no message, a resource text is shown instead; the same fallback
				// pattern repeats for each later call.
				if (errorMessage.IsEmpty())
				{
					errorMessage = Resources.SignUpDeviceInfoErrorMessage;
				}
				SystemMessageBox.ShowDialogError(errorMessage);

				// 登録していないので、この呼び出しで発行した端末IDだけをクリア
				if (isNewDeviceId)
				{
					setting.DeviceId = null;
				}

				return false;
			}

			// Reads the stored record so the confirmation can show its device name and owner.
			var getResult = ope.GetDeviceInfo(setting);
			if (false == getResult.IsSuccess)
			{
				string errorMessage = getResult.ErrorData.ErrorMessage;
				if (errorMessage.IsEmpty())
				{
					errorMessage = Resources.RegistrationDeviceInfoErrorMessage;
				}
				SystemMessageBox.ShowDialogError(errorMessage);

				return false;
			}

			DialogResult result = SystemMessageBox.ShowDialogYesNo(string.Format(Resources.OverwriteDeviceInfoMessage, getResult.Response.device.deviceName, getResult.Response.device.deviceOwner));
			// Any answer but Yes, including closing the dialog, ends without deleting; any ID
			// issued above stays in setting from here on.
			if (result != DialogResult.Yes)
			{
				SystemMessageBox.ShowDialogInfo(Resources.ClosingDeviceInfoMessage);

				return false;
			}

			// If the delete fails, the second put is not attempted.
			var deleteResult = ope.DeleteDeviceInfo(setting);
			if (false == deleteResult.IsSuccess)
			{
				string errorMessage = deleteResult.ErrorData.ErrorMessage;
				if (errorMessage.IsEmpty())
				{
					errorMessage = Resources.DeleteDeviceInfoErrorMessage;
				}
				SystemMessageBox.ShowDialogError(errorMessage);

				return false;
			}

			// If this put fails after a successful delete, the old record is gone and no new one
			// is stored.
			putResult = ope.PutDeviceInfo(setting);
			if (putResult.IsSuccess) return true;

			{
				string errorMessage = putResult.ErrorData.ErrorMessage;
				if (errorMessage.IsEmpty())
				{
					errorMessage = Resources.SignUpDeviceInfoErrorMessage;
				}
				SystemMessageBox.ShowDialogError(errorMessage);

				return false;
			}
		}

		/// <summary>
		/// 端末情報を最新化する
		/// </summary>
		/// <param name="setting">設定情報</param>
		/// <returns>true:成功、false:失敗</returns>
		public bool PutDevice(RegularlySettingItem setting)
		{
			// Unlike RegisterDeviceInfo, this handles no duplicate error and shows no dialog;
			// failure only returns false.
			DeviceOperator ope = new DeviceOperator(true);

			var putResult = ope.PutDeviceInfo(setting);
			return putResult.IsSuccess;
		}

		/// <summary>
		/// 端末情報を取得する
		/// </summary>
		/// <param name="setting">設定情報</param>
		/// <returns>true:成功、false:失敗</returns>
		public bool GetDevice(RegularlySettingItem setting)
		{
			DeviceOperator ope = new DeviceOperator(true);

			var getResult =ope.GetDeviceInfo(setting);
			return getResult.IsSuccess;
		}

		/// <summary>
		/// 端末情報を削除する
		/// </summary>
		/// <param name="setting">設定情報</param>
		/// <returns>true:成功、false:失敗</returns>
		public bool DeleteDevice(RegularlySettingItem setting)
		{
			DeviceOperator ope = new DeviceOperator(true);

			var deleteResult = ope.DeleteDeviceInfo(setting);
			return deleteResult.IsSuccess;
		}
	}
}
